namespace Ixtevik.DTV_X.View.SearchConditionWindow
{
	/// <summary>
	/// 番組検索条件繰作用文字列集
	/// </summary>
	public static class SearchConditionStringCluster
	{
		/// <summary>
		/// 区切り文字列
		/// </summary>
		public const string STR_SEPARATE = "-------------------------";
		/// <summary>
		/// すべて文字列
		/// </summary>
		public const string STR_BROADCASTTYPE_ALL = "すべて";
		/// <summary>
		/// 地上D文字列
		/// </summary>
		public const string STR_BROADCASTTYPE_TR = "地上Ｄ";
		/// <summary>
		/// ＢＳ文字列
		/// </summary>
		public const string STR_BROADCASTTYPE_BS = "ＢＳ";
		/// <summary>
		/// ＣＳ文字列
		/// </summary>
		public const string STR_BROADCASTTYPE_CS = "ＣＳ";
		/// <summary>
		/// サービス名全部文字列
		/// </summary>
		public const string STR_SERVICENAME_ALL = "すべて";
		/// <summary>
		/// 無料/有料全部文字列
		/// </summary>
		public const string STR_FREECA_ALL = "すべて";
		/// <summary>
		/// 無料文字列
		/// </summary>
		public const string STR_FREECA_FREE = "無料";
		/// <summary>
		/// 有料文字列
		/// </summary>
		public const string STR_FREECA_PAY = "有料";
		/// <summary>
		/// 時間帯全部文字列
		/// </summary>
		public const string STR_TIMEZONE_ALL = "すべて";
		/// <summary>
		/// 早朝文字列
		/// </summary>
		public const string STR_TIMEZONE_EARLYMORNING = "早朝 3:00～6:00";
		/// <summary>
		/// 朝文字列
		/// </summary>
		public const string STR_TIMEZONE_MORNING = "朝 5:00～11:00";
		/// <summary>
		/// 昼文字列
		/// </summary>
		public const string STR_TIMEZONE_NOON = "昼 10:00～16:00";
		/// <summary>
		/// 夕方文字列
		/// </summary>
		public const string STR_TIMEZONE_EVENING = "夕方 15:00～19:00";
		/// <summary>
		/// 夜文字列
		/// </summary>
		public const string STR_TIMEZONE_NIGHT = "夜 18:00～23:00";
		/// <summary>
		/// 深夜文字列
		/// </summary>
		public const string STR_TIMEZONE_MIDNIGHT = "深夜 22:00～4:00";
		/// <summary>
		/// 曜日すべて文字列
		/// </summary>
		public const string STR_WEEKDAY_ALL = "すべて";
		/// <summary>
		/// 日曜日文字列
		/// </summary>
		public const string STR_WEEKDAY_SUN = "日";
		/// <summary>
		/// 月曜日文字列
		/// </summary>
		public const string STR_WEEKDAY_MON = "月";
		/// <summary>
		/// 火曜日文字列
		/// </summary>
		public const string STR_WEEKDAY_TUE = "火";
		/// <summary>
		/// 水曜日文字列
		/// </summary>
		public const string STR_WEEKDAY_WED = "水";
		/// <summary>
		/// 木曜日文字列
		/// </summary>
		public const string STR_WEEKDAY_THU = "木";
		/// <summary>
		/// 金曜日文字列
		/// </summary>
		public const string STR_WEEKDAY_FRI = "金";
		/// <summary>
		/// 土曜日文字列
		/// </summary>
		public const string STR_WEEKDAY_SAT = "土";
		/// <summary>
		/// 視聴状態全部文字列
		/// </summary>
		public const string STR_WATCHSTATE_ALL = "すべて";
		/// <summary>
		/// 未視聴文字列
		/// </summary>
		public const string STR_WATCHSTATE_NOTWATCHED = "未視聴";
		/// <summary>
		/// 視聴済み文字列
		/// </summary>
		public const string STR_WATCHSTATE_WATCHED = "視聴済み";
		/// <summary>
		/// 保護全部文字列
		/// </summary>
		public const string STR_PROTECTSTATE_ALL = "すべて";
		/// <summary>
		/// 未保護文字列
		/// </summary>
		public const string STR_PROTECTSTATE_NOT = "未保護";
		/// <summary>
		/// 保護文字列
		/// </summary>
		public const string STR_PROTECTSTATE_PRO = "保護";
		/// <summary>
		/// 録画ステータス全部文字列
		/// </summary>
		public const string STR_RECSTATE_ALL = "すべて";
		/// <summary>
		/// 録画ステータス成功文字列
		/// </summary>
		public const string STR_RECSTATE_SUC = "成功";
		/// <summary>
		/// 録画ステータス中断文字列
		/// </summary>
		public const string STR_RECSTATE_PAT = "中断";
		/// <summary>
		/// 録画ステータス中止文字列
		/// </summary>
		public const string STR_RECSTATE_FAI = "中止";
	}
}
