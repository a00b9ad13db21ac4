/*
 * Wraps the receiver SDK calls for board (notice) scanning and for receiver messages, passing each
 * one through SdkInvoker so results come back as integer codes. StartBoardScan creates the
 * board-scan device through DeviceManager and keeps its control until CloseBoardScan or Dispose
 * deletes it. AbortBoardScan and GetBoardList act on that kept control. The message calls use the
 * mail control given to the constructor and return kProcSlaveNotSupport when it is null.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using Ixtevik.DigitalTV;

namespace Ixtevik.DTV_X.Model
{
	/// <summary>
	/// ボード (お知らせ) の受信 (ボード用デバイスを DeviceManager から作る) と本体メッセージ (IMailControl)
	/// </summary>
	class AribController : IArib, IDisposable
	{
		private IMailControl m_mailControl;
		private IBoardScanControl m_boardScanControl;

		public AribController(IMailControl mailControl)
		{
			m_mailControl = mailControl;
		}

		public void Dispose()
		{
			CloseBoardScan();
			m_mailControl = null;
		}

		public int StartBoardScan()
		{
			// A second start while a scan device exists is refused, so no second device is
			// created.
			if (m_boardScanControl != null)
			{
				return AppResult.ALREADY_PROCESSING;
			}
			IBoardScanControl control;
			int result = DeviceManager.GetInstance().CreateBoardScanDevice(out control);
			if (result != 0)
			{
				return result;
			}
			// Kept before the scan starts, so CloseBoardScan can still delete the device if
			// StartBoardScan fails.
			m_boardScanControl = control;
			return SdkInvoker.Invoke("StartBoardScan", () => control.StartBoardScan());
		}

		public int AbortBoardScan()
		{
			return SdkInvoker.Invoke(m_boardScanControl, "AbortBoardScan", c => c.AbortBoardScan());
		}

		/// <summary>
		/// ボード用デバイスを解放する
		/// </summary>
		public int CloseBoardScan()
		{
			if (m_boardScanControl == null)
			{
				return PixResult.EDTV_SUCCESS;
			}
			// Cleared before the deletion, so the old control is not used again even if the
			// deletion fails.
			m_boardScanControl = null;
			return DeviceManager.GetInstance().DeleteBoardScanDevice();
		}

		public int GetBoardList(out List<BoardInfo> boardList)
		{
			ReadOnlyCollection<BoardInfo> list;
			int result = SdkInvoker.Invoke(m_boardScanControl, "GetBoardList", c => c.GetBoardList(), out list);
			// The caller always gets a list, which is empty when the SDK call returned none.
			boardList = (list == null) ? new List<BoardInfo>() : list.ToList();
			return result;
		}

		/// <summary>
		/// 本体メッセージの一覧 (スレーブでは IMailControl が無い)
		/// </summary>
		public int GetMessageList(out List<ReceiverMessage> messageList)
		{
			// The field is read once into a local, so the lambda keeps the same control even if
			// Dispose clears the field meanwhile.
			IMailControl control = m_mailControl;
			messageList = new List<ReceiverMessage>();
			if (control == null)
			{
				return AppConst.kProcSlaveNotSupport;
			}
			// An out parameter cannot be captured in a lambda, so this alias is filled instead. If
			// a later call fails, the caller's list still holds the messages added before the
			// failure.
			List<ReceiverMessage> list = messageList;
			return SdkInvoker.Invoke("GetMessageList", () =>
			{
				foreach (uint id in control.GetMailIdList())
				{
					MailInfo mail = control.GetMailInfo(id);
					list.Add(new ReceiverMessage(mail.MailId, mail.Message, mail.HasReadMail));
				}
			});
		}

		public int DeleteMessage(uint messageId)
		{
			IMailControl control = m_mailControl;
			return (control == null) ? AppConst.kProcSlaveNotSupport : SdkInvoker.Invoke("DeleteMail", () => control.DeleteMail(messageId));
		}

		public int ReadMessage(uint messageId)
		{
			IMailControl control = m_mailControl;
			return (control == null) ? AppConst.kProcSlaveNotSupport : SdkInvoker.Invoke("ReadMail", () => control.ReadMail(messageId));
		}
	}
}
