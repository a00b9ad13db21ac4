using System;
using System.Reflection;
using Ixtevik.DigitalTV;

namespace Ixtevik.DTV_X.Model
{
	/// <summary>
	/// 本番仕様かデモ仕様かの判定
	/// </summary>
	internal static class CCCheck
	{
		/// <summary>
		/// 本番仕様なら true、デモなら false
		/// </summary>
		/// <remarks>
		/// Production builds ship the model and the receiver SDK signed with the same strong-name
		/// key. An unsigned SDK, or one signed with another key, is a demo configuration.
		/// </remarks>
		public static bool IsCData()
		{
			byte[] modelToken = typeof(CCCheck).Assembly.GetName().GetPublicKeyToken();
			byte[] sdkToken = typeof(SdkRoot).Assembly.GetName().GetPublicKeyToken();
			if (modelToken == null || sdkToken == null || modelToken.Length == 0 || modelToken.Length != sdkToken.Length)
			{
				return false;
			}
			for (int i = 0; i < modelToken.Length; i++)
			{
				if (modelToken[i] != sdkToken[i])
				{
					return false;
				}
			}
			return true;
		}
	}
}
