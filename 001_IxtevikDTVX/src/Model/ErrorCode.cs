/*
 * Result codes for the model and view models. The first two reuse PixResult's values, so either
 * name compares equal. The others are fixed codes from 4001 to 4005.
 */
namespace Ixtevik.DTV_X.Model
{
	/// <summary>
	/// モデルと ViewModel が返す結果コード (PixResult にないもの)
	/// </summary>
	public static class ErrorCode
	{
		/// <summary>
		/// Equal to PixResult.EDTV_SUCCESS, so PixResult.IsSuccess checks apply to it.
		/// </summary>
		public const int ERR_SUCCESS = PixResult.EDTV_SUCCESS;
		public const int ERR_INVALID_ARG = PixResult.EDTV_ERR_INVALID_ARGUMENT;
		/// <summary>利用者が処理を取り消した</summary>
		public const int ERR_OPERATION_CANCEL = 4001;
		/// <summary>コンテンツIDのコンテンツがない</summary>
		public const int ERR_CONTENT_ID_NOT_FOUND = 4002;
		/// <summary>検索条件がまだ登録されていない</summary>
		public const int NotRegistYet = 4003;
		/// <summary>データ放送のキーが使えない (リソース未取得)</summary>
		public const int KeyCodeIsUndefined = 4004;
		/// <summary>データ放送のページが読み込まれていない</summary>
		public const int BmlPageNotFound = 4005;
	}
}
