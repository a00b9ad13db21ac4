/*
 * Serves as one WPF value converter shared by many bindings, with ConverterParameter choosing the
 * conversion. A static table, built once, maps each parameter string to a delegate that unboxes
 * the bound value and calls a private mapping method. WritingMedia values decide which sections of
 * the writing-progress panel exist. WritingState values decide which progress bars and finish
 * marks show and which step's label is highlighted. Conversion is one-way: ConvertBack always
 * throws.
 */
namespace Ixtevik.DTV_X.View.CustomPopup
{
    using System;
    using System.Windows.Data;
    using System.Collections.Generic;
    using Ixtevik.DTV_X.View.TaskTray;
    using System.Windows;
    using System.Windows.Media;
    using System.Drawing;
    using System.Drawing.Imaging;
    using System.Windows.Interop;
    using System.Drawing.Drawing2D;
    using System.Windows.Controls;

    class CustomBalloonConverter : IValueConverter
    {
        /// <summary>
        /// The keys must match the ConverterParameter strings used in bindings exactly, including
        /// case, since the default string comparer is used.
        /// </summary>
        static Dictionary<string, Converter<object, object>> s_converters;

        /// <summary>
        /// Runs once per AppDomain before first use. Adding a duplicate key here would throw and
        /// make the type unusable.
        /// </summary>
        static CustomBalloonConverter()
        {
            s_converters = new Dictionary<string, Converter<object, object>>();

            s_converters.Add("WritingProgressArea",
                delegate(object value)
                {
                    // Each delegate unboxes to its enum type, so a bound value of another type
                    // throws InvalidCastException, and a null value throws NullReferenceException.
                    return ToVisibilityWritingProgressArea((WritingMedia)value);
                }
            );

            s_converters.Add("ImageProgressArea",
                delegate(object value)
                {
                    return ToVisibilityImageProgressArea((WritingMedia)value);
                }
            );

            s_converters.Add("FinalizeProgressArea",
                delegate(object value)
                {
                    return ToVisibilityFinalizeProgressArea((WritingMedia)value);
                }
            );

            s_converters.Add("CautionRemoveDeviceArea",
                delegate(object value)
                {
                    return ToVisibilityCautionRemoveDeviceArea((WritingMedia)value);
                }
            );

            // The entries from here on take WritingState, not WritingMedia, and must be bound to a
            // state-typed source.
            s_converters.Add("CreateImageProgress",
                delegate(object value)
                {
                    return ToVisibilityCreateImageProgress((WritingState)value);
                }
            );

            s_converters.Add("CreateImageFinish",
                delegate(object value)
                {
                    return ToVisibilityCreateImageFinish((WritingState)value);
                }
            );

            s_converters.Add("WriteProgress",
                delegate(object value)
                {
                    return ToVisibilityWriteProgress((WritingState)value);
                }
            );

            s_converters.Add("WriteFinish",
                delegate(object value)
                {
                    return ToVisibilityWriteFinish((WritingState)value);
                }
            );

            s_converters.Add("FinalizeProgress",
               delegate(object value)
               {
                   return ToVisibilityFinalizeProgress((WritingState)value);
               }
            );

            s_converters.Add("FinalizeFinish",
                delegate(object value)
                {
                    return ToVisibilityFinalizeFinish((WritingState)value);
                }
            );

            s_converters.Add("CreImgTextForeground",
                delegate (object value)
                {
                    return GetCreImgTextForeground((WritingState)value);
                }
            );

            s_converters.Add("WrtTextForeground",
                delegate (object value)
                {
                    return GetWrtTextForeground((WritingState)value);
                }
            );

            s_converters.Add("FnlzTextForeground",
                delegate (object value)
                {
                    return GetFnlzTextForeground((WritingState)value);
                }
            );
        }

        /// <summary>
        /// 詳細表示固定文言エリアの表示状態に変換する
        /// </summary>
        private static System.Windows.Visibility ToVisibilityWritingProgressArea(WritingMedia value)
        {
            // Only UNKOWN collapses the progress area, so any known media type shows it.
            if (value == WritingMedia.UNKOWN)
                return System.Windows.Visibility.Collapsed;
            else
                return System.Windows.Visibility.Visible;
        }

        /// <summary>
        /// ディスク画像作成エリアの表示状態に変換する
        /// </summary>
        private static System.Windows.Visibility ToVisibilityImageProgressArea(WritingMedia value)
        {
            // Image creation only applies to DVD_R. DVD_RW shows the finalize area below but not
            // this one.
            if (value == WritingMedia.DVD_R)
                return System.Windows.Visibility.Visible;
            else
                return System.Windows.Visibility.Collapsed;
        }

        /// <summary>
        /// ファイナライズエリアの表示状態に変換する
        /// </summary>
        private static System.Windows.Visibility ToVisibilityFinalizeProgressArea(WritingMedia value)
        {
            if ((value == WritingMedia.DVD_R) || (value == WritingMedia.DVD_RW))
                return System.Windows.Visibility.Visible;
            else
                return System.Windows.Visibility.Collapsed;
        }

        /// <summary>
        /// 取り外しを促すメッセージエリアの表示状態に変換する
        /// </summary>
        private static System.Windows.Visibility ToVisibilityCautionRemoveDeviceArea(WritingMedia value)
        {
            // Only SDCard and MS_EMPR show the do-not-remove warning. Every other media value
            // collapses it.
            if ((value == WritingMedia.SDCard) || (value == WritingMedia.MS_EMPR))
                return System.Windows.Visibility.Visible;
            else
                return System.Windows.Visibility.Collapsed;
        }

        /// <summary>
        /// 画像作成進捗バーの表示状態に変換する
        /// </summary>
        private static System.Windows.Visibility ToVisibilityCreateImageProgress(WritingState value)
        {
            // The media rules above collapse sections that do not apply. These state rules use
            // Hidden instead, which keeps each bar's layout space, so rows do not shift as the
            // state changes.
            if (value == WritingState.ImageCreating)
                return System.Windows.Visibility.Visible;
            else
                return System.Windows.Visibility.Hidden;
        }

        /// <summary>
        /// 画像作成終了チェックマークの表示状態に変換する
        /// </summary>
        private static System.Windows.Visibility ToVisibilityCreateImageFinish(WritingState value)
        {
            // The image step counts as done in every state past it. Writing, Finalizing and
            // Success all show its check mark, while ImageCreating, Idle and other states hide it.
            switch (value)
            {
                case WritingState.Writing:      // fall through
                case WritingState.Finalizing:   // fall through
                case WritingState.Success:      // fall through
                    return System.Windows.Visibility.Visible;
                default:
                    return System.Windows.Visibility.Hidden;
            }
        }

        /// <summary>
        /// 書き込み進捗バーの表示状態に変換する
        /// </summary>
        private static System.Windows.Visibility ToVisibilityWriteProgress(WritingState value)
        {
            if (value == WritingState.Writing)
                return System.Windows.Visibility.Visible;
            else
                return System.Windows.Visibility.Hidden;
        }

        /// <summary>
        /// 書き込み終了チェックマークの表示状態に変換する
        /// </summary>
        private static System.Windows.Visibility ToVisibilityWriteFinish(WritingState value)
        {
            // Writing counts as done once finalizing has begun. For example, with state Writing,
            // WriteProgress is Visible and WriteFinish is Hidden, and with Finalizing the reverse
            // holds.
            switch (value)
            {
                case WritingState.Finalizing:   // fall through
                case WritingState.Success:      // fall through
                    return System.Windows.Visibility.Visible;
                default:
                    return System.Windows.Visibility.Hidden;
            }
        }

        /// <summary>
        /// ファイナライズ進捗バーの表示状態に変換する
        /// </summary>
        private static System.Windows.Visibility ToVisibilityFinalizeProgress(WritingState value)
        {
            if (value == WritingState.Finalizing)
                return System.Windows.Visibility.Visible;
            else
                return System.Windows.Visibility.Hidden;
        }

        /// <summary>
        /// ファイナライズ終了チェックマークの表示状態に変換する
        /// </summary>
        private static System.Windows.Visibility ToVisibilityFinalizeFinish(WritingState value)
        {
            // The finalize mark appears only on Success, which makes it the last check mark of the
            // sequence.
            if (value == WritingState.Success)
                return System.Windows.Visibility.Visible;
            else
                return System.Windows.Visibility.Hidden;
        }

        private static System.Windows.Media.SolidColorBrush GetCreImgTextForeground(WritingState value)
        {
            // Only the step in progress gets the lighter custom brush. Pending, finished and idle
            // steps all fall back to gray.
            if (value == WritingState.ImageCreating)
                return new System.Windows.Media.SolidColorBrush(System.Windows.Media.Color.FromArgb(0xFF, 0xD8, 0xDA, 0xDC));
            else
                return System.Windows.Media.Brushes.Gray;
        }

        private static System.Windows.Media.SolidColorBrush GetWrtTextForeground(WritingState value)
        {
            // A new brush is allocated on each call in the active case, while the gray case
            // returns the shared predefined brush.
            if (value == WritingState.Writing)
                return new System.Windows.Media.SolidColorBrush(System.Windows.Media.Color.FromArgb(0xFF, 0xD8, 0xDA, 0xDC));
            else
                return System.Windows.Media.Brushes.Gray;
        }

        private static System.Windows.Media.SolidColorBrush GetFnlzTextForeground(WritingState value)
        {
            if (value == WritingState.Finalizing)
                return new System.Windows.Media.SolidColorBrush(System.Windows.Media.Color.FromArgb(0xFF, 0xD8, 0xDA, 0xDC));
            else
                return System.Windows.Media.Brushes.Gray;
        }

        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // Looks up the delegate by parameter. An unknown string throws KeyNotFoundException,
            // and a missing or non-string parameter becomes a null key, which throws
            // ArgumentNullException.
            return s_converters[parameter as string].Invoke(value);
        }

        /// <summary>
        /// ConvertBackメソッドの実装
        /// </summary>
        /// <param name="value"></param>
        /// <param name="targetType"></param>
        /// <param name="parameter"></param>
        /// <param name="culture"></param>
        /// <returns></returns>
        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // Always throws, so bindings through this converter must be one-way.
            throw new NotImplementedException();
        }
    }
}
