/*
 * Declares the board scan lifecycle (start, abort, close), the board and receiver message lists,
 * and DeleteMessage and ReadMessage by message id; every member returns an int result code.
 */
using System.Collections.Generic;
using Ixtevik.DigitalTV;

namespace Ixtevik.DTV_X.Model
{
	/// <summary>
	/// ボード (お知らせ) と本体メッセージのインターフェース
	/// </summary>
	public interface IArib
	{
		int StartBoardScan();
		int AbortBoardScan();
		int CloseBoardScan();
		int GetBoardList(out List<BoardInfo> boardList);
		int GetMessageList(out List<ReceiverMessage> messageList);
		int DeleteMessage(uint messageId);
		int ReadMessage(uint messageId);
	}
}
