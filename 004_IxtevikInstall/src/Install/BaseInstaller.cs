using System;
using System.Linq;
using System.Diagnostics;
using System.IO;
using Ixtevik.Install.Common;
using Ixtevik.Install.Platform;
using Ixtevik.Install.Settings;
using System.Windows.Forms;

namespace Ixtevik.Install.Install
{
    /// <summary>
    /// This is a base for each installer.
    /// </summary>
    abstract class BaseInstaller
    {
        #region variant
        /// <summary>
        /// Setup process.
        /// </summary>
        private static Process proc = null;

        /// <summary>
        /// Setup file name.
        /// </summary>
        private static string SETUP_NAME = "";
        /// <summary>
        /// Driver install path
        /// </summary>
        private static readonly string DRIVER_APP_SETUP_NAME = "setup.exe";
        /// <summary>
        /// Driver log path
        /// </summary>
        private static readonly string DRIVER_APP_SETUPLOG_NAME = "\\..\\Temp\\setup.log\"";

        /// <summary>
        /// setup command
        /// </summary>
        private static readonly string SETUP_COMMAND = "/s /f2\"";

        /// <summary>
        /// 8 minutes
        /// </summary>
        private static readonly int LAUNCH_WAIT_TIME = 480000;
        #endregion

        /// <summary>
        /// Call install.
        /// </summary>
        /// <returns></returns>
        public abstract bool Install();
        /// <summary>
        /// Call uninstall.
        /// </summary>
        /// <returns></returns>
        public abstract bool UnInstall();
        /// <summary>
        /// Call update.
        /// </summary>
        /// <returns></returns>
        public abstract bool Update();
        /// <summary>
        /// Check for other product.
        /// </summary>
        /// <returns></returns>
        public abstract bool ExistOtherProduct();
        /// <summary>
        /// Check for latest version.
        /// </summary>
        /// <param name="isIncludedSameVer">It should be included same version or not.</param>
        /// <returns>It returns true if it exist, it is false in contrast.</returns>
        public abstract bool ExistLatestVersion(bool isIncludedSameVer);
        /// <summary>
        /// Check for earlier version.
        /// </summary>
        /// <returns>It returns true if it exist, it is false in contrast.</returns>
        public abstract bool ExistEarlierVersion();

        /// <summary>
        /// Check for earlier version for 32bit.
        /// </summary>
        /// <returns>It returns true if it exist, it is false in contrast.</returns>
        public abstract bool ExistEarlier32LastVersion();

        /// <summary>
        /// Add prefix message during install.
        /// </summary>
        /// <param name="message">target message</param>
        /// <returns>It returns message with prefix.</returns>
        public abstract string AddPrefixMessage(string message);

        /// <summary>
        /// Setup with remove
        /// </summary>
        /// <param name="relatedPath">target related path</param>
        /// <returns>It returns true if it success.</returns>
        protected bool SetupWithRemove(string relatedPath)
        {
            string setupPath = GetSetupPath(relatedPath);

            // Delete process
            return Setup(relatedPath, "/uninst");
        }

        /// <summary>
        /// Setup with replace.
        /// </summary>
        /// <param name="relatedPath">target related path</param>
        /// <returns>It returns true if it success.</returns>
        protected bool SetupWithReplace(string relatedPath)
        {
            string setupPath = GetSetupPath(relatedPath);

            // Replace iss process
            return Setup(relatedPath, "/f1\"" + GetISSPath(setupPath, "update.iss") + "\"");
        }

        /// <summary>
        /// Setup with no command.
        /// </summary>
        /// <param name="relatedPath">target related path</param>
        /// <returns>It returns true if it success.</returns>
        protected bool Setup(string relatedPath)
        {
            string setupPath = GetSetupPath(relatedPath);

            // Install process
            return Setup(relatedPath, "/f1\"" + GetISSPath(setupPath, "setup.iss") + "\"");
        }

        /// <summary>
        /// Setup with extraCommand.
        /// </summary>
        /// <param name="relatedPath">target related path</param>
        /// <param name="extraCommand">extra command</param>
        /// <returns>It returns true if it success.</returns>
        protected bool Setup(string relatedPath, string extraCommand)
        {
            // proc is static and shared by every installer subclass, so only one base setup can
            // run at a time; a still-running one makes this call fail.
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

            // Setup runs from a temp copy of its whole folder so the bundled response files travel
            // with it; a null copy path throws below and is caught as failure.
            string copyPath = CopyToTempDir(setupPath);

            try
            {
                ProcessStartInfo startInfo = new ProcessStartInfo(copyPath);
                // Every run is silent (/s) and writes its log to Windows\Temp\setup.log; the
                // trailing quote in each constant closes the quoted log path.
                startInfo.Arguments = SETUP_COMMAND + Environment.SystemDirectory + DRIVER_APP_SETUPLOG_NAME;
                if (extraCommand != null)
                {
                    startInfo.Arguments += " " + extraCommand;
                }
                proc = Process.Start(startInfo);
                if (proc == null)
                {
                    return false;
                }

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
                    if (proc.ExitCode != 0 && proc.ExitCode != -2147213312)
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
            catch (Exception)
            {
                return false;
            }
            finally
            {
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
                    // The ordinal compare acts as a prefix test so files in subfolders keep their
                    // relative layout under the temp folder.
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
                RemoveFromTempDir(tempPath + SETUP_NAME);
                return null;
            }
            // Returns the temp folder plus SETUP_NAME, which GetSetupPath must already have set to
            // setup.exe.
            return tempPath + SETUP_NAME;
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
        /// Get setup path.
        /// It includes setup name at end.
        /// </summary>
        /// <param name="relatedPath">target related path</param>
        /// <returns>Setup path.</returns>
        private string GetSetupPath(string relatedPath)
        {
            // In case, fix path with slash.
            string absoluteMyPath = System.IO.Path.GetDirectoryName(System.Windows.Forms.Application.ExecutablePath) + "\\";
            System.IO.FileInfo info = new System.IO.FileInfo(absoluteMyPath);

            // Setups are looked up in a sibling folder of the executable's directory, e.g.
            // <media>\Application\setup.exe.
            string absolutePath = System.IO.Path.Combine(info.DirectoryName, "..");
            string fullPath = System.IO.Path.Combine(absolutePath, relatedPath);

            // SETUP_NAME is a static written here; CopyToTempDir relies on this running first to
            // build its result path.
            SETUP_NAME = DRIVER_APP_SETUP_NAME;

            return System.IO.Path.Combine(fullPath, SETUP_NAME);
        }

        /// <summary>
        /// Get iss file path.
        /// </summary>
        /// <param name="setupPath">setup path.</param>
        /// <param name="issName">iss file name.</param>
        /// <returns>It returns iss file path.</returns>
        private string GetISSPath(string setupPath, string issName)
        {
            // Replace other iss file.
            FileInfo info = new FileInfo(setupPath);
            return Path.Combine(info.DirectoryName, issName);
        }
    }
}
