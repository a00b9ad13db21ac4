/*
 * Finds which edge of the primary screen holds the taskbar by comparing the screen bounds with the
 * working area. It then picks the corner of the working area next to the notification area.
 */
using System.Drawing;
using System.Windows.Forms;

namespace Ixtevik.DTV_X.View.TaskTray
{
	/// <summary>
	/// タスクバー (通知領域) の位置とデスクトップの作業領域 (ピクセル単位、プライマリ画面)
	/// </summary>
	public static class TrayHelper
	{
		/// <summary>
		/// タスクバーを除いたデスクトップの領域
		/// </summary>
		public static Rectangle GetWorkingArea()
		{
			return Screen.PrimaryScreen.WorkingArea;
		}

		/// <summary>
		/// タスクバーのある画面の端 (画面と作業領域の差から)
		/// </summary>
		public static TaskBarLocation GetTrayLocation()
		{
			Rectangle bounds = Screen.PrimaryScreen.Bounds;
			Rectangle workingArea = Screen.PrimaryScreen.WorkingArea;
			// Checked in the order left, top, right. For bounds 0,0,1920,1080 and working area
			// 0,0,1920,1040 none match, so the result is Bottom.
			if (workingArea.Left > bounds.Left)
			{
				return TaskBarLocation.Left;
			}
			if (workingArea.Top > bounds.Top)
			{
				return TaskBarLocation.Top;
			}
			if (workingArea.Right < bounds.Right)
			{
				return TaskBarLocation.Right;
			}
			return TaskBarLocation.Bottom;
		}

		/// <summary>
		/// 通知を出す位置: 作業領域のうち通知領域 (タスクバーの右端または下端) に近い角。画面がなければ false
		/// </summary>
		public static bool GetPosition(ref Point position)
		{
			if (Screen.PrimaryScreen == null)
			{
				return false;
			}
			Rectangle workingArea = GetWorkingArea();
			switch (GetTrayLocation())
			{
				case TaskBarLocation.Left:
					position = new Point(workingArea.Left, workingArea.Bottom);
					break;
				case TaskBarLocation.Top:
					position = new Point(workingArea.Right, workingArea.Top);
					break;
				// A taskbar on the right falls to this default and gets the bottom-right corner,
				// the same as a bottom taskbar.
				default:
					position = new Point(workingArea.Right, workingArea.Bottom);
					break;
			}
			return true;
		}
	}
}
