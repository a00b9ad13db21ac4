/*
 * Category tag strings that view-model trace calls pass alongside their messages.
 */
namespace Ixtevik.DTV_X.ViewModel
{
    /// <summary>
    /// ViewModel のトレースカテゴリ
    /// </summary>
    public static class TraceCategory
    {
        public const string VM_FILE_PLAY = "[VM:FilePlay]";
        public const string VM_VIEW_REC_PLAY = "[VM:ViewRecPlay]";
    }
}
