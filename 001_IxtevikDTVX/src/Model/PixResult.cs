/*
 * Result codes returned by the SDK wrappers, with IsSuccess as the one test for success. Codes
 * from 20 upward cover reservation, recording and data conditions.
 */
namespace Ixtevik.DTV_X.Model
{
	/// <summary>
	/// SDK 呼び出しの結果コード (0 が成功)
	/// </summary>
	public static class PixResult
	{
		public const int EDTV_SUCCESS = 0;
		/// <summary>
		/// Same value as EDTV_SUCCESS, so either name passes IsSuccess.
		/// </summary>
		public const int kPixResultSucceeded = 0;
		/// <summary>
		/// MediaPlayer.SuspendParentalControl returns this for a wrong password, and
		/// ProgramController returns it when an iEPG file cannot be read; it is a different code
		/// from EDTV_ERR_INVALID_ARGUMENT (7).
		/// </summary>
		public const int EDTV_ERR_ARGUMENT = 2;
		public const int EDTV_ALREADY_INITIALIZED = 3;
		public const int EDTV_ERR_INITIALIZE = 6;
		/// <summary>
		/// ProgramController returns this when a channel fetch succeeds but finds no matching
		/// service id, or when a genre code is outside the genre list.
		/// </summary>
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
		/// <summary>開始時刻が過ぎている</summary>
		public const int E_PIXERROR_INVALID_STARTTIME = 24;
		/// <summary>録画時間が不正</summary>
		public const int E_PIXERROR_INVALID_DURATION = 25;
		/// <summary>未契約のチャンネル</summary>
		public const int E_PIXERROR_NOT_CONTRACTED = 26;
		/// <summary>未契約の番組</summary>
		public const int E_PIXERROR_NOT_CONTRACTED_PROGRAM = 27;
		/// <summary>録画できないサービス</summary>
		public const int E_PIXERROR_NOT_RECORDABLE_SERVICE = 28;
		/// <summary>録画の受付を締め切った (開始直前)</summary>
		public const int E_PIXERROR_CLOSED_FOR_RECORDING = 29;
		/// <summary>予約種別が不正</summary>
		public const int E_PIXERROR_INVALID_RESERVATION_TYPE = 30;
		/// <summary>録画画質 (エンコード種別) が不正</summary>
		public const int E_PIXERROR_INVALID_ENCODE_TYPE = 31;
		/// <summary>ハンドルが不正</summary>
		public const int E_PIXERROR_INVALID_HANDLE = 32;
		/// <summary>視聴されていない</summary>
		public const int E_PIXERROR_NOT_WATCHED = 33;
		/// <summary>予約数が上限に達している</summary>
		public const int E_RESERVE_MAXIMUM_RESERVATION = 34;
		/// <summary>録画番組数が上限に達している</summary>
		public const int E_MAX_RECODE_COUNT = 35;
		/// <summary>予約処理の内部エラー</summary>
		public const int E_RESERVATION_INTERNAL_ERROR = 36;
		/// <summary>データベースの列が不正</summary>
		public const int E_INVALID_DATABASE_COLUMN = 37;
		/// <summary>重なる予約を調べる予約が存在しない</summary>
		public const int E_NO_DUPLICATED_RESERVATION_EXISTS = 42;
		/// <summary>処理はしなかったが失敗ではない</summary>
		public const int S_FALSE = 43;
		/// <summary>処理できる状態にない</summary>
		public const int INVALID_STATUS = 44;
		/// <summary>番組情報がまだない (起動は続ける)</summary>
		public const int NO_EPGINFO = 45;
		/// <summary>書き出し対象のコンテンツを更新中</summary>
		public const int WRITER_CONTENTS_UPDATING = 46;
		/// <summary>一部の情報が欠落している (処理は続けられる)</summary>
		public const int RESULT_INFO_IGNORED_DATA = 47;

		/// <summary>
		/// 結果コードが成功かどうか
		/// </summary>
		public static bool IsSuccess(int result)
		{
			// Only 0 counts as success: codes described as non-fatal, such as S_FALSE, NO_EPGINFO
			// and RESULT_INFO_IGNORED_DATA, still give false here, so code that should tolerate
			// them has to compare by value.
			return result == EDTV_SUCCESS;
		}
	}
}
