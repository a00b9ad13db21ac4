using System;
using Ixtevik.DigitalTV.Type;

namespace Ixtevik.DigitalTV
{
    /// <summary>
    /// Parameters of SdkRoot.Initialize
    /// </summary>
    public class InitParameter
    {
        public bool InhibitStandbyControl { get; set; }

        public CharacterSet CharacterSet { get; set; }

        public RestrictionFlags RestrictionFlags { get; set; }

        /// <summary>
        /// Only devices of this type are used (Other: every type)
        /// </summary>
        public CaptureDeviceType CaptureDeviceType { get; set; }

        public TranscoderAlternative TranscoderAlternative { get; set; }

        public bool UseSoftAP { get; set; }

        public WifiRouterSetting WifiRouterSetting { get; set; }
    }

    /// <summary>
    /// Wireless router setting for wireless tuners
    /// </summary>
    public class WifiRouterSetting
    {
        public WifiRouterSettingType Type { get; set; }

        public string SSID { get; set; }

        public string Passphrase { get; set; }
    }

    /// <summary>
    /// Proxy for network access
    /// </summary>
    public class ProxyParameter
    {
        public string ProxyName { get; set; }

        public int ProxyPort { get; set; }
    }
}
