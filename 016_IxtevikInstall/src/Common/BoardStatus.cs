namespace Ixtevik.Install.Common
{
	/// <summary>
	/// ドライバの状態。CheckDriverInstallStat が返す値をそのままフラグとして持つ。
	/// </summary>
	[System.Flags]
	internal enum BoardStatus
	{
		/// <summary>
		/// フラグなし (CheckDriverInstallStat が 0 を返した)
		/// </summary>
		None = 0
	}
}
