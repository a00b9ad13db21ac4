/*
 * Keeps an ordered list of intervals over a span that runs from 0 to an end position, where each
 * interval lasts until the next one's start or the end position. The constructor seeds a head
 * interval at position 0. Insert, Move and RemoveAt reject index 0, and Clear and Combine keep
 * that first element. AddTail, Insert, Move and Divide keep starts strictly increasing, with at
 * least MinInterval between neighbours and before the end position. A chapter counter is adjusted
 * by each method that adds, removes or flags an interval, so ChapterCount is checked against
 * MaxChapterCount without rescanning the list.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;

namespace Ixtevik.DigitalTV
{
	[Serializable]
	public sealed class IntervalList
	{
		/// <summary>
		/// Intervals sorted by StartPosition; element 0 is the head created at position 0.
		/// </summary>
		private List<Interval> interval_list_;
		private uint end_position_;
		/// <summary>
		/// Number of intervals whose Chapter flag is set, kept up to date incrementally rather than
		/// counted.
		/// </summary>
		private uint chapter_num_;
		private const uint max_chapter_num_ = 99;
		private const uint max_interval_num_ = 65535;
		private const uint min_interval_ = 2000;

		/// <summary>
		/// An end position below MinInterval is rejected: 1999 throws, 2000 is accepted.
		/// </summary>
		public IntervalList(uint endPosition)
		{
			if (endPosition < min_interval_)
			{
				throw new ArgumentOutOfRangeException("endPosition");
			}

			this.end_position_ = endPosition;
			this.chapter_num_ = 0;
			this.interval_list_ = new List<Interval>();

			// The head is enabled, starts at 0 and is not a chapter, which matches the counter
			// starting at 0.
			Interval interval = new Interval(true, 0, false);
			this.interval_list_.Add(interval);
		}

		/// <summary>
		/// Leaves the list null, a state that InnerExceptionCheck turns into an
		/// InvalidOperationException and that Count reports as 0.
		/// </summary>
		private IntervalList()
		{
		}

		private void InnerExceptionCheck()
        {
			if (this.interval_list_ == null || this.interval_list_.Count <= 0)
            {
				throw new InvalidOperationException("Error occurred while internal method.");
            }
        }
		/// <summary>
		/// Accepts indexes from start_index up to Count inclusive.
		/// </summary>
		private void ArgumentOutOfRangeExceptionCheck(int index, int start_index)
        {
			this.InnerExceptionCheck();
			if ((index < start_index) || (this.interval_list_.Count < index))
            {
				throw new ArgumentOutOfRangeException("index");
            }
        }

        private bool IsInitialized
        {
            get
            {
                return (this.interval_list_ != null && this.interval_list_.Count > 0);
            }
        }

        public uint Count
        {
            get
            {
				int result = 0;
				if (this.interval_list_ != null)
                {
					result = this.interval_list_.Count;
                }
				return (uint)result;
            }
        }
		public uint ChapterCount
        {
            get
            {
                return this.chapter_num_;
            }
        }
		public uint EndPosition
		{
			get
			{
				return this.end_position_;
			}
		}

		public static uint MaxChapterCount {
            get
            {
                return max_chapter_num_;
            }
        }
		public static uint MaxIntervalCount {
            get
            {
                return max_interval_num_;
            }
        }
		public static uint MinInterval {
            get
            {
                return min_interval_;
            }
        }

		/// <summary>
		/// Negative values throw; when no list exists, index 0 yields null instead of throwing.
		/// </summary>
		public Interval this [int value]
        {
			get
            {
				if (0 <= value)
                {
					uint count = 0;
					List<Interval> list = this.interval_list_;
					if (list != null)
					{
						count = (uint)list.Count;
					}
					if (value <= count)
					{
						Interval result_value = null;
						List<Interval> prop_list = this.interval_list_;
						if (prop_list != null)
						{
							result_value = prop_list[ value ];
						}
						return result_value;
					}
                }
				throw new ArgumentOutOfRangeException("index");
            }
        }

        /// <summary>
        /// The new start must lie above the last start and below the end position, with both gaps
        /// at least MinInterval. With end 10000 and last start 5000, 7000 passes (gaps 2000 and
        /// 3000), but 8500 fails because only 1500 remains before the end.
        /// </summary>
        public void AddTail(Interval interval)
        {
			this.InnerExceptionCheck();

			if (interval == null)
			{
				throw new ArgumentNullException("interval");
			}

			// The capacity checks run before the position check, so a full list throws
			// InvalidOperationException even for a bad position.
			if ((uint)(this.interval_list_.Count + 1) > max_interval_num_)
			{
				throw new InvalidOperationException("More than maximum interval number.");
			}
			if (interval.Chapter == true && this.chapter_num_ + 1 > max_chapter_num_)
			{
				throw new InvalidOperationException("More than maximum chapter number.");
			}

			Interval last = this.interval_list_[this.interval_list_.Count - 1];
			if (last.StartPosition < interval.StartPosition
				&& interval.StartPosition < this.end_position_)
			{
				if ((interval.StartPosition - last.StartPosition < min_interval_)
					|| (this.end_position_ - interval.StartPosition < min_interval_))
				{
					throw new InvalidOperationException("Less than minimum interval.");
				}
				this.interval_list_.Add(interval);
				if (interval.Chapter == true)
				{
					this.chapter_num_++;
				}
			}
			else
			{
				throw new ArgumentOutOfRangeException("interval.StartPosition");
			}
		}

        /// <summary>
        /// Places the interval between elements index-1 and index, so both neighbours bound it.
        /// With neighbours at 0 and 5000, 2500 fits (gaps 2500 and 2500), but 1000 is rejected.
        /// </summary>
        public void Insert(int index, Interval interval)
        {
			this.InnerExceptionCheck();

			if (index < 1 || this.interval_list_.Count < index)
			{
				throw new ArgumentOutOfRangeException("index");
			}

			if (interval == null)
			{
				throw new ArgumentNullException("interval");
			}

			if ((uint)(this.interval_list_.Count + 1) > max_interval_num_)
			{
				throw new InvalidOperationException("More than maximum interval number.");
			}
			if (interval.Chapter == true && this.chapter_num_ + 1 > max_chapter_num_)
			{
				throw new InvalidOperationException("More than maximum chapter number.");
			}

			Interval last = this.interval_list_[index - 1];
			Interval next = this.interval_list_[index];
			if (last.StartPosition < interval.StartPosition
				&& interval.StartPosition < next.StartPosition)
			{
				if ((interval.StartPosition - last.StartPosition < min_interval_)
					|| (next.StartPosition - interval.StartPosition < min_interval_))
				{
					throw new InvalidOperationException("Less than minimum interval.");
				}
				this.interval_list_.Insert(index, interval);
				if (interval.Chapter == true)
				{
					this.chapter_num_++;
				}
			}
			else
			{
				throw new ArgumentOutOfRangeException("interval.StartPosition");
			}
		}

        /// <summary>
        /// Only the element's StartPosition changes; its previous neighbour's start and its next
        /// neighbour's start bound the new value.
        /// </summary>
        public void Move(int index, uint position)
        {
			this.InnerExceptionCheck();

			if (index < 1 || this.interval_list_.Count < index)
			{
				throw new ArgumentOutOfRangeException("index");
			}

			Interval last = this.interval_list_[index - 1];
			Interval next;
			// For the last element, a temporary interval at the end position stands in for the
			// next start, so the last interval keeps at least MinInterval before the end.
			if (index == this.interval_list_.Count - 1)
			{
				next = new Interval(false, (uint)this.end_position_, false);
			}
			else
			{
				next = this.interval_list_[index + 1];
			}
			if (last.StartPosition < position && position < next.StartPosition)
			{
				if ((position - last.StartPosition < min_interval_)
					|| (next.StartPosition - position < min_interval_))
				{
					throw new InvalidOperationException("Less than minimum interval.");
				}
				this.interval_list_[index].StartPosition = (uint)position;
			}
			else
			{
				throw new ArgumentOutOfRangeException("interval.StartPosition");
			}
		}

        /// <summary>
        /// Removes elements index+1 through index+num-1, so their spans fold into the element at
        /// index. A num of -1 means through the end of the list. With index 2 and num 3, elements 4
        /// and 3 are removed and element 2 stays.
        /// </summary>
        public void Combine(int index, int num)
        {
			this.InnerExceptionCheck();

			if (index < 0 || this.interval_list_.Count < index)
            {
				throw new ArgumentOutOfRangeException("index");
            }

			if (num == -1)
            {
				num = this.interval_list_.Count - index;
            }

			int end = index + num;
			if (this.interval_list_.Count < end || num < -1)
            {
				throw new ArgumentOutOfRangeException("num");
            }

			// The loop walks backwards so that each removal leaves the lower indexes still to be
			// visited unchanged.
			for (int i = end - 1; index < i; i--)
			{
				if (this.interval_list_[i].Chapter == true)
                {
					this.chapter_num_ -= 1;
                }
				this.interval_list_.RemoveAt(i);
			}
		}

		/// <summary>
		/// Splits the interval at index at the given position. The new half is inserted right after
		/// it and copies its Enabled and Chapter flags.
		/// </summary>
		public void Divide(int index, uint position)
		{
			this.InnerExceptionCheck();

			if (index < 0 || this.interval_list_.Count < index)
			{
				throw new ArgumentOutOfRangeException("index");
			}

			if ((uint)(this.interval_list_.Count + 1) > max_interval_num_)
			{
				throw new InvalidOperationException("More than maximum interval number.");
			}
			// The limit is tested against the existing element's flag, because the new half
			// inherits that flag.
			if (this.interval_list_[index].Chapter == true && this.chapter_num_ + 1 > max_chapter_num_)
			{
				throw new InvalidOperationException("More than maximum chapter number.");
			}

			Interval now = this.interval_list_[index];
			Interval next;
			if (index == this.interval_list_.Count - 1)
			{
				next = new Interval(false, (uint)this.end_position_, false);
			}
			else
			{
				next = this.interval_list_[index + 1];
			}
			if (now.StartPosition < position && position < next.StartPosition)
			{
				if ((position - now.StartPosition < min_interval_)
					|| (next.StartPosition - position < min_interval_))
				{
					throw new InvalidOperationException("Less than minimum interval.");
				}

				Interval temp_interval = new Interval(now.Enabled, (uint)position, now.Chapter);
				this.interval_list_.Insert(index + 1, temp_interval);

				if (temp_interval.Chapter == true)
				{
					this.chapter_num_ += 1;
				}
			}
			else
			{
				throw new ArgumentOutOfRangeException("position");
			}
		}

        /// <summary>
        /// Acts only when the flag actually changes, so repeated calls never count one chapter
        /// twice. The limit matters only when turning a chapter on.
        /// </summary>
        public void EnableChapter(int index, bool enable)
        {
			this.InnerExceptionCheck();

			if (index < 0 || this.interval_list_.Count < index)
            {
				throw new ArgumentOutOfRangeException("index");
            }

			if (this.interval_list_[index].Chapter != enable)
			{
				if ( enable == true && this.chapter_num_ + 1 > max_chapter_num_)
				{
					throw new InvalidOperationException("More than maximum chapter number.");
				}
				this.interval_list_[index].Chapter = enable;
				if (enable == true)
				{
					this.chapter_num_++;
				}
				else
				{
					this.chapter_num_--;
				}
			}
		}

		/// <summary>
		/// Enabled does not affect the chapter counter, so no bookkeeping is needed here.
		/// </summary>
		public void EnableInterval(int index, bool enable)
		{
			this.InnerExceptionCheck();

			if (index < 0 || this.interval_list_.Count < index)
			{
				throw new ArgumentOutOfRangeException("index");
			}
			this.interval_list_[index].Enabled = enable;
		}

		/// <summary>
		/// Removing an interval leaves its span to the preceding interval, since each interval runs
		/// until the next start.
		/// </summary>
		public void RemoveAt(int index)
        {
			this.InnerExceptionCheck();

			if (index < 1 || this.interval_list_.Count < index)
			{
				throw new ArgumentOutOfRangeException("index");
			}

			Interval interval = this.interval_list_[index];
			this.interval_list_.RemoveAt(index);
			if (interval.Chapter == true)
            {
				this.chapter_num_--;
            }
        }

		public void Clear()
        {
			this.InnerExceptionCheck();

			Interval head = this.interval_list_[0];
			this.interval_list_.Clear();
			// The head may have been made a chapter through EnableChapter, so the counter restarts
			// at 1 or 0 to match it.
			uint count = (head.Chapter == true) ? (uint)(1) : (uint)(0);
			this.chapter_num_ = count;
			this.interval_list_.Add(head);
		}

		/// <summary>
		/// Returns the list's struct enumerator so foreach works directly on this class, and throws
		/// while no list exists.
		/// </summary>
		public List<Interval>.Enumerator GetEnumerator()
        {
			this.InnerExceptionCheck();

			return this.interval_list_.GetEnumerator();
        }
	}
}
