/*
 * Supplies item lists for the minute, hour and date combo boxes. Every property read builds a new
 * list, and Day depends on the current date at the moment it is read.
 */
using System;
using System.Collections.Generic;

namespace Ixtevik.DTV_X.View.RemoconWindow.ReservationInfo
{
	public class SequenceProvider
	{
		/// <summary>
		/// 0～59の整数配列 分のコンボボックスで使用
		/// </summary>
		public List<int> Min { get { return this.GetSequence(60); } }
		
		/// <summary>
		/// 0～23の整数配列 時のコンボボックスで使用
		/// </summary>
		public List<int> Hour { get { return this.GetSequence(24); } }
		
		/// <summary>
		/// 年月日のリストを31日分返す 年月日のコンボボックスで使用
		/// </summary>
		public List<DateTime> Day
		{
			get
			{
				List<DateTime> list = new List<DateTime>();
				// Dates start at today's midnight, so the list runs from today through 30 days
				// later.
				DateTime item = DateTime.Now.Date;
				for(int i=0; i<31; ++i)
				{
					DateTime date = item.AddDays(i);
					list.Add(date);
				}
				return list;
			}
		}


		/// <summary>
		/// 0から数えて指定の数の分の数が入った配列を返す
		/// </summary>
		/// <param name="length">配列の要素数</param>
		/// <returns>0から数えて指定の数の分の数が入った配列</returns>
		private List<int> GetSequence(int length)
		{
			// For example, GetSequence(24) gives 0 through 23.
			List<int> list = new List<int>();
			for (int i = 0; i < length; ++i)
			{
				list.Add(i);
			}
			return list;
		}
	}
}
