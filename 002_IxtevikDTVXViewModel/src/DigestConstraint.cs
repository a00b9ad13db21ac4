using System;

namespace Ixtevik.DTV_X.ViewModel
{
    /// <summary>
    /// ダイジェスト検出で除く場面 (DetectDigestInterval の constraint)
    /// </summary>
    [Flags]
    public enum DigestConstraint : byte
    {
        None = 0x00,
        /// <summary>
        /// CM を除く
        /// </summary>
        DiscardCmScene = 0x01,
    }
}
