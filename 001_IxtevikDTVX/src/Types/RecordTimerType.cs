namespace Ixtevik.DTV_X.Types
{
    /// <summary>録画時間タイプ</summary>
    public enum RecordTimerType
    {
        /// <summary>無制限</summary>
        Unlimited = 0,
        /// <summary>番組終了</summary>
        EndOfEvent,
        /// <summary>次番組終了</summary>
        EndOfNextEvent
    }
}
