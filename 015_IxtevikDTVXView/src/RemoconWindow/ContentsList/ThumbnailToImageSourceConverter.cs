/*
 * Turns a recording's thumbnail dictionary into an image source by decoding the stream stored
 * under whichever key the dictionary enumerates first. A null value, an empty dictionary, a value
 * of another type, or an empty or null stream gives null, so no image is shown.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Windows.Data;
using System.Windows.Media.Imaging;

namespace Ixtevik.DTV_X.View.RemoconWindow.ContentsList
{
    /// <summary>
    /// 録画のサムネイル (ContentMetadata.Thumbnail: 位置ごとの画像) の先頭の画像を Image.Source に渡す
    /// (リモコンの録画一覧に渡す画像と同じもの)
    /// </summary>
    internal class ThumbnailToImageSourceConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            var thumbnail = value as Dictionary<uint, Stream>;
            if (thumbnail == null || thumbnail.Count == 0)
            {
                return null;
            }
            Stream stream = thumbnail[thumbnail.Keys.First()];
            if (stream == null || stream.Length == 0)
            {
                return null;
            }
            // Rewound because the stream may already have been read. OnLoad decodes it fully right
            // away, so the image does not depend on the stream afterwards.
            stream.Position = 0;
            return BitmapFrame.Create(stream, BitmapCreateOptions.None, BitmapCacheOption.OnLoad);
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // One-way converter; nothing is converted back.
            return null;
        }
    }
}
