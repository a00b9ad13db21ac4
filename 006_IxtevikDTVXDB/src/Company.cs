namespace Ixtevik.DTV_X.DB
{
    /// <summary>
    /// Company the settings are reset for; DBManager derives it from AppConfig.AppDestination.
    /// </summary>
    public enum Company
    {
        Pelvitia,
        Retail,
        HP,
        VELROMEX,
        SOLVIMEX,
    }
}
