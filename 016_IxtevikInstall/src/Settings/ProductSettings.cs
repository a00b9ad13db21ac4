using Ixtevik.Install.Common;

namespace Ixtevik.Install.Settings
{
	/// <summary>
	/// インストーラに同梱した製品の情報。
	/// </summary>
	internal static class ProductSettings
	{
		private static readonly VersionFormat VERSION_FORMAT = new VersionFormat("*-*-*-*");

		/// <summary>
		/// 同梱アプリケーションのバージョン。最後の部分の 2 がこの製品を表す (AppInstaller.ExistOtherProduct)。
		/// </summary>
		public static readonly ProductVersion AppVersion = new ProductVersion(1, 1, 0, 2, VERSION_FORMAT);
		/// <summary>
		/// 32bit 版アプリケーションの最終バージョン。
		/// </summary>
		public static readonly ProductVersion App32LastVersion = new ProductVersion(1, 0, 0, 2, VERSION_FORMAT);
		/// <summary>
		/// 同梱デジタルドライバのバージョン (dione)。
		/// </summary>
		public static readonly ProductVersion DigitalDrvVersion = new ProductVersion(1, 0, 0, 0, VERSION_FORMAT);
		/// <summary>
		/// 同梱デジタルドライバのバージョン (selene PCIe)。
		/// </summary>
		public static readonly ProductVersion SeleneDigitalDrvVersion = new ProductVersion(1, 0, 0, 0, VERSION_FORMAT);
		/// <summary>
		/// 同梱デジタルドライバのバージョン (selene USB)。
		/// </summary>
		public static readonly ProductVersion SeleneUsbDigitalDrvVersion = new ProductVersion(1, 0, 0, 0, VERSION_FORMAT);
		/// <summary>
		/// インストール対象のボード (BoardHWID がハードウェアIDを持つもの)。
		/// </summary>
		public static readonly BoardType[] SupportedBoards = new BoardType[]
		{
			BoardType.PIX_DT230,
			BoardType.PIX_DT260,
			BoardType.PIX_DT460,
			BoardType.PIX_DT295,
			BoardType.PIX_DT295W
		};
	}
}
