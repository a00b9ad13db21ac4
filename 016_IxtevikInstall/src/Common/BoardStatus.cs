namespace Ixtevik.Install.Common
{
	/// <summary>
	/// ドライバの状態。CheckDriverInstallStat が返す値をそのままフラグとして持つ。
	/// </summary>
	[System.Flags]
	internal enum BoardStatus
	{
	}
}
