/*
 * Video settings view bound to the shared VideoPreferViewModel. Also provides a converter that
 * maps each DecodeMode to a Japanese display label and back. DecodeModes exposes the labels in the
 * dictionary's enumeration order, for use as a list source.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Controls;
using System.Windows.Data;
using Ixtevik.DTV_X.Types;

namespace Ixtevik.DTV_X.View
{
	/// <summary>
	/// VideoPreferView.xaml の相互作用ロジック
	/// </summary>
	public partial class VideoPreferView : UserControl
	{
		public VideoPreferView()
		{
			InitializeComponent();
			this.DataContext = ViewModel.VideoPreferViewModel.GetInstance();
		}
	}

	/// <summary>
	/// TS Demuxモード 表示文字列 Converter
	/// </summary>
	[ValueConversion( typeof( DecodeMode ), typeof( string ) )]
	public class DecodeModeToStringConverter : IValueConverter
	{
		private Dictionary<DecodeMode, string> m_modes = new Dictionary<DecodeMode, string>()
		{
			{ DecodeMode.DECODEMODE_AUTO , "自動" },
			{ DecodeMode.DECODEMODE_HARD , "ハードウェア（DXVA）" },
			{ DecodeMode.DECODEMODE_SOFT , "ソフトウェア" },
			{ DecodeMode.DECODEMODE_SOFT_HALF , "ソフトウェア（ダウンスケール）" }
		};

		public List<string> DecodeModes
		{
			get
			{
				return m_modes.Values.ToList();
			}
		}

		/// <summary>
		/// ソースの値に変換が行われたときの処理
		/// </summary>
		public Object Convert( Object value, System.Type targetType, Object parameter, System.Globalization.CultureInfo culture )
		{
			// A DecodeMode that is not one of the four keys throws KeyNotFoundException.
			return m_modes[(DecodeMode)value];
		}

		/// <summary>
		/// ターゲットの値にもう一度変換します
		/// </summary>
		public Object ConvertBack( Object value, System.Type targetType, Object parameter, System.Globalization.CultureInfo culture )
		{
			// A linear search by label; a value matching no label, including null, falls back to
			// DECODEMODE_HARD.
			foreach ( var item in m_modes )
			{
				if ( item.Value.CompareTo( value ) == 0 )
				{
					return item.Key;
				}
			}

			return DecodeMode.DECODEMODE_HARD;
		}
	}
}
