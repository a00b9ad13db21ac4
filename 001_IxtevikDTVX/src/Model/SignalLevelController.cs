using System;
using System.Collections.Generic;
using System.Linq;
using Ixtevik.DigitalTV;
using Ixtevik.DigitalTV.Type;

namespace Ixtevik.DTV_X.Model
{
	/// <summary>
	/// アンテナレベル測定 (測定用デバイスを DeviceManager から作る)
	/// </summary>
	class SignalLevelController : ISignalLevel, IDisposable
	{
		private ISignalLevelControl m_signalLevelControl;

		public void Dispose()
		{
			Stop();
		}

		/// <summary>
		/// 測定に使えるデバイスがあるか
		/// </summary>
		public int Ready()
		{
			List<DeviceInfo> list;
			int result = DeviceManager.GetInstance().CheckDeviceforSignalLevel(out list);
			if (result != 0)
			{
				return result;
			}
			return list.Count == 0 ? AppConst.kProcNotDetect : PixResult.EDTV_SUCCESS;
		}

		public int Start()
		{
			if (m_signalLevelControl != null)
			{
				return AppResult.ALREADY_PROCESSING;
			}
			ISignalLevelControl control;
			int result = DeviceManager.GetInstance().CreateSignalLevelDevice(out control);
			if (result == 0)
			{
				m_signalLevelControl = control;
			}
			return result;
		}

		/// <summary>
		/// 指定したボードで測定を始める
		/// </summary>
		public int Start(string uniqueId)
		{
			if (m_signalLevelControl != null)
			{
				return AppResult.ALREADY_PROCESSING;
			}
			List<DeviceInfo> list;
			int result = DeviceManager.GetInstance().CheckDeviceforSignalLevel(out list);
			if (result != 0)
			{
				return result;
			}
			DeviceInfo device = list.FirstOrDefault(d => d.UniqueId == uniqueId);
			if (device == null)
			{
				return AppConst.kProcNotDetect;
			}
			ISignalLevelControl control;
			result = DeviceManager.GetInstance().CreateSignalLevelDevice(device.DeviceId, out control);
			if (result == 0)
			{
				m_signalLevelControl = control;
			}
			return result;
		}

		public int Stop()
		{
			if (m_signalLevelControl == null)
			{
				return PixResult.EDTV_SUCCESS;
			}
			m_signalLevelControl = null;
			return DeviceManager.GetInstance().DeleteSignalLevelDevice();
		}

		public int SelectChannel(uint channelServiceId)
		{
			ISignalLevelControl control = m_signalLevelControl;
			return (control == null) ? AppConst.kProcFailed : SdkInvoker.Invoke("SelectChannel", () => control.SelectChannel(channelServiceId));
		}

		public int SelectChannel(BroadcastTypes broadcastTypes, uint physicalChannel)
		{
			ISignalLevelControl control = m_signalLevelControl;
			return (control == null) ? AppConst.kProcFailed
				: SdkInvoker.Invoke("SelectChannel", () => control.SelectChannel(broadcastTypes, physicalChannel));
		}

		public int GetSignalParameter(out SignalParameter signalParameter)
		{
			ISignalLevelControl control = m_signalLevelControl;
			signalParameter = null;
			return (control == null) ? AppConst.kProcFailed
				: SdkInvoker.Invoke("GetSignalParameter", () => control.GetSignalParameter(), out signalParameter);
		}
	}
}
