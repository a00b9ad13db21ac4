/*
 * Runs channel scans and program scans through SDK control objects that DeviceManager creates on
 * demand. Each start stores the created control in a field, and the matching abort takes it out
 * again. Abort and IsScanning calls go through SdkInvoker, so SDK exceptions come back as result
 * codes. Dispose aborts both kinds of scan.
 */
using System;
using Ixtevik.DigitalTV;
using Ixtevik.DigitalTV.Type;
using Ixtevik.Tracer;

namespace Ixtevik.DTV_X.Model
{
	/// <summary>
	/// チャンネルスキャン、番組情報取得 (スキャン用デバイスを DeviceManager から作る)
	/// </summary>
	class ScanController : IScan, IDisposable
	{
		private IChannelScanControl m_channelScanControl;
		private IProgramScanControl m_programScanControl;

		public void Dispose()
		{
			// Both aborts return success when nothing is running, so Dispose can be called at any
			// time.
			AbortCahnnelScan();
			AbortProgramScan();
		}

		/// <summary>
		/// チャンネルスキャンに使えるデバイスがあるか
		/// </summary>
		public int CanChannelScan()
		{
			System.Collections.Generic.List<DeviceInfo> deviceList;
			int result = DeviceManager.GetInstance().CheckDeviceforChannelScan(out deviceList);
			if (result != 0)
			{
				return result;
			}
			// A successful check that finds no device still fails with kProcNotDetect.
			return deviceList.Count == 0 ? AppConst.kProcNotDetect : PixResult.EDTV_SUCCESS;
		}

		/// <summary>
		/// チャンネルスキャンを開始する (結果は ChannelScan* イベントで通知される)
		/// </summary>
		public int StartChannelScan(BroadcastTypes broadcastType, AreaCode areaCode, bool isNewScan)
		{
			// Only one channel scan may run at a time; the check asks the SDK whether the held
			// control is still scanning.
			if (IsChannelScanning())
			{
				return AppResult.ALREADY_PROCESSING;
			}
			IChannelScanControl control;
			int result = DeviceManager.GetInstance().CreateChannelScanDevice(out control);
			if (result != 0)
			{
				AppTrace.Debug("StartChannelScan: CreateChannelScanDevice = " + result, "[M:Scan]");
				return result;
			}
			// Stored before StartChannelScan is invoked, so an abort can reach the control even if
			// the start call fails.
			m_channelScanControl = control;
			return SdkInvoker.Invoke("StartChannelScan", () => control.StartChannelScan(broadcastType, areaCode, isNewScan));
		}

		public int AbortCahnnelScan()
		{
			IChannelScanControl control = m_channelScanControl;
			// The field is cleared before the SDK call, so a second abort, or an abort after a
			// failed one, returns success without calling the SDK.
			m_channelScanControl = null;
			if (control == null)
			{
				return PixResult.EDTV_SUCCESS;
			}
			return SdkInvoker.Invoke("AbortChannelScan", () => { if (control.IsScanning) { control.AbortChannelScan(); } });
		}

		public bool IsChannelScanning()
		{
			IChannelScanControl control = m_channelScanControl;
			bool isScanning;
			// An SDK failure is treated as not scanning, and so is a missing control.
			return control != null && PixResult.IsSuccess(SdkInvoker.Invoke("IsScanning", () => control.IsScanning, out isScanning)) && isScanning;
		}

		public bool CanProgramScan()
		{
			System.Collections.Generic.List<DeviceInfo> deviceList;
			// A program scan is refused while a channel scan is running, or when no device
			// qualifies.
			return !IsChannelScanning() && DeviceManager.GetInstance().CheckDeviceforProgramScan(out deviceList) == 0 && deviceList.Count > 0;
		}

		public int StartProgramScan(BroadcastTypes broadcastType)
		{
			IProgramScanControl control;
			int result = DeviceManager.GetInstance().CreateProgramScanDevice(out control);
			if (result != 0)
			{
				return result;
			}
			m_programScanControl = control;
			return SdkInvoker.Invoke("StartProgramScan", () => control.StartProgramScan(broadcastType));
		}

		public int AbortProgramScan()
		{
			IProgramScanControl control = m_programScanControl;
			m_programScanControl = null;
			if (control == null)
			{
				return PixResult.EDTV_SUCCESS;
			}
			// AbortProgramScan is called only if the control still reports that it is scanning.
			return SdkInvoker.Invoke("AbortProgramScan", () => { if (control.IsScanning) { control.AbortProgramScan(); } });
		}
	}
}
