/*
 * Stores user-scoped view settings through ApplicationSettingsBase, keyed by the runtime type's
 * full name, so a subclass keeps its own values. Stored values are reloaded at construction.
 */
using System.Configuration;

namespace Ixtevik.DTV_X.ViewModel
{
    /// <summary>
    /// 画面が保持する設定値
    /// </summary>
    public class ViewSettings : ApplicationSettingsBase
    {
        public ViewSettings()
        {

            // 本クラスを継承する場合もフルネームだと厳しいかもしれない
            SettingsKey = this.GetType().FullName;
            Reload();
        }

        /// <summary>
        /// EPG画像に掛けるデフォルト拡大率
        /// </summary>
        [UserScopedSetting()]
        public byte EpgMagnificationRatio
        {
            get
            {
                // With no stored value, the getter returns the default of 2.
                if (this["EpgMagnificationRatio"] == null)
                {
                    return DEFAULT_EPG_MAGNIFICATION_RATIO;
                }
                return (byte)this["EpgMagnificationRatio"];
            }
            set
            {
                this["EpgMagnificationRatio"] = value;
            }
        }

        #region Fields
        private static byte DEFAULT_EPG_MAGNIFICATION_RATIO = 2;
        #endregion
    }
}
