using System;
using System.Windows.Forms;
using Ixtevik.Install.Common;
using Ixtevik.Install.Platform;
using Ixtevik.Install.Settings;

namespace Ixtevik.Install.Install
{
    /// <summary>
    /// Application installaler.
    /// </summary>
    class AppInstaller : BaseInstaller
    {
        #region variant

        /// <summary>
        /// Application install path
        /// </summary>
        private static readonly string APP_SETUP_PATH = "Application\\";
        /// <summary>
        /// Message prefix.
        /// </summary>
        private static readonly string APP_MESSAGE = "アプリケーションの";
        #endregion

        /// <summary>
        /// See details in super.
        /// </summary>
        public override string AddPrefixMessage(string message)
        {
            // Status texts are prefixed so the user can tell application steps from driver steps.
            return APP_MESSAGE + message;
        }

        /// <summary>
        /// See details in super.
        /// </summary>
        public override bool ExistOtherProduct()
        {
            // Check for prev Xit product.
            ProductVersion version = VersionChecker.GetAppVersion();
            if (version == null)
            {
                return false;
            }

            // Only an installed app whose Private part is exactly 2 counts as this product; any
            // other value, such as 1 or 3, is treated as another product.
            if (version.Private < 2u || version.Private >= 3u)
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// See details in super.
        /// </summary>
        public override bool ExistLatestVersion(bool isIncludedSameVer)
        {
            ProductVersion version = VersionChecker.GetAppVersion();
            if (version == null)
            {
                // New install.
                return false;
            }

            // Greater than the bundled version always counts as latest; equal counts only when
            // isIncludedSameVer is set, so callers choose whether a reinstall of the same build is
            // skipped.
            int ret = version.CompareTo(ProductSettings.AppVersion);
            if (ret > 0)
            {
                return true;
            }
            else if (isIncludedSameVer && ret == 0)
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// See details in super.
        /// </summary>
        public override bool ExistEarlierVersion()
        {
            ProductVersion version = VersionChecker.GetAppVersion();
            if (version == null)
            {
                // New install.
                return false;
            }

            if (version.CompareTo(ProductSettings.AppVersion) < 0)
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// See details in super.
        /// </summary>
        public override bool ExistEarlier32LastVersion()
        {
            // Check for prev Xit product. (32bit)
            ProductVersion version = VersionChecker.GetAppVersion();
            if (version == null)
            {
                return false;
            }

            // Inclusive bound: an installed version equal to App32LastVersion is also reported as
            // an earlier 32-bit version.
            if (version.CompareTo(ProductSettings.App32LastVersion) <= 0)
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// See details in super.
        /// </summary>
        public override bool UnInstall()
        {
            // Uninstall reuses the same setup.exe with the /uninst switch rather than a separate
            // uninstaller.
            return SetupWithRemove(APP_SETUP_PATH);
        }

        /// <summary>
        /// See details in super.
        /// </summary>
        public override bool Install()
        {
            return Setup(APP_SETUP_PATH);
        }

        /// <summary>
        /// See details in super.
        /// </summary>
        public override bool Update()
        {
            return SetupWithReplace(APP_SETUP_PATH);
        }
    }
}
