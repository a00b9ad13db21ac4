/*
 * Runs CM and digest interval detection through the SDK detect control and wraps a successful
 * result in an IntervalsListModel tied to the content id. Both detections go through Detect, which
 * leaves the model null on any non-success code, so callers must check the result first.
 */
using System;
using Ixtevik.DigitalTV;

namespace Ixtevik.DTV_X.Model
{
	/// <summary>
	/// CM 区間、ダイジェスト区間の検出 (IDetectControl)
	/// </summary>
	class DetectController : IDetect, IDisposable
	{
		private IDetectControl m_detectControl;

		public DetectController(IDetectControl detectControl)
		{
			m_detectControl = detectControl;
		}

		public void Dispose()
		{
			m_detectControl = null;
		}

		private int Detect(string name, uint contentId, Func<IDetectControl, IntervalList> func, out IntervalsListModel intervalsListModel)
		{
			// Set first so that the out value is null whenever the call fails.
			intervalsListModel = null;
			IntervalList list;
			int result = SdkInvoker.Invoke(m_detectControl, name, func, out list);
			if (PixResult.IsSuccess(result))
			{
				intervalsListModel = new IntervalsListModel(contentId, list);
			}
			return result;
		}

		public int DetectCmInterval(uint contentId, out IntervalsListModel intervalsListModel)
		{
			return Detect("DetectCmInterval", contentId, c => c.DetectCmInterval(contentId), out intervalsListModel);
		}

		/// <summary>
		/// The uint cast truncates any fraction; for example, a TimeSpan of 2.0007 s gives 2000.
		/// </summary>
		public int DetectDigestInterval(uint contentId, byte constraint, TimeSpan digestTime, out IntervalsListModel intervalsListModel)
		{
			// SDK のダイジェストの長さはミリ秒
			return Detect("DetectDigestInterval", contentId, c => c.DetectDigestInterval(contentId, constraint, (uint)digestTime.TotalMilliseconds), out intervalsListModel);
		}
	}
}
