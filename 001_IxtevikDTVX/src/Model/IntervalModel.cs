/*
 * Exposes one SDK Interval as a start position plus interval and chapter flags; it keeps only a
 * reference and has no setters, so it never changes the interval.
 */
using Ixtevik.DigitalTV;

namespace Ixtevik.DTV_X.Model
{
	/// <summary>
	/// インターバルリストの 1 区間 (開始位置、区間の有効、チャプターの有効)
	/// 区間そのものを読むので、リストで動かした位置がそのまま見える
	/// </summary>
	public class IntervalModel
	{
		private readonly Interval m_interval;

		public IntervalModel(Interval interval)
		{
			m_interval = interval;
		}

		public uint StartPosition { get { return m_interval.StartPosition; } }

		public bool IsIntervalEnabled { get { return m_interval.Enabled; } }

		public bool IsChapterEnabled { get { return m_interval.Chapter; } }
	}
}
