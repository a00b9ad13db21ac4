namespace Ixtevik.DTV_X.DB
{
    /// <summary>
    /// Store that SetValue and GetValue work on.
    /// </summary>
    public enum DBInfo
    {
        ViewModelSettingInfo,
        ModelSettingInfo,
        ReceiveMessageInfo,
        ReservationInfo,
        RecordInfo,
    }
}
