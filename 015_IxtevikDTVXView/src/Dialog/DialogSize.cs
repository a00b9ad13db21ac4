namespace Ixtevik.DTV_X.View.Dialog
{
    /// <summary>
	/// ダイアログサイズ
	/// </summary>
	public enum DialogSize
	{
		/// <summary>
		/// 小
		/// </summary>
		Small,

		/// <summary>
		/// 大
		/// </summary>
		Large,
	}
}
