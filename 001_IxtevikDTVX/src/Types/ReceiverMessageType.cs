/*
 * Enumerates receiver message kinds about services, numbered zero upward by position.
 */
namespace Ixtevik.DTV_X.Types
{
    /// <summary>受信機メッセージ種別</summary>
    public enum ReceiverMessageType
    {
        /// <summary>受信機で動作しているアプリに、サービス情報の再取得を要求するメッセージ</summary>
        ServiceUpdate,
        /// <summary>ボードにサービスが追加されたことを通知するメッセージ</summary>
        ServiceAppeared,
        /// <summary>ボードからサービスが削除されたことを通知するメッセージ</summary>
        ServiceDisappeared,
        /// <summary>
        /// Asks for a channel scan; its value is 3.
        /// </summary>
        RequireChannelScan
    }
}
