/*
 * Per-screen trace category tags. FOR_VM_VIEWRECPLAY has the same text as
 * TraceCategory.VM_VIEW_REC_PLAY, so both constants tag lines alike.
 */
namespace Ixtevik.DTV_X.ViewModel
{
    /// <summary>
    /// ViewModel のトレースカテゴリ (画面ごと)
    /// </summary>
    public static class TraceID
    {
        public const string FOR_VM_RESERVATION = "[VM:Reservation]";
        public const string FOR_VM_VIEWRECPLAY = "[VM:ViewRecPlay]";
        public const string FOR_VM_PREVIEW = "[VM:Preview]";
    }
}
