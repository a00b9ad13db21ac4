namespace Ixtevik.DTV_X.Config
{
    /// <summary>
    /// Record mode used while the user has stored none; App.config key "DefaultRecordMode".
    /// </summary>
    public enum DefaultRecordMode
    {
        DR,
        AVC_H,
        AVC_M,
    }

    /// <summary>
    /// Record modes this variant leaves out of the choice; App.config key "DisabledRecMode".
    /// </summary>
    public enum DisabledRecMode
    {
        /// <summary>Every mode is offered.</summary>
        None,
        /// <summary>RAW is not offered.</summary>
        RAW,
        /// <summary>RAW and TS are not offered.</summary>
        RAWTS,
        /// <summary>The second long-time GR mode is not offered, so HL is the only one.</summary>
        GR,
    }
}
