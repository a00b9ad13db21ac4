/*
 * State error codes in the 2001 to 2010 range, kept apart from the AppConst codes. AribController
 * and ChildProcess return ALREADY_PROCESSING when a board scan or a program is already running.
 */
namespace Ixtevik.DTV_X.Model
{
	/// <summary>
	/// LayerManager の状態エラーコード
	/// </summary>
	public static class AppResult
	{
		public const int NO_BOARD = 2001;
		public const int BOARD_MAXOVER = 2002;
		public const int STATE_BAD_GROUP_TABLE_NUM_INVALID = 2003;
		public const int DEVICE_DETECT_NOT_COMPLETE = 2004;
		public const int ALREADY_PROCESSING = 2005;
		public const int STATE_INACTIVATING = 2006;
		public const int STATE_NOT_ACTIVATED = 2007;
		public const int STATE_INITIALIZE_PROHIBITION = 2008;
		/// <summary>特徴量抽出ができなかった (区間を作れない)</summary>
		public const int ExtractFailed = 2009;
		/// <summary>特徴量抽出がまだ行われていない</summary>
		public const int ExtractNotExecuted = 2010;
	}
}
