/*
 * Reads the installed versions that the installer compares against. The application version comes
 * from the Version value under an HKLM key, or failing that, from the highest subkey name that
 * parses. The driver version comes from the file version of a board-specific .sys file in the
 * system drivers folder. Results are cached in statics: the application version once it is
 * non-null, and the driver version for the board type last asked about.
 */
using System;
using System.IO;
using System.Collections;
using System.Diagnostics;
using Microsoft.Win32;
using Ixtevik.Install.Common;

namespace Ixtevik.Install.Platform
{
	/// <summary>
	/// インストール対象のバージョンを取得するクラス
	/// </summary>
	internal class VersionChecker
	{
		private static readonly string APP_KEY_NAME = @"Software\Ixtevik\StationTV_X";
		private static readonly string APP_VERSION_PATTERN = @"([^\.]+)\.([^\.]+)\.([^\.]+)";
		/// <summary>
		/// Four '*' entries mean four decimal parts, so a registry value such as 1.2.3 has too few
		/// parts and parses to null.
		/// </summary>
		private static readonly string APP_VERSION_FORMAT = @"*-*-*-*";
		private static readonly string DIGITAL_DRIVER_FILE = @"pxmbh5x.sys";
		private static readonly string SELENE_DIGITAL_DRIVER_FILE = @"pxmb86m0x_pcie.sys";
		private static readonly string SELENE_USB_DIGITAL_DRIVER_FILE = @"pxmb86m0x_usb.sys";
		private static readonly string DRIVER_VERSION_FORMAT = @"*-*-*-*";

		/// <summary>
		/// A null result is not cached, so a failed lookup is retried on the next call.
		/// </summary>
		private static ProductVersion appVersion = null;
		private static ProductVersion digitalDriverVersion = null;
		private static Nullable<BoardType> digitalDriverBoardType = null;

#region インストール対象のバージョン取得

		private VersionChecker()
		{
		}

		/// <summary>
		/// インストール対象のアプリケーションのバージョンを取得します
		/// </summary>
		/// <returns>アプリケーションのバージョン。取得できなければnull。</returns>
		public static ProductVersion GetAppVersion()
		{
			// レジストリ値にあるバージョンを優先して取得
			if (appVersion == null)
			{
				appVersion = GetVersionFromRegistryValue(APP_KEY_NAME, new VersionFormat(APP_VERSION_FORMAT));
			}
			// 上記で取得出来なかったらサブキー名にあるバージョンから取得
			if (appVersion == null)
			{
				appVersion = GetVersionFromRegistryKey(APP_KEY_NAME, new VersionFormat(APP_VERSION_FORMAT));
			}
			return appVersion;
		}

		/// <summary>
		/// インストールするデジタルドライバーのバージョンを取得する
		/// </summary>
		/// <param name="bType">ボードの種類</param>
		/// <returns>ドライバーのバージョン。取得できなければnull。</returns>
		public static ProductVersion GetDigitalDriverVersion(BoardType bType)
		{
			// The cache holds one board type, so asking for another type rereads its file and
			// replaces the cached value; a null version is looked up again each time.
			if (digitalDriverVersion == null || digitalDriverBoardType != bType)
			{
				string driverFileName = DIGITAL_DRIVER_FILE;
				switch(bType)
				{
					// PIX_DT460 reads the PCIe driver file and both PIX_DT295 types read the USB
					// file; every other type falls back to DIGITAL_DRIVER_FILE.
					case BoardType.PIX_DT460:
						{
							driverFileName = SELENE_DIGITAL_DRIVER_FILE;
							break;
						}
					case BoardType.PIX_DT295W:
					case BoardType.PIX_DT295:
						{
							driverFileName = SELENE_USB_DIGITAL_DRIVER_FILE;
							break;
						}
					default:
						break;
				}
				digitalDriverVersion = GetDriverVersion(driverFileName);
				digitalDriverBoardType = bType;
			}
			return digitalDriverVersion;
		}
		private static ProductVersion GetDriverVersion(string driverName)
		{
			if (driverName == null)
			{
				return null;
			}
			FileVersionInfo versionInfo = null;
			string driverPath = System.Environment.GetFolderPath(System.Environment.SpecialFolder.System);
			driverPath += @"\drivers\";
			driverPath += driverName;

			GetVersionInfo(driverPath, out versionInfo);
			if (versionInfo == null)
			{
				return null;
			}
			// Commas become dots, so a file version such as 1, 2, 3, 4 becomes 1. 2. 3. 4, and
			// ConvertFromString trims each part before parsing it.
			return ProductVersion.ConvertFromString(versionInfo.FileVersion.Replace(',','.'), new VersionFormat(DRIVER_VERSION_FORMAT));
		}

#endregion

#region レジストリ値から取得

		/// <summary>
		/// 指定したレジストリ値からバージョン情報を取得します
		/// </summary>
		/// <param name="keyPath">HKLM以下レジストリパス</param>
		/// <param name="fmt">バージョンの書式</param>
		/// <returns>バージョン情報。取得できなければnull。</returns>
		private static ProductVersion GetVersionFromRegistryValue(string keyPath, VersionFormat fmt)
		{
			Hashtable table = null;
			GetRegistryInfo(keyPath, out table);
			string version = null;
			if (table != null && table["Version"] != null)
			{
				// A missing Version value leaves version null, which ConvertFromString returns as
				// null.
				version = (string)table["Version"];
			}
			return ProductVersion.ConvertFromString(version, fmt);
		}

		private static bool GetRegistryInfo(string key, out Hashtable table)
		{
			RegistryKey regKey = null;
			bool dwRet = false;
			table = null;
			try
			{
				regKey = Registry.LocalMachine.OpenSubKey(key);

				if (regKey != null)
				{
					string[] values = regKey.GetValueNames();

					// Copies every value of the key into the table; a missing key leaves table
					// null and the method returns false.
					table = new Hashtable();
					for(int i=0; i<values.Length; i++)
					{
						table[values[i]] = regKey.GetValue(values[i]);
					}

					dwRet = true;
				}
			}
			catch
			{
			}
			finally
			{
				if (regKey != null)
				{
					regKey.Close();
				}
			}
			return dwRet;
		}
#endregion

#region 実行ファイルから取得

		private static bool GetVersionInfo(string path, out FileVersionInfo info)
		{
			info = null;
			bool result = false;
			try
			{
				// A missing file or any exception leaves info null, which GetDriverVersion treats
				// as no installed driver.
				if (File.Exists(path))
				{
					info = FileVersionInfo.GetVersionInfo(path);
					result = true;
				}
			}
			catch
			{
				info = null;
			}
			return result;
		}
#endregion

#region レジストリキーから取得

		/// <summary>
		/// 指定したレジストリキーのサブキー名から最新のバージョン情報を取得します
		/// </summary>
		/// <param name="keyPath">
		/// HKLM以下レジストリパス Software\...
		/// </param>
		/// <param name="fmt">バージョンの書式</param>
		/// <returns>バージョン情報。取得できなければnull。</returns>
		private static ProductVersion GetVersionFromRegistryKey(string keyPath, VersionFormat fmt)
		{
			RegistryKey regKey = null;
			ProductVersion retValue = null;

			try
			{
				regKey = Microsoft.Win32.Registry.LocalMachine.OpenSubKey(keyPath);

				if (regKey != null)
				{
					string[] subkeys = regKey.GetSubKeyNames();

					foreach (string subkey in subkeys)
					{
						ProductVersion newVersion = ProductVersion.ConvertFromString(subkey, fmt);
						if (newVersion != null)
						{
							if (retValue == null)
							{
								retValue = newVersion;
							}
							else
							{
								int compRet = newVersion.CompareTo(retValue);
								// Only a strictly greater version replaces the current one, so
								// among equal versions the first subkey seen is kept.
								if (compRet == 1)
								{
									retValue = newVersion;
								}
							}
						}
					}
				}
			}
			catch
			{
			}
			finally
			{
				if (regKey != null)
				{
					regKey.Close();
				}
			}
			return retValue;
		}
#endregion
	}
}
