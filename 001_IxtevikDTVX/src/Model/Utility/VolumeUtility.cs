using System;
using System.Threading;
using Ixtevik.Tracer;

namespace Ixtevik.DTV_X.Model.Utility.Volume
{
	/// <summary>
	/// システムの音量を監視し、変化を VolumeChanged で通知する
	/// </summary>
	public static class VolumeUtility
	{
		/// <summary>
		/// アプリの音量の最大値 (0 から MaxVolume)
		/// </summary>
		public const uint MaxVolume = 100;

		private const int MONITOR_INTERVAL = 1000;

		private static readonly object s_sync = new object();
		private static Timer s_monitorTimer;
		private static int s_volume = (int)MaxVolume;
		private static bool s_isMute = false;

		/// <summary>
		/// 音量 (0 から MaxVolume) とミュートの変化通知
		/// </summary>
		public static event Action<int, bool> VolumeChanged;

		/// <summary>
		/// プレーヤー作成時に SDK へ渡す音量
		/// </summary>
		public static int InitialVolumeForSDK
		{
			get
			{
				ReadSystemVolume();
				lock (s_sync) { return s_volume; }
			}
		}

		/// <summary>
		/// プレーヤー作成時に SDK へ渡すミュート状態
		/// </summary>
		public static bool InitialMuteForSDK
		{
			get { lock (s_sync) { return s_isMute; } }
		}

		public static void StartMonitor()
		{
			lock (s_sync)
			{
				if (s_monitorTimer == null)
				{
					s_monitorTimer = new Timer(_ => ReadSystemVolume(), null, 0, MONITOR_INTERVAL);
				}
			}
		}

		public static void StopMonitor()
		{
			lock (s_sync)
			{
				if (s_monitorTimer != null)
				{
					s_monitorTimer.Dispose();
					s_monitorTimer = null;
				}
			}
		}

		/// <summary>
		/// 音量を変更する (アプリからの変更)
		/// </summary>
		public static void SetVolume(int volume, bool isMute)
		{
			Update(Math.Max(0, Math.Min((int)MaxVolume, volume)), isMute);
		}

		/// <summary>
		/// アプリのミュート状態
		/// </summary>
		public static bool IsMute
		{
			get { lock (s_sync) { return s_isMute; } }
		}

		/// <summary>
		/// アプリのミュート状態を変更する (音量はそのまま)
		/// </summary>
		public static void SetMute(bool isMute)
		{
			int volume;
			lock (s_sync) { volume = s_volume; }
			Update(volume, isMute);
		}

		private static void ReadSystemVolume()
		{
			uint value;
			try
			{
				if (WinApi.waveOutGetVolume(IntPtr.Zero, out value) != 0)
				{
					return;
				}
			}
			catch (Exception e)
			{
				// Without the system mixer the last known volume stays in effect.
				AppTrace.Debug("ReadSystemVolume: " + e.Message, "[M:Volume]");
				StopMonitorFromTimer();
				return;
			}
			// The low word is the left channel, 0 to 0xFFFF.
			Update((int)((value & 0xFFFF) * MaxVolume / 0xFFFF), s_isMute);
		}

		private static void StopMonitorFromTimer()
		{
			lock (s_sync)
			{
				if (s_monitorTimer != null)
				{
					s_monitorTimer.Change(Timeout.Infinite, Timeout.Infinite);
				}
			}
		}

		private static void Update(int volume, bool isMute)
		{
			Action<int, bool> handler;
			lock (s_sync)
			{
				if (s_volume == volume && s_isMute == isMute)
				{
					return;
				}
				s_volume = volume;
				s_isMute = isMute;
				handler = VolumeChanged;
			}
			if (handler != null)
			{
				handler(volume, isMute);
			}
		}
	}
}
