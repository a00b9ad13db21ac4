/*
 * Maps a bool binding value to a SelectionMode, so true selects Multiple and false or null selects
 * Single, with ConvertBack mapping Multiple back to true and every other mode to false.
 */
using System;
using System.Globalization;
using System.Windows.Controls;
using System.Windows.Data;

namespace Ixtevik.DTV_X.View.SubWindow
{
    /// <summary>
    /// SelectionMode切替コンバータ
    /// </summary>
    [ValueConversion(typeof(bool), typeof(SelectionMode))]
    public class SelectionModeSwitchConverter : IValueConverter
    {
        /// <summary>
        /// bool型からSelectionMode型に変換します。(ModelからViewに変換する際に呼び出されます)
        /// </summary>
        /// <param name="value">変換元の値</param>
        /// <param name="targetType">コンバータ戻り値のタイプ</param>
        /// <param name="parameter">コンバータパラメータ</param>
        /// <param name="culture">カルチャ情報</param>
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            SelectionMode mode = SelectionMode.Single;

            // The null check comes before the unboxing cast, so a null source falls through to
            // Single, while any non-null value must be a boxed bool.
            if (value != null && (bool)value)
            {
                mode = SelectionMode.Multiple;
            }

            return mode;
        }


        /// <summary>
        /// スイッチとしては不要だが、型を戻す場合の処理。
        /// </summary>
        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            bool flag = false;

            // Extended also yields false here, so it round-trips to Single.
            if (value != null && (SelectionMode)value == SelectionMode.Multiple)
            {
                flag = true;
            }

            return flag;
        }
    }
}
