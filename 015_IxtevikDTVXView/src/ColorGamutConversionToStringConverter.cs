/*
 * Maps each ColorGamutConversion value to a fixed display label through one dictionary, which
 * serves both directions: Convert looks up the label, ConvertBack scans for the entry whose label
 * matches, and ColorGamutConversions exposes all labels as a list for selection controls.
 */
using Ixtevik.DigitalTV.Type;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Windows.Data;

namespace Ixtevik.DTV_X.View
{
	/// <summary>
	/// ColorGamutConversionから文字列に変換するコンバータ
	/// </summary>
	[ValueConversion(typeof(ColorGamutConversion), typeof(string))]
	public class ColorGamutConversionToStringConverter : IValueConverter
	{
		//! 元型からターゲット型への変換メソッド
		public object Convert(object value,
							  Type targetType,
							  object parameter,
							  CultureInfo culture)
		{
			// A null value or a value missing from the dictionary throws here rather than giving a
			// default.
			return m_conv[(ColorGamutConversion)value];
		}

		public List<string> ColorGamutConversions { get { return m_conv.Values.ToList(); } }

		//! ターゲット型から元型への変換メソッド
		public object ConvertBack(object value,
								  Type targetType,
								  object parameter,
								  CultureInfo culture)
		{
			foreach (var elem in m_conv)
			{
				// Text that matches no label, including null, falls through to Auto.
				if (elem.Value.CompareTo(value) == 0)
				{
					return elem.Key;
				}
			}
			return ColorGamutConversion.Auto;
		}

		Dictionary<ColorGamutConversion, String> m_conv = new Dictionary<ColorGamutConversion, string>()
		{
			{ ColorGamutConversion.Auto, "自動" },
			{ ColorGamutConversion.On,   "ON" },
			{ ColorGamutConversion.Off,  "OFF" },
		};
	}
}
