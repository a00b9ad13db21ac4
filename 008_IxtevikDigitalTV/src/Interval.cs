using System;

namespace Ixtevik.DigitalTV
{
	/// <summary>
	/// One segment of an IntervalList: where it starts, whether it is played, and whether a
	/// chapter mark stands at its start.
	/// </summary>
	[Serializable]
	public sealed class Interval
	{
		private bool enabled_;
		private uint start_position_;
		private bool chapter_;

		public Interval(bool enabled, uint startPosition, bool chapter)
		{
			this.enabled_ = enabled;
			this.start_position_ = startPosition;
			this.chapter_ = chapter;
		}

		public bool Enabled
		{
			get
			{
				return this.enabled_;
			}
			set
			{
				this.enabled_ = value;
			}
		}

		public uint StartPosition
		{
			get
			{
				return this.start_position_;
			}
			set
			{
				this.start_position_ = value;
			}
		}

		public bool Chapter
		{
			get
			{
				return this.chapter_;
			}
			set
			{
				this.chapter_ = value;
			}
		}
	}
}
