/*
 * Funnels every SDK call through one global lock and turns thrown exceptions into result codes
 * that callers test with PixResult. The control overloads fail with kProcFailed when the control
 * is null, without taking the lock. ToResult holds the mapping from exception type and message to
 * result code.
 */
using System;
using System.Collections.Generic;
using Ixtevik.Tracer;

namespace Ixtevik.DTV_X.Model
{
	/// <summary>
	/// SDK 呼び出しを LayerManager.s_syncSdk の下で行い、例外を結果コードにする
	/// </summary>
	internal static class SdkInvoker
	{
		/// <summary>
		/// 受信デバイスが外れている (DeviceManager と同じコード)
		/// </summary>
		public const int DEVICE_DETACHED = 81;

		public static int Invoke(string name, Action action)
		{
			// The lock serializes all SDK access across threads, because every controller uses
			// this class.
			lock (LayerManager.s_syncSdk)
			{
				try
				{
					action();
					return PixResult.EDTV_SUCCESS;
				}
				catch (Exception e)
				{
					return ToResult(name, e);
				}
			}
		}

		public static int Invoke<T>(string name, Func<T> func, out T value)
		{
			// On failure the out value stays default(T), so callers must check the result before
			// using it.
			value = default(T);
			lock (LayerManager.s_syncSdk)
			{
				try
				{
					value = func();
					return PixResult.EDTV_SUCCESS;
				}
				catch (Exception e)
				{
					return ToResult(name, e);
				}
			}
		}

		/// <summary>
		/// SDK のコントロールを呼ぶ。コントロールが無い (解放済み、渡されなかった) ときは kProcFailed。
		/// </summary>
		public static int Invoke<TControl>(TControl control, string name, Action<TControl> action) where TControl : class
		{
			// A null control gives kProcFailed without calling the action, which covers disposed
			// or never-created controls.
			return (control == null) ? AppConst.kProcFailed : Invoke(name, () => action(control));
		}

		public static int Invoke<TControl, T>(TControl control, string name, Func<TControl, T> func, out T value) where TControl : class
		{
			value = default(T);
			return (control == null) ? AppConst.kProcFailed : Invoke(name, () => func(control), out value);
		}

		/// <summary>
		/// SDK の例外を結果コードにする
		/// </summary>
		public static int ToResult(string name, Exception e)
		{
			AppTrace.Error(name + ": " + e.GetType().Name + ": " + e.Message, "[M:sdk]");
			// ArgumentOutOfRangeException derives from ArgumentException, so this check must stay
			// ahead of the ArgumentException check.
			if (e is ArgumentOutOfRangeException || e is KeyNotFoundException)
			{
				return PixResult.EDTV_ERR_INVALID_ARGUMENT;
			}
			if (e is ArgumentException)
			{
				return PixResult.EDTV_ERR_ARGUMENT;
			}
			if (e is InvalidOperationException)
			{
				// Exact message text decides the code; any other InvalidOperationException falls
				// through to kProcFailed.
				if (e.Message == "Not supported by slave mode.")
				{
					return AppConst.kProcSlaveNotSupport;
				}
				if (e.Message == "Capture Device is detached.")
				{
					return DEVICE_DETACHED;
				}
				if (e.Message == "Key is not available.")
				{
					return ErrorCode.KeyCodeIsUndefined;
				}
				if (e.Message == "No BML data.")
				{
					return ErrorCode.BmlPageNotFound;
				}
			}
			if (e is NotSupportedException)
			{
				return AppConst.kProcNotSupported;
			}
			return AppConst.kProcFailed;
		}
	}
}
