namespace Ixtevik.DTV_X.Model
{
	/// <summary>
	/// SDK 呼び出しの結果コード (0 が成功)
	/// </summary>
	public static class PixResult
	{
		public const int EDTV_SUCCESS = 0;
		public const int kPixResultSucceeded = 0;
		public const int EDTV_ERR_ARGUMENT = 2;
		public const int EDTV_ALREADY_INITIALIZED = 3;
		public const int EDTV_ERR_INITIALIZE = 6;
		public const int EDTV_ERR_INVALID_ARGUMENT = 7;
		public const int NO_BOARD = 8;
		/// <summary>録画中、実行中の予約は変更できない</summary>
		public const int E_PIXERROR_DURING_RESERVATION = 20;
		/// <summary>終了した予約は変更できない</summary>
		public const int E_PIXERROR_FINISH_RESERVATION = 21;
		/// <summary>終了時刻が過ぎている</summary>
		public const int E_PIXERROR_INVALID_ENDTIME = 22;
		/// <summary>同じ番組の予約がすでにある</summary>
		public const int E_RESERVATION_ALREADY_EXISTS = 23;
		/// <summary>重なる予約を調べる予約が存在しない</summary>
		public const int E_NO_DUPLICATED_RESERVATION_EXISTS = 42;

		/// <summary>
		/// 結果コードが成功かどうか
		/// </summary>
		public static bool IsSuccess(int result)
		{
			return result == EDTV_SUCCESS;
		}
	}
}
