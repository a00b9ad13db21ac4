// Stand-in for the category constants of the maker's trace library Ixtevik.Tracer, which is not
// among the parts: the view-model categories that 002 passes to AppTrace.
namespace Ixtevik.Tracer
{
	/// <summary>
	/// Trace categories of the view models.
	/// </summary>
	public static class TraceCategory
	{
		public const string VM_FILE_PLAY = "[VM:FilePlay]";
		public const string VM_VIEW_REC_PLAY = "[VM:ViewRecPlay]";
	}

	/// <summary>
	/// Trace categories of the view models, by the id of their screen.
	/// </summary>
	public static class TraceID
	{
		public const string FOR_VM_RESERVATION = "[VM:Reservation]";
		public const string FOR_VM_VIEWRECPLAY = "[VM:ViewRecPlay]";
		public const string FOR_VM_PREVIEW = "[VM:Preview]";
	}
}
