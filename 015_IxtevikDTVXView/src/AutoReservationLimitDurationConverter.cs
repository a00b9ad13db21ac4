/*
 * Converts an automatic-reservation day limit between a uint and its label, using a table built in
 * the constructor with 1 to 300 days plus uint.MaxValue for "なし"; LimitDurationList supplies the
 * choices, and both conversion directions look up that one table.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Data;

namespace Ixtevik.DTV_X.View
{
    /// <summary>
    /// 自動予約の日数制限変換クラス
    /// </summary>
    [ValueConversion(typeof(uint), typeof(string))]
    public class AutoReservationLimitDurationConverter : IValueConverter
    {
        /// <summary>
        /// 日数リスト
        /// </summary>
        public List<String> LimitDurationList
        {
            get
            {
                // Returns a fresh list on each read, holding 301 labels once the constructor has
                // run.
                return limitDurationDictionary.Values.ToList();
            }
        }

        /// <summary>
        /// 変換リスト
        /// </summary>
        private Dictionary<uint, string> limitDurationDictionary = new Dictionary<uint, string>();

        /// <summary>
        /// コンストラクタ．
        /// </summary>
        public AutoReservationLimitDurationConverter()
        {
            // Fills keys 1 to 300 with labels such as 7 → "7日" and then adds the no-limit entry;
            // Add throws on a duplicate key, so each key appears once.
            for (uint i = 1; i <= 300; i++)
            {
                string buf = i.ToString() + "日";
                limitDurationDictionary.Add(i, buf);
            }

            limitDurationDictionary.Add(uint.MaxValue, "なし");
        }
 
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
            // A value of 0, or anything from 301 up to uint.MaxValue - 1, is not in the table and
            // throws KeyNotFoundException.
            return limitDurationDictionary[(uint)value];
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
            // Scans up to 301 entries comparing labels; text that matches none, such as "0日",
            // falls through to uint.MaxValue, the same key as "なし".
            foreach (KeyValuePair<uint, string> pair in limitDurationDictionary)
            {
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
