namespace Ixtevik.DTV_X.Types
{
    /// <summary>予約の種類を定義する</summary>
    public enum AppReservationType
    {
        /// <summary>番組録画予約</summary>
        ProgramRecord,

        /// <summary>時刻録画予約</summary>
        TimerRecord,

        /// <summary>自動録画予約</summary>
        AutoRecord,

        /// <summary>
        /// 一時停止のための予約。（この予約は予約一覧には表示されない。)
        /// </summary>
        TempReservation,

        /// <summary>予約中の地上波切替え時刻予約</summary>
        PreChangeTimerRecord,
        /// <summary>カスタム予約 (番組をもとに開始時刻と長さを決めた時刻予約)</summary>
        CustomReservation,

        /// <summary>不明</summary>
        Unknown = int.MaxValue
    }
}
