/*
 * Holds a Wi-Fi router's SSID and passphrase on the view model side, either starting empty or
 * copying both values once from the SDK's WifiRouterSetting.
 */
using Ixtevik.DigitalTV;

namespace Ixtevik.DTV_X.ViewModel
{
    /// <summary>
    /// WIFIルーター情報
    /// </summary>
    internal class WifiRouterSettingApp
    {
        /// <summary>
        /// 暗号化キー
        /// </summary>
        public string Passphrase
        {
            get;
            set;
        }

        /// <summary>
        /// SSID
        /// </summary>
        public string SSID
        {
            get;
            set;
        }

        /// <summary>
        /// コンストラクタ
        /// </summary>
        public WifiRouterSettingApp()
        {
            // Both values start as empty strings, not null, so callers can read them without a
            // null check.
            this.Passphrase = string.Empty;
            this.SSID = string.Empty;
        }

        /// <summary>
        /// コンストラクタ
        /// </summary>
        /// <param name="wifiRouterSettingSdk">Wifiルーター情報</param>
        public WifiRouterSettingApp(WifiRouterSetting wifiRouterSettingSdk)
        {
            // The values are copied once, so later changes to the SDK object do not show up here.
            this.Passphrase = wifiRouterSettingSdk.Passphrase;
            this.SSID = wifiRouterSettingSdk.SSID;
        }
    }
}
