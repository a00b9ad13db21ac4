namespace Ixtevik.DTV_X.Types
{
    /// <summary>繰り返し予約の種類を定義する</summary>
    public enum AppRepeatType
    {
        /// <summary>単発(単発予約)</summary>
        Once,
        /// <summary>毎週(継続録画予約)</summary>
        EveryWeek,
        /// <summary>毎日(日刊録画予約)</summary>
        EveryDay,
        /// <summary>月曜～金曜(平日継続録画予約)</summary>
        Weekday,
        /// <summary>月曜～土曜(日曜以外)(日曜除き週刊録画予約)</summary>
        ExceptSunday
    }
}
