namespace Ixtevik.DTV_X.View.RemoconWindow.ReservationInfo
{
	/// <summary>
	/// カスタム予約情報登録画面をどのような目的で開くかの種別
	/// </summary>
	public enum CustomReservationInfoType
	{
		/// <summary>
		/// 新規予約(予約一覧画面から)
		/// </summary>
		BrandNew = 0,
		/// <summary>
		/// 新規予約(番組表から)
		/// </summary>
		NewFromProgram,
		/// <summary>
		/// 既予約編集(予約一覧画面から)
		/// </summary>
		EditExisting,
	}
}
