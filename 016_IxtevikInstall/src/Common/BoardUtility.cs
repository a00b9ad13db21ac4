/*
 * Asks a native checker DLL about each board's driver state, one hardware ID at a time, using the
 * IDs that BoardHWID supplies. GetRecognizedBoard walks the candidate board types and keeps each
 * board for which no ID returned 1, ORing the other results into its BoardStatus.
 * IsSettingBoardType gives a plain yes or no for a single type.
 */
using System.Collections.Generic;
using System.Runtime.InteropServices;

namespace Ixtevik.Install.Common
{
	/// <summary>
	/// 搭載しているボードの種類の特定のための情報を持つクラス。
	/// </summary>
	internal class BoardUtility
	{
		[DllImport("DTVI2CAccessChecker.dll")]
		private extern static int CheckDriverInstallStat(
						string hwIDStr);

		/// <summary>
		/// 指定したボードの種類のドライバがインストールされているかを確認する。
		/// </summary>
		/// <param name="boardType">ボードの種類</param>
		/// <returns>存在していたらTRUE。</returns>
		public static bool IsSettingBoardType(BoardType boardType)
		{
			// A type with no IDs yields null here, so the foreach below throws and the catch
			// returns false.
			string[] checkIDs = BoardHWID.GetHWIDString(boardType);

			try
			{
				int retValue = int.MaxValue;
				foreach (string checkID in checkIDs)
				{
					retValue = CheckDriverInstallStat(checkID);
					if (retValue == 1)
					{
						return false;
					}
				}
			}
			catch
			{
				return false;
			}
			return true;
		}

		/// <summary>
		/// 指定した可能性のあるボードの種類のうち、
		/// 実際に存在しているボードの種類の情報を返す。
		/// </summary>
		/// <param name="supportedBoards">可能性のあるボード情報</param>
		/// <returns>存在しているボード情報</returns>
		public static Dictionary<BoardType, BoardStatus> GetRecognizedBoard(BoardType[] supportedBoards)
		{
			Dictionary<BoardType, BoardStatus> validBoards = new Dictionary<BoardType, BoardStatus>();
			if (supportedBoards == null)
			{
				return validBoards;
			}
			foreach (BoardType boardType in supportedBoards)
			{
				string[] checkIDList = BoardHWID.GetHWIDString(boardType);
				if (checkIDList == null || checkIDList.Length == 0)
				{
					continue;
				}
				BoardStatus validStatus = 0;
				int retryCount = 0;
				foreach (string checkID in checkIDList)
				{
					try
					{
						int retValue = CheckDriverInstallStat(checkID);
						if (retValue != 1)
						{
							retryCount++;
							// For example, a single ID returning 2 gives retryCount 1, which
							// equals the list length, so the board is added with status 2.
							validStatus |= (BoardStatus)retValue;
						}
					}
					catch
					{
						// A throw from the DLL call ends the whole scan and returns only the
						// boards found so far.
						return validBoards;
					}
				}
				if (retryCount == checkIDList.Length)
				{
					validBoards.Add(boardType, validStatus);
					retryCount = 0;
				}
			}
			return validBoards;
		}
	}
}
