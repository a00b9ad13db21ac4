using System;

namespace Ixtevik.Install.Common
{
	/// <summary>
	/// インストーラ情報を格納したクラス。
	/// </summary>
	class InstallerVersion
	{
		/// <summary>
		/// Set only by the three-argument constructor. The default constructor leaves Version, Iss
		/// and Guid null, and nothing here changes them afterwards.
		/// </summary>
		private string version;
		private string iss;
		private string guid;

		/// <summary>
		/// バージョン情報(x.y.z)。
		/// </summary>
		public string Version
		{
			get
			{
				return this.version;
			}
		}
		/// <summary>
		/// インストール実行ファイル。
		/// </summary>
		public string Iss
		{
			get
			{
				return this.iss;
			}
		}
		/// <summary>
		/// インストールGUID。
		/// swtichの値に利用。
		/// </summary>
		public string Guid
		{
			get
			{
				return this.guid;
			}
		}

		/// <summary>
		/// インストーラ情報を規定の値で初期化。
		/// </summary>
		public InstallerVersion()
		{
		}

		/// <summary>
		/// インストーラ情報を指定した値で初期化。
		/// </summary>
		/// <param name="version">バージョン情報。</param>
		/// <param name="iss">インストール実行ファイル(setup.exe)。</param>
		/// <param name="guid">インストール用Guid文字列。</param>
		public InstallerVersion(string version, string iss, string guid)
		{
			this.version = version;
			this.iss = iss; 
			this.guid = guid;
		}
	}
}
