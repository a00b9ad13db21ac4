/*
 * Orders channels by a 16-bit key rebuilt from bit fields of ServiceId.
 */
using Ixtevik.DigitalTV;
using System.Collections.Generic;

namespace Ixtevik.DTV_X.Model.Utility
{
    /// <summary>
    /// TRネットワークのIDを整列する。
    /// </summary>
    public class ComparerTR : IComparer<ChannelInfo>
    {
        /// <summary>
        /// TRネットワークのIDを値化する。
        /// </summary>
        /// <param name="id">取った値：TRネットワークのID。</param>
        private uint bit(uint id)
        {
            uint planeNum = id >> 3 << 26;
            uint tsNum = id >> 9 << 19;
            uint scId = id << 29 >> 13;
            // After the shift, id bits 0-2 become key bits 0-2, id bits 3-8 become key bits 10-15,
            // and id bits from 9 upward start at key bit 3; for example, id 8 gives 1024.
            return (planeNum | tsNum | scId) >> 16;
        }

        /// <summary>
        /// 整列する。
        /// </summary>
        public int Compare(ChannelInfo x, ChannelInfo y)
        {
            // Keys fit in 16 bits, so the wrapped uint difference cast to int keeps the right
            // sign.
            return (int)(bit(x.ServiceId) - bit(y.ServiceId));
        }
    }
}
