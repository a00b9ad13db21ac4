namespace Ixtevik.DTV_X.Config
{
    /// <summary>
    /// Product destination (variant) the program is built for; App.config key "AppDestination".
    /// </summary>
    public enum AppDestination
    {
        Retail,
        Pelvitia,
        HP,
        VELROMEX,
        SOLVIMEX,
        DigitalTvRestricted,
        DTVX4P,
        GrbDtv,
    }
}
