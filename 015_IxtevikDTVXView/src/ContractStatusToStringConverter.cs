/*
 * Turns a ContractStatus into the label "あり" or "なし" and maps the label back, with both directions
 * reading one two-entry table.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Data;
using Ixtevik.DigitalTV;
using Ixtevik.DigitalTV.Type;
using Ixtevik.DTV_X.ViewModel;

namespace Ixtevik.DTV_X.View
{
    /// <summary>
    /// 契約状態の文字列コンバータクラス．
    /// </summary>
    [ValueConversion(typeof(ContractStatus), typeof(string))]
    public class ContractStatusToStringConverter : IValueConverter
    {
        /// <summary>
        /// 変換リスト
        /// </summary>
        readonly Dictionary<ContractStatus, string> m_contactStatusList
            = new Dictionary<ContractStatus, string>
        {
            { ContractStatus.Contract,"あり"},
            { ContractStatus.NonContract, "なし"},
        };

        /// <summary>
        /// 値変換を行う．
        /// </summary>
        /// <param name="value">変換されるデータ</param>
        /// <param name="targetType">ターゲットとなるデータ型</param>
        /// <param name="parameter">引数</param>
        /// <param name="culture">地域化</param>
        /// <returns>変換後のデータ</returns>
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // Only Contract and NonContract are in the table; any other ContractStatus member
            // throws KeyNotFoundException.
            if (value is ContractStatus) {
                return m_contactStatusList[(ContractStatus)value];
            }
            // A null or non-ContractStatus input yields null rather than throwing.
            return null;
        }

        /// <summary>
        /// 値再変換を行う．
        /// </summary>
        /// <param name="value">変換されるデータ</param>
        /// <param name="targetType">ターゲットとなるデータ型</param>
        /// <param name="parameter">引数</param>
        /// <param name="culture">地域化</param>
        /// <returns>変換後のデータ</returns>
        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            var valueStr = value as string;
            if (valueStr == null) {
                return null;
            }

            // Uses ordinal string equality, so "あり" returns Contract; text matching neither label
            // makes First throw InvalidOperationException.
            return m_contactStatusList.First(arg => arg.Value == valueStr).Key;
        }
    }
}
