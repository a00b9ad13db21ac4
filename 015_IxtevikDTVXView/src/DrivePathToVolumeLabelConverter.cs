/*
 * Turns a drive path string into display text made of the volume label and drive letter, using the
 * first character as the letter and a fixed local-disk label when the volume has none; conversion
 * back is not supported.
 */
using System;
using System.Globalization;
using System.IO;
using System.Windows.Data;
using Ixtevik.Tracer;

namespace Ixtevik.DTV_X.View
{
	/// <summary>
	/// ドライブ名をボリュームラベルを含む文字列に変換するコンバータ
	/// </summary>
	[ValueConversion(typeof(object), typeof(string))]
	public class DrivePathToVolumeLabelConverter : IValueConverter
	{
		/// <summary>元側の値をターゲット側に変換するメソッド</summary>
		public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
		{
			string returnValue = string.Empty;

			string volume = value as string;
			if (string.IsNullOrEmpty(volume) == false)
			{
				// ドライブレターとボリュームラベルを取得
				try
				{
					// For example "D:\data" gives the letter "D", and the result reads like "Data
					// (D:)".
					string driveLetter = volume.Substring(0, 1);
					DriveInfo info = new DriveInfo(driveLetter);
					string volumeLabel = string.IsNullOrEmpty(info.VolumeLabel) ? "ローカル ディスク" : info.VolumeLabel;
					returnValue = string.Format("{0} ({1}:)", volumeLabel, driveLetter);
				}
				catch (Exception ex)
				{
					// Any failure, such as reading the label of a drive that is not ready, is
					// logged and leaves the result empty.
					AppTrace.Debug("[EXCEPTION] DrivePathToVolumeLabelConverter.Converter, " + ex.ToString(), "V:PartitionPrefView");
				}
			}
			else
			{
				// Null, empty and non-string values also give an empty string.
				AppTrace.Debug("[ERROR] value is not string", "V:PartitionPrefView");
			}

			return returnValue;
		}

		/// <summary>ターゲット側の値を元側に変換するメソッド</summary>
		public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
		{
			throw new NotSupportedException();
		}
	}
}
