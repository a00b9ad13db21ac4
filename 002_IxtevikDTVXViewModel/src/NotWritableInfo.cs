/*
 * Pairs a reason the item cannot be written with its status; the constructor sets both public
 * fields, and they stay writable afterwards.
 */
namespace Ixtevik.DTV_X.ViewModel
{
    /// <summary>
    /// 書込み不可の理由とその状態
    /// </summary>
    public class NotWritableInfo
    {
        public NotWritableInfo(NotWritableReason reason, NotWritableStatus status)
        {
            this.reason = reason;
            this.status = status;
        }

        public NotWritableReason reason;
        public NotWritableStatus status;
    }
}
