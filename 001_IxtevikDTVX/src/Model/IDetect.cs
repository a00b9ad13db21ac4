/*
 * Declares CM and digest interval detection for one content, each returning an IntervalsListModel
 * through out with an int result code.
 */
namespace Ixtevik.DTV_X.Model
{
	/// <summary>
	/// CM 区間、ダイジェスト区間検出のインターフェース
	/// </summary>
	public interface IDetect
	{
		int DetectCmInterval(uint contentId, out IntervalsListModel intervalsListModel);
		int DetectDigestInterval(uint contentId, byte constraint, System.TimeSpan digestTime, out IntervalsListModel intervalsListModel);
	}
}
