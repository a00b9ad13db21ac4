using System;
using System.Collections.Generic;
using System.Linq;
using System.IO;
using System.Diagnostics;
using System.Windows.Forms;
using Ixtevik.Install.Platform;
using Ixtevik.Install.Common;
using Ixtevik.Install.Settings;

namespace Ixtevik.Install.Install
{
    class DigtalDriverInstaller : DriverInstaller
    {
        #region variant
        /// <summary>
        /// Driver root path
        /// </summary>
        private static readonly string DRIVER_ROOT = "Driver";

        /// <summary>
        /// win10 driver path
        /// </summary>
        private static readonly string WIN10_DRIVER = "win10";
        /// <summary>
        /// windows8 and windows8.1, windows7 driver path
        /// win7 is old path, like old driver.
        /// </summary>
        private static readonly string OTHER_DRIVER = "win8_7";

        /// <summary>
        /// 64bit path
        /// </summary>
        private static readonly string OS_64bit = "x64";
        /// <summary>
        /// 32bit path
        /// </summary>
        private static readonly string OS_32bit = "x86";

        /// <summary>
        /// PCI express path
        /// </summary>
        private static readonly string BUS_PCIE = "pcie";
        /// <summary>
        /// USB path
        /// </summary>
        private static readonly string BUS_USB = "usb";

        /// <summary>
        /// Selene driver path
        /// </summary>
        private static readonly string DRM_SELENE = "selene";
        /// <summary>
        /// Old driver path (aka, dione)
        /// </summary>
        private static readonly string DRM_DIONE = "dione";

        /// <summary>
        /// Setup process.
        /// </summary>
        private static Process proc = null;
        #endregion

        /// <summary>
        /// Driver path
        /// </summary>
        public string DRIVER_SETUP_PATH
        {
            get
            {
                string driverKind = (OSChecker.IsWin10OrOver()) ? WIN10_DRIVER : OTHER_DRIVER;
                // Bitness is taken from OSChecker.IsWoW64, so the x64 folder is picked only when
                // that check reports true.
                string osKind = (OSChecker.IsWoW64()) ? OS_64bit : OS_32bit;
                // prevfix picks the selene or dione subtree under Driver for every path built
                // below.
                string prevfix = (IsSelene) ? DRM_SELENE : DRM_DIONE;

                string drmPath = System.IO.Path.Combine(DRIVER_ROOT, prevfix);
                switch (m_boardType)
                {
                    case BoardType.XIT_BRK100W:
                    case BoardType.PIX_DT295W:
                    case BoardType.PIX_DT295:
                        return System.IO.Path.Combine(System.IO.Path.Combine(drmPath, BUS_USB), System.IO.Path.Combine(driverKind, osKind));
                    case BoardType.XIT_BRD100W:
                    case BoardType.PIX_DT460:
                        return System.IO.Path.Combine(System.IO.Path.Combine(drmPath, BUS_PCIE), System.IO.Path.Combine(driverKind, osKind));
                    // This board has only a Windows 10 package; returning null makes GetSetupPath
                    // return null, so Setup is expected to fail at the
                    // File.Exists check.
                    case BoardType.XIT_BRD110W:
                        if (!OSChecker.IsWin10OrOver())
                        {
                            return null;
                        }
                        return System.IO.Path.Combine(System.IO.Path.Combine(drmPath, BUS_PCIE), System.IO.Path.Combine(driverKind, osKind));
                    // These boards need both Windows 10 or later and a 64-bit OS; any other
                    // combination yields null.
                    case BoardType.XIT_SQR200CW:
                    case BoardType.PIX_SMB100:
                        if (!OSChecker.IsWin10OrOver() || !OSChecker.IsWoW64())
                        {
                            return null;
                        }
                        return System.IO.Path.Combine(System.IO.Path.Combine(drmPath, BUS_USB), System.IO.Path.Combine(driverKind, osKind));
                    // Unlisted boards skip the bus and OS-version folders, giving
                    // Driver\dione\<x64|x86> because IsSelene is false for them.
                    default:
                        return System.IO.Path.Combine(drmPath, osKind);
                }

            }
        }

        /// <summary>
        /// Check selene or not.
        /// </summary>
        private bool IsSelene
        {
            get
            {
                // Every board that DRIVER_SETUP_PATH routes to a bus folder must also return true
                // here, otherwise its path would point under the dione tree.
                switch (m_boardType)
                {
                    case BoardType.XIT_BRD110W:
                    case BoardType.PIX_SMB100:
                    case BoardType.XIT_BRK100W:
                    case BoardType.XIT_BRD100W:
                    case BoardType.PIX_DT295W:
                    case BoardType.PIX_DT295:
                    case BoardType.PIX_DT460:
                        return true;
                    case BoardType.XIT_SQR200CW:
                        return true;
                    default:
                        return false;
                }
            }

        }

        /// <summary>
        /// Board type
        /// </summary>
        private BoardType m_boardType;

        /// <summary>
        /// Default constructor
        /// </summary>
        public DigtalDriverInstaller() : base()
        {

        }

        /// <summary>
        /// constructor with board type
        /// </summary>
        /// <param name="bType">board type</param>
        public DigtalDriverInstaller(BoardType bType) : base()
        {
            m_boardType = bType;
        }

        /// <summary>
        /// Install command
        /// </summary>
        private readonly string SELENE_DRIVER_SETUP_NAME = "DPInst.exe";
        /// <summary>
        /// Set message prefix.
        /// </summary>
        private static readonly string DRIVER_MESSAGE = "ドライバーの";

        /// <summary>
        /// Selene setup command.
        /// de -> defalut mode
        /// se -> Driver path .inf store.
        /// sa -> After extract process "Installs all driver packages in the subdirectories of the current directory."
        /// (DPInst in one directory installs only one driver package.)
        /// ref) http://msdn.microsoft.com/en-us/library/ff540627(v=winembedded.70).aspx
        /// </summary>
        private static readonly string SETUP_COMMAND = "/sw /se /sa";
        /// <summary>
        /// 8 minutes
        /// </summary>
        private static readonly int LAUNCH_WAIT_TIME = 480000;


        /// <summary>
        /// See details in super.
        /// </summary>
        public override string AddPrefixMessage(string message)
        {
            return DRIVER_MESSAGE + message;
        }

        /// <summary>
        /// See details in super.
        /// </summary>
        public override bool ExistLatestVersion(bool isIncludedSameVer)
        {
            // Always false, so a newer installed digital driver never blocks or skips the driver
            // setup.
            return false;
        }

        /// <summary>
        /// See details in super.
        /// </summary>
        public override bool ExistEarlierVersion()
        {
            ProductVersion version = VersionChecker.GetDigitalDriverVersion(m_boardType);
            if (version == null)
            {
                // New install.
                return false;
            }

            ProductVersion proVersion = ProductSettings.DigitalDrvVersion;
            // Each board family is compared against its own bundled version; unlisted boards keep
            // the generic DigitalDrvVersion.
            switch (m_boardType)
            {
                case BoardType.XIT_SQR200CW:
                case BoardType.PIX_SMB100:
                case BoardType.XIT_BRK100W:
                case BoardType.PIX_DT295W:
                case BoardType.PIX_DT295:
                    proVersion = ProductSettings.SeleneUsbDigitalDrvVersion;
                    break;
                case BoardType.XIT_BRD110W:
                case BoardType.XIT_BRD100W:
                case BoardType.PIX_DT460:
                    proVersion = ProductSettings.SeleneDigitalDrvVersion;
                    break;
                default:
                    break;
            }

            // Only a strictly older installed driver counts; an equal or newer one returns false,
            // as does no installed driver at all.
            return (version.CompareTo(proVersion) < 0);
        }

        /// <summary>
        /// See details in super.
        /// </summary>
        public override bool ExistEarlier32LastVersion()
        {
            // In case digital board.
            return false;
        }

        /// <summary>
        /// See details in super.
        /// </summary>
        public override bool UnInstall()
        {
            // Selene boards run DPInst with the same arguments for uninstall, install and update;
            // only dione boards use the InstallShield style switches from the base class.
            if (IsSelene)
            {
                // If selene board.
                return Setup(DRIVER_SETUP_PATH);
            }
            else
            {
                return SetupWithRemove(DRIVER_SETUP_PATH);
            }
        }

        /// <summary>
        /// See details in super.
        /// </summary>
        public override bool Install()
        {
            if (IsSelene)
            {
                // If selene board.
                return Setup(DRIVER_SETUP_PATH);
            }
            else
            {
                // base.Setup is named explicitly because the private new Setup here hides the
                // inherited one and would otherwise launch DPInst.
                return base.Setup(DRIVER_SETUP_PATH);
            }
        }

        /// <summary>
        /// See details in super.
        /// </summary>
        public override bool Update()
        {
            if (IsSelene)
            {
                // If selene board.
                return Setup(DRIVER_SETUP_PATH);
            }
            else
            {
                return SetupWithReplace(DRIVER_SETUP_PATH);
            }
        }

        /// <summary>
        /// Get setup path.
        /// It includes setup name at end.
        /// </summary>
        /// <param name="relatedPath">target related path</param>
        /// <returns>Setup path.</returns>
        private string GetSetupPath(string relatedPath)
        {
            if (relatedPath == null)
            {
                return null;
            }
            // In case, fix path with slash.
            string absoluteMyPath = System.IO.Path.GetDirectoryName(System.Windows.Forms.Application.ExecutablePath) + "\\";
            System.IO.FileInfo info = new System.IO.FileInfo(absoluteMyPath);

            string absolutePath = System.IO.Path.Combine(info.DirectoryName, "..");
            string fullPath = System.IO.Path.Combine(absolutePath, relatedPath);

            return System.IO.Path.Combine(fullPath, SELENE_DRIVER_SETUP_NAME);
        }

        /// <summary>
        /// Setup target.
        /// </summary>
        /// <param name="relatedPath">target related path</param>
        /// <returns>It returns true is success, or it is false.</returns>
        private new bool Setup(string relatedPath)
        {
            // proc is static and shared by all instances of this class, so a second call while a
            // setup is still running returns false rather than starting another.
            if (proc != null)
            {
                if (!proc.HasExited)
                {
                    return false;
                }
                proc.Close();
                proc = null;
            }

            string setupPath = GetSetupPath(relatedPath);
            if (!File.Exists(setupPath))
            {
                return false;
            }

            // A failed copy returns null, which makes the ProcessStartInfo constructor throw; the
            // catch then reports failure and the finally ignores the null path.
            string copyPath = CopyToTempDir(setupPath);

            try
            {
                // Only the DPInst switches are passed; no log path or response file is added,
                // unlike the base class setups.
                proc = Process.Start(new ProcessStartInfo(copyPath) { Arguments = SETUP_COMMAND });
                if (proc == null)
                {
                    return false;
                }

                {
                    bool ret = false;
                    if (proc.HasExited)
                    {
                        ret = true;
                    }
                    else
                    {
                        ret = proc.WaitForExit(LAUNCH_WAIT_TIME);
                    }

                    if (ret)
                    {
                        // Success.
                        // ExitCode is win32 error code.
                        if (proc.ExitCode != 1 && proc.ExitCode != 256)
                        {
                            proc.Close();
                            // process is failed;
                            return false;
                        }
                        proc.Close();
                        return true;
                    }
                    else
                    {
                        // Time out
                        proc.Kill();
                        return false;
                    }
                }
            }
            catch (Exception)
            {
                return false;
            }
            finally
            {
                // Disposing and clearing the static proc on every path keeps the busy check at the
                // top from seeing a finished process on the next call.
                if (proc != null)
                {
                    proc.Dispose();
                    proc = null;
                }
                RemoveFromTempDir(copyPath);
            }
        }

        /// <summary>
        /// Copy all setup to temp folder.
        /// </summary>
        /// <param name="setupPath">target original path</param>
        /// <returns>Copy successed path or null</returns>
        private string CopyToTempDir(string setupPath)
        {
            if (setupPath == null)
            {
                return null;
            }

            // Copies go under the Windows Temp folder beside the system directory, e.g.
            // C:\Windows\System32\..\Temp.
            string tempPath = Environment.SystemDirectory + "\\" + "..\\" + "Temp";
            // recheck path
            if (!Directory.Exists(tempPath))
            {
                Directory.CreateDirectory(tempPath);
            }

            // A random name marks the per-run folder; an existing folder is never reused.
            tempPath = tempPath + "\\" + Guid.NewGuid().ToString("N") + "\\";
            if (Directory.Exists(tempPath))
            {
                return null;
            }
            Directory.CreateDirectory(tempPath);

            try
            {
                string sourceDirPath = Path.GetDirectoryName(setupPath);
                string[] srcPaths = Directory.GetFiles(sourceDirPath, "*", SearchOption.AllDirectories);

                foreach (string sPath in srcPaths)
                {
                    string dPath = string.Copy(tempPath);

                    string dPathTemp = Path.GetDirectoryName(sPath);
                    // Ordinal comparison used as a prefix test: a file in a subfolder has a longer
                    // directory path that sorts after the root, so its relative subfolder is
                    // recreated under the temp folder.
                    if (sourceDirPath.CompareTo(dPathTemp) < 0)
                    {
                        dPath += dPathTemp.Replace(sourceDirPath + "\\", "");
                        Directory.CreateDirectory(dPath);
                    }

                    File.Copy(sPath, dPath + "\\" + Path.GetFileName(sPath), true);
                }
            }
            catch (Exception)
            {
                // clean
                RemoveFromTempDir(tempPath + SELENE_DRIVER_SETUP_NAME);
                return null;
            }
            // The returned path is the temp copy of DPInst.exe, so it is run from the copied tree
            // and its /sa switch scans the copied subfolders.
            return tempPath + SELENE_DRIVER_SETUP_NAME;
        }

        /// <summary>
        /// Remove target path from temporary folder.
        /// </summary>
        /// <param name="setupPath">target path</param>
        /// <returns>It returns true if it success, it false in contrast.</returns>
        private bool RemoveFromTempDir(string setupPath)
        {
            if (setupPath == null)
            {
                return false;
            }

            // The whole per-run folder around the setup file is deleted recursively; a delete
            // failure is reported as false and otherwise ignored.
            string sDir = Path.GetDirectoryName(setupPath);
            if (Directory.Exists(sDir))
            {
                try
                {
                    Directory.Delete(sDir, true);
                }
                catch (Exception)
                {
                    return false;
                }
            }

            return true;
        }

        /// <summary>
        /// Copy sourcefolder to destination folder.
        /// </summary>
        /// <param name="sourcePath">Source's folder path.</param>
        /// <param name="destinationPath">Destination's folder path.</param>
        private void CopyDirectory(string sourcePath, string destinationPath)
        {
            //コピー元のディレクトリ
            System.IO.DirectoryInfo diSource = new System.IO.DirectoryInfo(sourcePath);
            //コピー先のディレクトリを作る
            System.IO.DirectoryInfo diDest = new System.IO.DirectoryInfo(destinationPath);
            diDest.Create();
            diDest.Attributes = diSource.Attributes;
            // The copied root is always marked Hidden on top of the source attributes.
            diDest.Attributes |= FileAttributes.Hidden; // Preferences from installer.

            //ファイルをコピー
            foreach (System.IO.FileInfo fiCopy in diSource.GetFiles())
            {
                fiCopy.CopyTo(diDest.FullName + @"\" + fiCopy.Name, true );
            }

            //ディレクトリをコピー（再帰を使用）
            //再帰するには、コピー先のディレクトリを指定する必要がある
            foreach (System.IO.DirectoryInfo diSourceSubDir in diSource.GetDirectories())
            {
                CopyDirectory(diSourceSubDir.FullName, diDest.FullName + @"\" + diSourceSubDir.Name);
            }
        }


    }
}
