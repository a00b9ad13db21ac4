/*
 * WPF value converters that turn bound lists of subtitle types, video component tags, audio type
 * entries and wide-mode values into lists of checkable MenuItems, plus a multi-value converter
 * that decides whether the video menu is enabled. The generic base Convert casts the bound value
 * to IEnumerable<T> and hands a fresh list to the subclass's CreateItems. CreateItems labels each
 * element and builds its item through CreateMenuItem, then binds the item's Command to a named
 * command property on the item's data context. Each item carries its source element as
 * CommandParameter, so that command receives the selected value. All conversions are one-way.
 */
using System;
using System.Windows.Input;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Windows.Controls;
using System.Windows.Data;
using Ixtevik.DigitalTV.Type;
using Ixtevik.DTV_X.ViewModel;

namespace Ixtevik.DTV_X.View.MainViewer
{
    /// <summary>
    /// メニューのアイテムを作成するコンバータの基底クラス
    /// </summary>
    /// <typeparam name="T">コンバート元となるデータ</typeparam>
    public abstract class MenuItemsConverter<T> : IValueConverter
    {
        /// <summary>
        /// Always returns a new List&lt;MenuItem&gt;, never null, so the menu's ItemsSource gets a
        /// usable collection even when the source is null.
        /// </summary>
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            List<MenuItem> menuItems = new List<MenuItem>();
            menuItems.Clear();

            // The as-cast yields null for a null source or one whose runtime type does not
            // implement IEnumerable<T>, such as a List<int> bound to the byte converter, so the
            // menu is empty and no exception is thrown.
            IEnumerable<T> elems = value as IEnumerable<T>;
            if (elems == null)
            {
                return menuItems;
            }

            // Passed by ref, so the list returned below is whatever the variable refers to after
            // the subclass has added its items.
            CreateItems(ref menuItems, elems);

            return menuItems;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Conversion is one-way; a binding that writes back through this converter throws, so
            // bindings using it must be OneWay.
            throw new NotImplementedException();
        }

        /// <summary>
        /// コンバート元となるデータからメニューアイテムを作成する抽象メソッド
        /// </summary>
        /// <param name="items">メニューアイテムリスト</param>
        /// <param name="elems">コンバート元となるデータリスト</param>
        public abstract void CreateItems(ref List<MenuItem> items, IEnumerable<T> elems);

        /// <summary>
        /// メニューアイテムを作成する
        /// </summary>
        /// <param name="headerText">アイテムに表示する文字列</param>
        /// <param name="data">アイテムのコマンドパラメータにセットするコンバート元となるデータ</param>
        /// <returns>[out]作成したメニューアイテム</returns>
        protected MenuItem CreateMenuItem(string headerText, T data)
        {
            // The same element goes into Tag and CommandParameter, so the bound command receives
            // the element itself, boxed for value types such as byte, and IsCheckable lets the
            // item show a check mark.
            MenuItem menuItem = new MenuItem { Header = headerText, Tag = data, IsCheckable = true, CommandParameter = data };
            // After a click, keyboard focus moves to the element returned as the focus scope of
            // the clicked item.
            menuItem.Click += (sender, e) => { Keyboard.Focus(System.Windows.Input.FocusManager.GetFocusScope(sender as System.Windows.DependencyObject) as System.Windows.IInputElement); };
            return menuItem;
        }
    }

    /// <summary>
    /// 字幕メニューのアイテム作成コンバータクラス
    /// </summary>
    [ValueConversion(typeof(List<SubtitleType>), typeof(System.Collections.IEnumerable))]
    public class SubtitleMenuItemsConverter : MenuItemsConverter<SubtitleType>
    {
        /// <summary>
        /// One item per element in input order; a duplicate in the source list gives a duplicate
        /// menu entry.
        /// </summary>
        public override void CreateItems(ref List<MenuItem> items, IEnumerable<SubtitleType> elems)
        {
            foreach (var subtitleType in elems)
            {
                MenuItem item = this.CreateMenuItem(this.SubtitleTypeToString(subtitleType), subtitleType);
                // The path is resolved against the item's data context at runtime; if that context
                // has no such property, the binding fails and Command stays null.
                item.SetBinding(MenuItem.CommandProperty, "SetSubTitleCommand");
                items.Add(item);
            }
        }

        /// <summary>
        /// SubtitleTypeに対応する文字列を返す
        /// </summary>
        /// <param name="subtitleType">SubtitleType</param>
        /// <returns>SubtitleTypeに対応する文字列</returns>
        private string SubtitleTypeToString(SubtitleType subtitleType)
        {
            string ret = string.Empty;

            // Only the listed values get their own label; any other SubtitleType falls to the
            // default branch and shows "その他".
            switch (subtitleType)
            {
                case SubtitleType.None:  // オフ
                    ret = "オフ";
                    break;
                case SubtitleType.Japan_前期:  // 日本語
                    ret = "日本語";
                    break;
                case SubtitleType.English:
                    ret = "英語";
                    break;
                case SubtitleType.German:
                    ret = "ドイツ語";
                    break;
                case SubtitleType.French:
                    ret = "フランス語";
                    break;
                case SubtitleType.Italian:
                    ret = "イタリア語";
                    break;
                case SubtitleType.Russian:
                    ret = "ロシア語";
                    break;
                case SubtitleType.Chinese:  // 中国語
                    ret = "中国語";
                    break;
                case SubtitleType.Korean:
                    ret = "韓国語";
                    break;
                case SubtitleType.Spanish:
                    ret = "スペイン語";
                    break;
                case SubtitleType.Foreign1:  // 外国1
                    ret = "外国語";
                    break;
                default:
                    ret = "その他";
                    break;
            }

            return ret;
        }
    }

    /// <summary>
    /// 字幕メニューIsEnabled作成コンバータクラス
    /// </summary>
    [ValueConversion(typeof(List<SubtitleType>), typeof(bool))]
    public class SubtitleMenuIsEnabledConverter : MenuIsEnabledConverter<SubtitleType>
    {
    }

    /// <summary>
    /// 映像切換メニューのアイテム作成コンバータクラス
    /// </summary>
    [ValueConversion(typeof(List<byte>), typeof(System.Collections.IEnumerable))]
    public class VideoMenuItemsConverter : MenuItemsConverter<byte>
    {
        public override void CreateItems(ref List<MenuItem> items, IEnumerable<byte> elems)
        {
            // Numbering is 1-based and follows list position, not the tag value: because of the
            // pre-increment, the third tag in the list is labelled "映像 3".
            int itemNum = 0;
            foreach (var tag in elems)
            {
                MenuItem item = this.CreateMenuItem(string.Format("映像 {0}", ++itemNum), tag);
                item.SetBinding(MenuItem.CommandProperty, "SetVideoComponentTagCommand");
                items.Add(item);
            }
        }
    }

    /// <summary>
    /// 映像切換メニューIsEnabled作成コンバータクラス
    /// </summary>
    [ValueConversion(typeof(List<byte>), typeof(bool))]
    public class VideoMenuIsEnabledConverter : MenuIsEnabledConverter<byte>
    {
    }

    /// <summary>
    /// 映像切換メニューIsEnabled作成複数バインドコンバータクラス
    /// </summary>
    public class VideoMenuIsEnabledMultiValueConverter : IMultiValueConverter
    {
        public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
        {
            bool ret = false;
            // UnsetValue arrives while one of the source bindings has not resolved yet; returning
            // false here avoids casting it below.
            if (values == null || Array.Exists(values, match => match == System.Windows.DependencyProperty.UnsetValue))
            {
                return ret;
            }

            // values[0] : IsMPEG2Mode、values[1] : デジタルTVモデルが持つVideoComponentTags
            bool isMPEG2Mode = (bool)values[0];
            List<byte> videoComponentTags = null;
            if (values[1] != null)
            {
                // The direct cast requires a List<byte>; any other collection type would throw
                // rather than be treated as empty.
                videoComponentTags = (List<byte>)values[1];
            }
            else
            {
                Ixtevik.Tracer.AppTrace.Debug("Converter : VideoComponentTags == null", "[V:VideoMenuIsEnabledMultiValueConverter]");
                return ret;
            }

            Tracer.AppTrace.Debug("Converter : isMPEG2Mode = " + isMPEG2Mode, "[V:VideoMenuIsEnabledMultiValueConverter]");
            Tracer.AppTrace.Debug("Converter : VideoComponentTags.Count = " + videoComponentTags.Count, "[V:VideoMenuIsEnabledMultiValueConverter]");

            // MPEG2モードかつ映像タグ数が複数の場合（複数映像）、IsEnabledプロパティをtrueを返す
            if (isMPEG2Mode && videoComponentTags != null && videoComponentTags.Count > 1)
            {
                ret = true;
            }

            return ret;
        }

        public object[] ConvertBack(object value, Type[] targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }

    /// <summary>
    /// 音声メニューのアイテム作成コンバータクラス
    /// </summary>
    [ValueConversion(typeof(List<AudioTypeInfo>), typeof(System.Collections.IEnumerable))]
    public class AudioMenuItemsConverter : MenuItemsConverter<AudioTypeInfo>
    {
        public override void CreateItems(ref List<MenuItem> items, IEnumerable<AudioTypeInfo> elems)
        {
            int itemNum = 0;
            // GroupBy keeps groups in the order their tag first appears and keeps element order
            // within each group, so every entry sharing a component tag gets the same number.
            var edt = from x in elems
                      group x by x.AudioComponentTag;
            foreach (var o in edt)
            {
                string itemText = string.Format("音声 {0}", ++itemNum);
                // One item per entry in the group: two entries with the same tag and DualMono
                // MainMain and SubSub, followed by one entry with another tag and
                // HeaderChannelMain, give "音声 1(主+主)", "音声 1(副+副)" and "音声 2(主)".
                foreach (var audioTypeInfo in o)
                {
                    MenuItem item = this.CreateMenuItem(string.Format("{0}({1})", itemText, this.DualMonoToString(audioTypeInfo.DualMono)), audioTypeInfo);
                    item.SetBinding(MenuItem.CommandProperty, "SetAudioTypeCommand");
                    items.Add(item);
                }
            }
        }

        /// <summary>
        /// DualMonoに対応する文字列を返す
        /// </summary>
        /// <param name="dualMono">DualMonoプロパティ</param>
        /// <returns>DualMonoに対応する文字列</returns>
        private string DualMonoToString(DualMono dualMono)
        {
            string ret = string.Empty;

            // A DualMono value not listed here leaves the empty string, so the label reads "音声
            // n()".
            switch (dualMono)
            {
                case DualMono.HeaderChannelMain:
                    ret = "主";
                    break;
                case DualMono.HeaderChannelSub:
                    ret = "副";
                    break;
                case DualMono.MainMain:
                    ret = "主+主";
                    break;
                case DualMono.MainSub:
                    ret = "主+副";
                    break;
                case DualMono.SubSub:
                    ret = "副+副";
                    break;
            }

            return ret;
        }
    }

    /// <summary>
    /// 音声メニューIsEnabled作成コンバータクラス
    /// </summary>
    [ValueConversion(typeof(List<AudioTypeInfo>), typeof(bool))]
    public class AudioMenuIsEnabledConverter : MenuIsEnabledConverter<AudioTypeInfo>
    {
    }

    /// <summary>
    /// 画面サイズ切換メニューのアイテム作成コンバータクラス
    /// </summary>
    [ValueConversion(typeof(List<AudioTypeInfo>), typeof(System.Collections.IEnumerable))]
    class ZoomMenuItemsConverter : MenuItemsConverter<VideoWideModeType>
    {
        /// <summary>
        /// Items follow the input order, one per wide-mode value, each bound to the wide-mode
        /// command by name.
        /// </summary>
        public override void CreateItems(ref List<MenuItem> items, IEnumerable<VideoWideModeType> elems)
        {
            foreach (var wideModeType in elems)
            {
                MenuItem item = this.CreateMenuItem(this.VideoWideModeTypeToString(wideModeType), wideModeType);
                item.SetBinding(MenuItem.CommandProperty, "SetVideoWideModeCommand");
                items.Add(item);
            }
        }

        /// <summary>
        /// VideoWideModeに対応する文字列を返す
        /// </summary>
        /// <param name="wideModeType">VideoWideModeプロパティ</param>
        /// <returns>VideoWideModeに対応する文字列</returns>
        private string VideoWideModeTypeToString(VideoWideModeType wideModeType)
        {
            string ret = string.Empty;

            // A VideoWideModeType other than the three listed gets an empty string, so its menu
            // item shows no header text.
            switch (wideModeType)
            {
                case VideoWideModeType.Normal:
                    ret = "ノーマル";
                    break;
                case VideoWideModeType.WideZoom:
                    ret = "ワイドズーム";
                    break;
                case VideoWideModeType.Fit:
                    ret = "フィット";
                    break;
            }

            return ret;
        }
    }
}
