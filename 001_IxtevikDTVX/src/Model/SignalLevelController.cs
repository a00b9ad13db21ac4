/*
 * Controls an antenna signal-level measurement through a single SDK control that DeviceManager
 * creates. A Start overload claims the control, SelectChannel tunes it and records whether tuning
 * succeeded, GetSignalParameter reads values through SdkInvoker, and Stop releases the device.
 * While a control is held, every Start overload returns ALREADY_PROCESSING.
 */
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
		private bool m_isSelectChannel;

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
			// A successful query that lists no device still reports kProcNotDetect.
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
				// The channel-selected flag resets on every new start, so IsSelectChannel requires
				// a fresh SelectChannel.
				m_signalLevelControl = control;
				m_isSelectChannel = false;
			}
			return result;
		}

		public int Start(string uniqueId)
		{
			return Start(uniqueId, BroadcastTypes.None);
		}

		public int Start(BroadcastTypes broadcastTypes)
		{
			return Start(null, broadcastTypes);
		}

		/// <summary>
		/// 指定したボード (null ならどれでも) の、指定した放送波 (None ならどれでも) を受信できるデバイスで測定を始める
		/// </summary>
		public int Start(string uniqueId, BroadcastTypes broadcastTypes)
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
			// The first listed device that passes both filters is used. With a null id and None,
			// that is simply the first device; with a flag such as ADTV, only devices whose
			// SupportBroadcast bits overlap it qualify.
			DeviceInfo device = list.FirstOrDefault(d => (uniqueId == null || d.UniqueId == uniqueId)
				&& (broadcastTypes == BroadcastTypes.None || (d.SupportBroadcast & (uint)broadcastTypes) != 0));
			if (device == null)
			{
				return AppConst.kProcNotDetect;
			}
			ISignalLevelControl control;
			// The device is created by the chosen id, unlike the parameterless Start, which lets
			// DeviceManager pick the device.
			result = DeviceManager.GetInstance().CreateSignalLevelDevice(device.DeviceId, out control);
			if (result == 0)
			{
				m_signalLevelControl = control;
				m_isSelectChannel = false;
			}
			return result;
		}

		public bool IsStart()
		{
			return m_signalLevelControl != null;
		}

		public bool IsSelectChannel()
		{
			// Also false once Stop clears the control, even though m_isSelectChannel itself is not
			// reset.
			return m_signalLevelControl != null && m_isSelectChannel;
		}

		public int Stop()
		{
			if (m_signalLevelControl == null)
			{
				return PixResult.EDTV_SUCCESS;
			}
			// The field is cleared before the device is deleted, so a failed delete still leaves
			// the controller stopped; its result code is returned.
			m_signalLevelControl = null;
			return DeviceManager.GetInstance().DeleteSignalLevelDevice();
		}

		public int SelectChannel(uint channelServiceId)
		{
			// With no control started, SdkInvoker returns kProcFailed and Selected records the
			// channel as not selected.
			return Selected(SdkInvoker.Invoke(m_signalLevelControl, "SelectChannel", c => c.SelectChannel(channelServiceId)));
		}

		public int SelectChannel(BroadcastTypes broadcastTypes, uint physicalChannel)
		{
			return Selected(SdkInvoker.Invoke(m_signalLevelControl, "SelectChannel", c => c.SelectChannel(broadcastTypes, physicalChannel)));
		}

		private int Selected(int result)
		{
			// A failed tune clears an earlier successful selection.
			m_isSelectChannel = PixResult.IsSuccess(result);
			return result;
		}

		public int GetSignalParameter(out SignalParameter signalParameter)
		{
			return SdkInvoker.Invoke(m_signalLevelControl, "GetSignalParameter", c => c.GetSignalParameter(), out signalParameter);
		}
	}
}
