/*
 * Holds a four-part version number, parses it from text and orders versions part by part. A
 * VersionFormat, split on '-', supplies one entry per part. ConvertFromString uses that entry to
 * choose base 10 or base 16 for each dot-separated part, and ToString uses it to choose how each
 * part is printed. Comparison ignores the format and looks only at the four numbers.
 */
using System;
using System.Text.RegularExpressions;

namespace Ixtevik.Install.Common
{
	/// <summary>
	/// 製品バージョン
	/// </summary>
	internal class ProductVersion : IComparable<ProductVersion>
	{
		private uint mejor = 0;
		private uint minor = 0;
		private uint build = 0;
		private uint private_ = 0;
		/// <summary>
		/// Stays null when the four-argument constructor is used, and ToString then returns an
		/// empty string.
		/// </summary>
		private VersionFormat fmt;

		public uint Mejor
		{
			get { return this.mejor; }
		}

		public uint Minor
		{
			get { return this.minor; }
		}

		public uint Build
		{
			get { return this.build; }
		}

		public uint Private
		{
			get { return this.private_; }
		}

		public ProductVersion(uint mejor, uint minor, uint build, uint private_, VersionFormat fmt)
		{
			this.mejor = mejor;
			this.minor = minor;
			this.build = build;
			this.private_ = private_;

			this.fmt = fmt;
		}

		public ProductVersion(uint mejor, uint minor, uint build, uint private_)
		{
			this.mejor = mejor;
			this.minor = minor;
			this.build = build;
			this.private_ = private_;
		}

		public override string  ToString()
		{
			string ret = "";

			uint[] nums = new uint[] { this.mejor, this.minor, this.build, this.private_ };
			if (this.fmt == null)
			{
				return ret;
			}

			for (int i = 0; i < this.fmt.EachFmt.Length; i++)
			{
				if (nums.Length >= i)
				{
					// A '*' entry prints the plain decimal value. Any other entry is used as a
					// numeric format string, so entries X4 and * print the parts 10 and 3 as
					// 000A.3.
					if (this.fmt.EachFmt[i] == "*")
					{
						ret += nums[i].ToString() + ".";
					}
					else
					{
						ret += nums[i].ToString(this.fmt.EachFmt[i]) + ".";
					}
				}
			}
			// Drops the trailing dot left by the loop.
			return ret.Remove(ret.Length - 1, 1);
		}

		/// <summary>
		/// 文字列からパースして、インスタンスを作成する
		/// </summary>
		/// <param name="version">バージョン文字列</param>
		/// <param name="fmt">バージョンの書式</param>
		/// <returns>変換したバージョン。変換できなければnull。</returns>
		public static ProductVersion ConvertFromString(string version, VersionFormat fmt)
		{
			ProductVersion retVersion = null;
			try
			{
				if (String.IsNullOrEmpty(version))
				{
					return null;
				}
				if ((fmt == null) || (fmt.EachFmt.Length < 1) || (fmt.EachFmt.Length > 4))
				{
					return null;
				}
				// Everything from the first ASCII letter onward is cut off, so 1.2.3beta becomes
				// 1.2.3.
				string pattern = @"[a-zA-Z]";
				Match mCharacter = Regex.Match(version, pattern);
				if (mCharacter.Success)
				{
					version = version.Substring(0, mCharacter.Index);
				}
				string[] vers = version.Split('.');
				if (vers.Length < 1)
				{
					return null;
				}
				// The text needs at least as many dot parts as the format has entries. Extra parts
				// are ignored and unused slots stay zero, so 1.02.3 with format *-*-* gives
				// 1.2.3.0.
				if (fmt.EachFmt.Length > vers.Length)
				{
					return null;
				}
				uint[] nums = new uint[4];
				for (int i = 0; i < fmt.EachFmt.Length; i++)
				{
					int formatBase = 10;
					if (fmt.EachFmt[i].StartsWith("x") || fmt.EachFmt[i].StartsWith("X"))
					{
						formatBase = 0x0010;
					}
					// An empty, non-numeric or out-of-range part throws here, and the empty catch
					// turns that into a null result.
					nums[i] = Convert.ToUInt32(vers[i].Trim(), formatBase);
				}

				retVersion = new ProductVersion(nums[0], nums[1], nums[2], nums[3], fmt);
			}
			catch
			{
			}
			return retVersion;
		}

		#region IComparable<ProductVersion> メンバ

		/// <summary>
		/// 現在のインスタンス、または指定されたオブジェクトの、
		/// 並べ替え順序での相対的位置を示す値を返します。
		/// </summary>
		/// <param name="other">
		/// このインスタンスを比較するオブジェクト。
		/// </param>
		/// <returns>
		/// このインスタンスと other の相対値を表す符号付き数字。
		/// 戻り値	説明 
		/// -1	
		/// このインスタンスが other より小さいことを示します。
		/// 0
		/// このインスタンスが other と等しいことを示します。 
		/// 1	
		/// このインスタンスが other より大きいことを示します。
		/// </returns>
		public int CompareTo(ProductVersion other)
		{
			// Parts are compared in the order major, minor, build, private, and the first
			// difference decides. A null other counts as smaller.
			if (other == null)
			{
				return 1;
			}
			if (this.Mejor > other.Mejor)
			{
				return 1;
			}
			if (this.Mejor < other.Mejor)
			{
				return -1;
			}
			if (this.Minor > other.Minor)
			{
				return 1;
			}
			if (this.Minor < other.Minor)
			{
				return -1;
			}
			if (this.Build > other.Build)
			{
				return 1;
			}
			if (this.Build < other.Build)
			{
				return -1;
			}
			if (this.Private > other.Private)
			{
				return 1;
			}
			if (this.Private < other.Private)
			{
				return -1;
			}
			return 0;
		}

		#endregion
	}

	internal class VersionFormat
	{
		private string[] nums;

		public VersionFormat(string fmt)
		{
			if (fmt == null)
			{
				throw new ArgumentNullException("fmt");
			}
			// A format needs at least one '-', giving two or more entries; *-*-*-* gives four '*'
			// entries.
			string[] vers = fmt.Split('-');
			if (vers.Length < 2)
			{
				throw new ArgumentException("not found separators");
			}
			this.nums = vers;
		}

		public string[] EachFmt
		{
			get { return this.nums; }
		}
	}
}
