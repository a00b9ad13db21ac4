using System.Windows.Controls;
using Ixtevik.DTV_X.Model;


namespace Ixtevik.DTV_X.View.Utility
{
	/// <summary>
	/// 単位を変換するクラス
	/// </summary>
	internal static class UnitConverter
	{
		/// <summary>
		/// ポイントをデバイス独立な単位に変換します。
		/// </summary>
		/// <param name="value">変換前の値</param>
		/// <param name="orientation">軸の方向: X軸または、Y軸</param>
		/// <returns>デバイス独立単位の値</returns>
		public static double PointToDeviceIndependentUnits(double value, Orientation orientation)
		{
			// At 96 pixels per inch the value passes through unchanged; at 144, 150 becomes 150 ×
			// 96 / 144 = 100.
			int resolution = DeviceUtility.HorizontalPixelsPerInch();
			if (resolution != 96)
			{
				value = value * 96.0 / resolution;
			}

			return value;
		}

		/// <summary>
		/// デバイス独立な単位をポイントに変換します。
		/// </summary>
		/// <param name="value">変換前の値</param>
		/// <param name="orientation">軸の方向: X軸または、Y軸</param>
		/// <returns>ポイントの値</returns>
		public static double DeviceIndependentUnitsToPoint(double value, Orientation orientation)
		{
			// This is the inverse of PointToDeviceIndependentUnits: at 144 pixels per inch, 100
			// becomes 100 × 144 / 96 = 150.
			int resolution = DeviceUtility.HorizontalPixelsPerInch();
			if (resolution != 96)
			{
				value = value * resolution / 96.0;
			}

			return value;
		}
	}
}
