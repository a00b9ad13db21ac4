/*
 * Reads and writes values under the app's registry key in the current user's hive, using each enum
 * member's name as the value name. GetValue passes HKCU and the fixed subkey to TryGetValue and
 * falls back to default(T) when the key or value is absent, has another type, or the read throws.
 * SetValue creates the key when it does not exist. Errors are logged through AppTrace and come
 * back as false rather than as exceptions.
 */
using System;
using Microsoft.Win32;
using Ixtevik.Tracer;
using Ixtevik.DTV_X.DB;

namespace Ixtevik.DTV_X.Model.Utility
{
	/// <summary>
	/// アプリが読み書きするレジストリ値の名前
	/// </summary>
	public enum RegistryName
	{
		ServerVersion,
		GStreamerPath,
		PauseState,
	}

	/// <summary>
	/// アプリのレジストリキー (HKCU\SOFTWARE\会社名\アプリケーション名、DBManager の定数) の読み書き
	/// </summary>
	public static class RegistryUtility
	{
		/// <summary>
		/// Built only from constants, so it can stay a compile-time const.
		/// </summary>
		private const string APP_SUB_KEY = @"SOFTWARE\" + DBManager.COMPANY_NAME + @"\" + DBManager.APPLI_NAME;

		/// <summary>
		/// アプリのキーから値を読む。無いときは default(T)。
		/// </summary>
		public static T GetValue<T>(RegistryName name)
		{
			T value;
			TryGetValue<T>(name, Registry.CurrentUser, APP_SUB_KEY, out value);
			return value;
		}

		/// <summary>
		/// 指定したキーから値を読む
		/// </summary>
		/// <returns>読めて型が合えば true</returns>
		public static bool TryGetValue<T>(RegistryName name, RegistryKey root, string subKey, out T value)
		{
			value = default(T);
			try
			{
				using (RegistryKey key = root.OpenSubKey(subKey))
				{
					if (key == null)
					{
						return false;
					}
					object raw = key.GetValue(name.ToString());
					// A value that is absent (null) or stored as another registry type fails this
					// test. For example, a DWORD comes back boxed as int, so GetValue<uint>
					// returns 0 rather than throwing.
					if (!(raw is T))
					{
						return false;
					}
					value = (T)raw;
					return true;
				}
			}
			catch (Exception e)
			{
				AppTrace.Error("TryGetValue " + name + ": " + e.Message, "[M:Registry]");
				return false;
			}
		}

		/// <summary>
		/// アプリのキーに値を書く
		/// </summary>
		public static bool SetValue<T>(RegistryName name, T value)
		{
			try
			{
				using (RegistryKey key = Registry.CurrentUser.CreateSubKey(APP_SUB_KEY))
				{
					// The registry kind follows the runtime type of value: an int is written as a
					// DWORD and a string as a string value.
					key.SetValue(name.ToString(), value);
				}
				return true;
			}
			catch (Exception e)
			{
				AppTrace.Error("SetValue " + name + ": " + e.Message, "[M:Registry]");
				return false;
			}
		}
	}
}
