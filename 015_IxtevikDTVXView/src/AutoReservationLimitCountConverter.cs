/*
 * Maps an automatic-reservation limit count stored as a uint to its display label and back, with
 * uint.MaxValue used for "なし"; LimitCountList supplies the labels to choose from, and both
 * conversion directions read the same fixed six-entry table.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Data;

namespace Ixtevik.DTV_X.View
{
    /// <summary>
    /// 自動予約の上限登録数変換クラス
    /// </summary>
    [ValueConversion(typeof(uint), typeof(string))]
    public class AutoReservationLimitCountConverter : IValueConverter
    {
        /// <summary>
        /// 件数リスト
        /// </summary>
        public List<String> LimitCountList
        {
            get
            {
                // Builds a new list from the table's values on every read, so changing the
                // returned list does not change the table.
                return limitCountDictionary.Values.ToList();
            }
        }

        /// <summary>
        /// 変換リスト
        /// </summary>
        private Dictionary<uint, string> limitCountDictionary = new Dictionary<uint, string>
        {
            { 20, "20件"},
            { 50, "50件"},
            { 100, "100件"},
            { 300, "300件"},
            { 500, "500件"},
            { uint.MaxValue, "なし" },
        };

        /// <summary>
        /// Value値をテーブルから置き換える
        /// </summary>
        /// <param name="value">変換されるデータ</param>
        /// <param name="targetType">ターゲットとなるデータ型</param>
        /// <param name="parameter">引数</param>
        /// <param name="culture">地域化</param>
        /// <returns>変換後のデータ</returns>
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // Only the six keys in the table convert; a value such as 200 throws
            // KeyNotFoundException, and a value not boxed as uint fails the cast.
            return limitCountDictionary[(uint)value];
        }

        /// <summary>
        /// 文字列をテーブルからValue値に戻す
        /// </summary>
        /// <param name="value">変換されるデータ</param>
        /// <param name="targetType">ターゲットとなるデータ型</param>
        /// <param name="parameter">引数</param>
        /// <param name="culture">地域化</param>
        /// <returns>変換後のデータ</returns>
        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            foreach (KeyValuePair<uint, string> pair in limitCountDictionary)
            {
                // String.CompareTo is a culture-aware comparison; a non-string value makes it
                // throw and a null value never matches, while "50件" returns 50 and unmatched text
                // falls through to uint.MaxValue.
                if (0 == pair.Value.CompareTo(value))
                {
                    return pair.Key;
                }
            }

            //エラー
            return uint.MaxValue;
        }
    }
}
