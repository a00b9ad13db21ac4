/*
 * Formats a channel number and an optional branch number for a multi-binding. Number 11 with
 * branch 1 gives "011-1"; a branch of 0, or no second value at all, gives "011".
 */
using System;
using System.Globalization;
using System.Windows.Data;

namespace Ixtevik.DTV_X.View.MainViewer
{
	/// <summary>
	/// チャンネルの 3 桁番号 (値 0: 番号、値 1: 枝番) を "011"、枝番があれば "011-1" の文字列にする
	/// </summary>
	public class ThreeDigitConverter : IMultiValueConverter
	{
		public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
		{
			uint number = System.Convert.ToUInt32(values[0]);
			uint branch = values.Length > 1 ? System.Convert.ToUInt32(values[1]) : 0;
			// The "000" format only pads, so numbers above 999 keep all their digits, e.g. 1234
			// stays "1234".
			string text = number.ToString("000");
			return branch > 0 ? text + "-" + branch : text;
		}

		public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
		{
			throw new NotSupportedException();
		}
	}
}
