namespace Ixtevik.DTV_X.DB
{
    /// <summary>
    /// Result of DBManager.SetValue / GetValue.
    /// </summary>
    public enum DBResult
    {
        STVDBED_SUCCESS = 0,
    }
}
