/*
 * Pairs a reason the item cannot be edited with its status; the constructor sets both public
 * fields, and they stay writable afterwards.
 */
namespace Ixtevik.DTV_X.ViewModel
{
    /// <summary>
    /// 編集不可の理由とその状態
    /// </summary>
    public class NotEditableInfo
    {
        public NotEditableInfo(NotEditableReason reason, NotEditableStatus status)
        {
            this.reason = reason;
            this.status = status;
        }

        public NotEditableReason reason;
        public NotEditableStatus status;
    }
}
