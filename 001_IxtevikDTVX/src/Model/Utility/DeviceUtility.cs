/*
 * Reads the screen's horizontal DPI through a GDI+ Graphics created for the desktop.
 */
using System;
using System.Drawing;

namespace Ixtevik.DTV_X.Model
{
	/// <summary>
	/// 表示デバイスの情報
	/// </summary>
	public static class DeviceUtility
	{
		/// <summary>
		/// 画面の水平方向の解像度 (1 インチあたりのピクセル数、標準は 96)
		/// </summary>
		public static int HorizontalPixelsPerInch()
		{
			using (Graphics graphics = Graphics.FromHwnd(IntPtr.Zero))
			{
				// The cast drops any fractional part of DpiX.
				return (int)graphics.DpiX;
			}
		}
	}
}
