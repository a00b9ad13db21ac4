/*
 * Static helpers that collect version strings and environment details for the application. They
 * report the application and SDK assembly versions and the tuner driver versions from the device
 * manager. They also send one line per subfolder and file in the folder holding the executing
 * assembly, and read a server version from the registry with a fixed-key fallback. Other helpers
 * append a registry-configured GStreamer path to the process Path variable, check for or delete a
 * marker file in the common data folder, and read string values under a fixed HKEY_LOCAL_MACHINE
 * subkey. No state is kept between calls; each method reads its sources afresh.
 */
using Microsoft.Win32;
using Ixtevik.DigitalTV;
using Ixtevik.DTV_X.DB;
using Ixtevik.DTV_X.Model.Utility;
using Ixtevik.Tracer;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;

namespace Ixtevik.DTV_X.Model
{
    public class ConfigManager
    {
        #region アプリケーションバージョン、プラグインバージョンを返す機能を提供する。
        /// <summary>
        /// アプリケーションのバージョンを返す。
        /// </summary>
        /// <returns>アプリケーションのバージョン文字列。</returns>
        public static string GetAppVersion()
        {
            return Config.AppConfig.AppVersion;
        }

        /// <summary>
        /// SDKのバージョンを返す。
        /// </summary>
        public static string SDKVersion
        {
            get
            {
                // Returns the full display name of the assembly that defines SdkRoot, so the
                // string carries name, version, culture and public key token rather than a bare
                // version number.
                return Assembly.GetAssembly(typeof(SdkRoot)).FullName;
            }
        }
        #region チューナーバージョンを返す。

        /// <summary>
        /// ドライバのバージョンを返す。
        /// </summary>
        /// <returns>ドライババージョン文字列。検出に失敗した時は <see cref="string.Empty"/> を返す。</returns>
        public static string GetDriverVersion()
        {
            AppTrace.Debug("Enter GetDriverVersion", "[M:Config]");

            string ret = string.Empty;

            // Any exception from the device manager, including while fetching the list, is logged
            // and turns into an empty result.
            try
            {
                List<string> driverVersions
                    = DeviceManager.GetInstance().GetDriverVersions();

                // Only the first and last entries are compared: ["1.0", "2.0"] gives "1.0 と 2.0",
                // while ["1.0"] or ["1.0", "1.0"] gives "1.0"; a null or empty list leaves the
                // empty string.
                if (driverVersions != null && driverVersions.Count > 0)
                {
                    // 2つのドライババージョン。
                    if (driverVersions.First() != driverVersions.Last())
                    {
                        ret = driverVersions.First() + " と " + driverVersions.Last();
                    }
                    // 1つのドライババージョン。
                    else
                    {
                        ret = driverVersions.First();
                    }

                }
            }
            catch (Exception e)
            {
                AppTrace.Error(e.Message, "[M:Config]");
                // This early return skips the exit trace.
                return string.Empty;
            }

            AppTrace.Debug("Exit GetDriverVersion", "[M:Config]");

            return ret;
        }
        #endregion

        #region プラグインバージョンを返す。

        /// <summary>
        /// プラグインのバージョンを通知する。
        /// </summary>
        /// <param name="action">フォルダ名およびファイルバージョン文字列を受け取る処理。</param>
        public static void GetAppModulesVersion(Action<string> action)
        {
            // This is the same folder as AppModuleFolder, the directory of the assembly that holds
            // this class.
            string pluginFolder = Path.GetDirectoryName(AppModulePath);

            // A null callback or a missing folder ends the call with no callbacks.
            if (action == null || !Directory.Exists(pluginFolder))
            {
                return;
            }

            // An exception from the file system or from the callback stops the enumeration and is
            // logged; lines already passed to the callback stay delivered.
            try
            {
                // フォルダ名を列挙する。
                foreach (string directory in Directory.GetDirectories(pluginFolder))
                {
                    // Subfolder names are reported first, by name only, before any file lines.
                    var di = new DirectoryInfo(directory);

                    action(di.Name);
                }

                // ファイルバージョンを列挙する。
                foreach (string file in Directory.GetFiles(pluginFolder))
                {
                    FileVersionInfo file_info
                        = FileVersionInfo.GetVersionInfo(file);
                    if (file_info != null)
                    {
                        var sb = new StringBuilder();

                        sb.Append(Path.GetFileName(file));

                        if (!string.IsNullOrEmpty(file_info.FileVersion))
                        {
                            sb.Append(", ");
                            sb.Append(file_info.FileVersion);
                            if (!string.IsNullOrEmpty(file_info.ProductVersion))
                            {
                                sb.Append(", ");
                                sb.Append(file_info.ProductVersion);
                            }
                        }

                        action(sb.ToString());
                    }
                }
            }
            catch (Exception e)
            {
                AppTrace.Error(e.Message, "[M:Config]");
            }

            return;
        }
        #endregion

        #region サーバーバージョンを返す。

        /// <summary>
        /// サーバーバージョンを返す。
        /// </summary>
        /// <returns>サーバーバージョン文字列。検出に失敗した時は <see cref="string.Empty"/> を返す。</returns>
        public static string GetServerVersion()
        {
            // Reads the named entry through RegistryUtility first, then falls back to the
            // ServerVersion value under a fixed HKEY_LOCAL_MACHINE subkey; the result is never
            // null, and it is empty when both lookups fail.
            string ret = RegistryUtility.GetValue<string>(RegistryName.ServerVersion);

            if (string.IsNullOrEmpty(ret))
            {
                bool result = RegistryUtility.TryGetValue<string>(
                                        RegistryName.ServerVersion,
                                        Registry.LocalMachine,
                                        @"SOFTWARE\IXTEVIK\StationTV_X",
                                        out ret);
                if (!result || ret == null)
                {
                    ret = string.Empty;
                }
            }

            return ret;
        }
        #endregion

        #endregion

        #region アプリケーションモジュールのパスを返す機能を提供する。

        #region アプリケーションモジュールフォルダパスを返す。

        /// <summary>
        /// アプリケーションモジュールフォルダパスを返す。
        /// </summary>
        /// <returns>アプリケーションモジュールフォルダパス文字列。</returns>
        public static string AppModuleFolder
        {
            get
            {
                // Location of the assembly that contains this class, which need not be the process
                // executable.
                return Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location);
            }
        }
        #endregion

        #region アプリケーションモジュールファイルパスを返す。

        /// <summary>
        /// アプリケーションモジュールファイルパスを返す。
        /// </summary>
        /// <returns>アプリケーションモジュールファイルパス文字列。</returns>
        public static string AppModulePath
        {
            get
            {
                return Assembly.GetExecutingAssembly().Location;
            }
        }
        #endregion
        #endregion

        #region 起動プロセスを参照する機能を提供する。

        #region HBCTV専用

        /// <summary>
        /// Hybridcast送出用の環境変数を設定する。
        /// </summary>
        public static void SetEnvVarForHybridcast()
        {
            // With no GStreamer path configured, Path is left untouched.
            string path = RegistryUtility.GetValue<string>(RegistryName.GStreamerPath);
            if (string.IsNullOrEmpty(path))
            {
                AppTrace.Info("GStreamerPath is not found", "[M:Config]");
                return;
            }

            try
            {
                // システム環境変数のPATHを取得
                string pathEnv = Environment.GetEnvironmentVariable("Path");
                if (string.IsNullOrEmpty(pathEnv))
                {
                    AppTrace.Warn("Path is null or empty", "[M:Config]");
                    return;
                }

                // GStreamerのパスを含んでいる場合はそのまま
                if (pathEnv.Contains(path))
                {
                    AppTrace.Info("Path contains GStreamerPath", "[M:Config]");
                    return;
                }

                // 含んでいない場合はパスを追記して環境変数を設定する
                string newPath = pathEnv + ";" + path;
                // The two-argument SetEnvironmentVariable changes only this process's environment,
                // so processes started from it afterwards inherit the extra entry. The earlier
                // Contains test is an ordinal substring match, so any existing entry containing
                // the path, even a longer one, prevents the append.
                Environment.SetEnvironmentVariable("Path", newPath);
            }
            catch (ArgumentException e)
            {
                // Invalid values or missing permission are logged as warnings and leave Path as it
                // was.
                AppTrace.Warn(e.Message, "[M:Config]");
            }
            catch (System.Security.SecurityException e)
            {
                AppTrace.Warn(e.Message, "[M:Config]");
            }
        }

        /// <summary>
        /// pxdmsrunningファイルのパスを返す。
        /// </summary>
        private static string PxDMSRunningFilePath
        {
            get
            {
                // Recomputed on each access from the common data folder reported by DBManager.
                return DBManager.GetCommonDataFolder() + @"\pxdmsrunning";
            }
        }

        /// <summary>
        /// pxdmsrunningファイルを削除する。
        /// </summary>
        public static void DeletePxDMSRunningFile()
        {
            // Deletes only when the check reports the file; a missing file is a no-op.
            if (IsExistPxDMSRunningFile())
            {
                File.Delete(PxDMSRunningFilePath);
            }
        }

        /// <summary>
        /// pxdmsrunningファイルが存在するどうか。
        /// </summary>
        public static bool IsExistPxDMSRunningFile()
        {
            IntPtr pOldValue = System.IntPtr.Zero;
            bool isSuccess = true;

            // WOW64 file-system redirection is turned off for this thread so that a 32-bit process
            // checks the real path rather than a redirected one. The API returns zero on failure,
            // and the check then runs with redirection still on.
            if (WinApi.Wow64DisableWow64FsRedirection(ref pOldValue) == 0)
            {
                isSuccess = false;
                AppTrace.Debug("リダイレクション無効化 失敗", "[M:Config]");
            }
            try
            {
                if (!File.Exists(PxDMSRunningFilePath))
                {
                    return false;
                }
            }
            catch (Exception e)
            {
                AppTrace.Error(e.Message, "[M:Config]");
                return false;
            }
            finally
            {
                // Redirection is restored only if it was actually disabled, using the old value
                // saved by the disable call; this runs on every return path, including the early
                // false returns.
                if (isSuccess == true)
                {
                    if (WinApi.Wow64RevertWow64FsRedirection(pOldValue) == 0)
                    {
                        AppTrace.Debug("リダイレクション有効化 失敗", "[M:Config]");
                    }
                }
            }
            // Reached only when the file exists and no exception occurred.
            return true;
        }
        #endregion

        #region レジスティ読み込み

        /// <summary>
        /// レジスティの値を取る。
        /// </summary>
        public static string GetRegistryVaule(string valueName)
        {
            string value = "";
            string subKey_Default = @"SOFTWARE\IXTEVIK\StationTV_X";

            try
            {
                // If the subkey is missing, OpenSubKey returns null and the next line throws; that
                // exception, like any other, is caught and null is returned. A value that is
                // absent or not a string also yields null through the as cast.
                RegistryKey key = Registry.LocalMachine.OpenSubKey(subKey_Default);
                value = key.GetValue(valueName) as string;
                key.Close();
            }
            catch (Exception e)
            {
                AppTrace.Error("GetRegistryVaule: " + e.ToString(), "[M:Config]");
                return null;
            }
            return value;
        }
        #endregion

        #endregion

        /// <summary>
        /// 本番仕様ならTrue。DemoならFalse。
        /// </summary>
        public static bool IsRealConfig()
        {
            return CCCheck.IsCData();
        }
    }
}
