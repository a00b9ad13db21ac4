/*
 * Lists board models; ProductSettings.SupportedBoards makes only the first five install targets.
 */
namespace Ixtevik.Install.Common
{
	/// <summary>
	/// インストーラが対象とするボードの種類。
	/// </summary>
	internal enum BoardType
	{
		PIX_DT230,
		PIX_DT260,
		PIX_DT460,
		PIX_DT295,
		PIX_DT295W,
		XIT_BRD100W,
		XIT_BRK100W,
		XIT_BRD110W,
		XIT_SQR200CW,
		PIX_SMB100
	}
}
