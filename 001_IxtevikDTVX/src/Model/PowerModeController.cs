/*
 * Asks Windows through SetThreadExecutionState to keep the system running in away mode, and
 * records whether that request is active so Dispose can withdraw it.
 */
using System;
using System.Runtime.InteropServices;
using Ixtevik.Tracer;

namespace Ixtevik.DTV_X.Model
{
	/// <summary>
	/// アウェイモード (予約録画のためにスリープさせない) の要求
	/// </summary>
	class PowerModeController : IPowerMode, IDisposable
	{
		private const uint ES_CONTINUOUS = 0x80000000;
		private const uint ES_SYSTEM_REQUIRED = 0x00000001;
		private const uint ES_AWAYMODE_REQUIRED = 0x00000040;

		[DllImport("kernel32.dll", SetLastError = true)]
		private static extern uint SetThreadExecutionState(uint esFlags);

		private bool m_isAwayMode = false;

		public bool IsAwayMode
		{
			get { return m_isAwayMode; }
		}

		public int SetAwayMode()
		{
			// ES_CONTINUOUS makes the flags last until the next call, instead of resetting the
			// idle timer just once.
			return SetState(ES_CONTINUOUS | ES_SYSTEM_REQUIRED | ES_AWAYMODE_REQUIRED, true);
		}

		public int CancelAwayMode()
		{
			// Passing ES_CONTINUOUS alone clears the system and away-mode requirements set
			// earlier.
			return SetState(ES_CONTINUOUS, false);
		}

		private int SetState(uint flags, bool isAwayMode)
		{
			try
			{
				// The API returns the previous state, or 0 when it fails; on any failure
				// m_isAwayMode is left unchanged.
				if (SetThreadExecutionState(flags) == 0)
				{
					return AppConst.kProcFailed;
				}
			}
			catch (Exception e)
			{
				AppTrace.Error("SetThreadExecutionState: " + e.Message, "[M:Power]");
				// An exception from the native call, such as a missing entry point, is reported as
				// not supported instead of failed.
				return AppConst.kProcNotSupported;
			}
			m_isAwayMode = isAwayMode;
			return PixResult.EDTV_SUCCESS;
		}

		public void Dispose()
		{
			if (m_isAwayMode)
			{
				CancelAwayMode();
			}
		}
	}
}
