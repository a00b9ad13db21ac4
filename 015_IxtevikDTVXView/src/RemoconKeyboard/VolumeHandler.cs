/*
 * Changes the volume and mute state of the main window view model's current tab. Each method
 * returns without doing anything when the view model or its tab is null.
 */
using System;
using Ixtevik.DTV_X.ViewModel;

namespace Ixtevik.DTV_X.View.RemoconKeyboard
{
	/// <summary>
	/// 音量ボタン・キーの処理 (今のタブの音量を 1 段ずつ上げ下げし、消音を切り替える)
	/// </summary>
	public static class VolumeHandler
	{
		/// <summary>1 回で変える音量</summary>
		public const int VOLUME_STEP = 1;

		public static void VolumeUp(MainWindowViewModel viewModel)
		{
			TabViewModel tab = viewModel != null ? viewModel.TabViewModel : null;
			if (tab == null)
			{
				return;
			}
			// 音量を上げたら消音は解く
			tab.IsMute = false;
			// Clamped to VolumeMaxValue, so pressing up at the maximum only turns mute off. Below
			// the maximum, a volume of 5 becomes 6.
			tab.Volume = Math.Min(viewModel.VolumeMaxValue, tab.Volume + VOLUME_STEP);
		}

		public static void VolumeDown(MainWindowViewModel viewModel)
		{
			TabViewModel tab = viewModel != null ? viewModel.TabViewModel : null;
			if (tab == null)
			{
				return;
			}
			// Clamped at 0, and the mute state is left as it is.
			tab.Volume = Math.Max(0, tab.Volume - VOLUME_STEP);
		}

		public static void ToggleMute(MainWindowViewModel viewModel)
		{
			TabViewModel tab = viewModel != null ? viewModel.TabViewModel : null;
			if (tab == null)
			{
				return;
			}
			tab.IsMute = !tab.IsMute;
		}
	}
}
