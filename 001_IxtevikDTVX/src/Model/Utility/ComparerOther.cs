/*
 * Orders channels by ascending ServiceId, using the sign of the difference of the two ids.
 */
using Ixtevik.DigitalTV;
using System.Collections.Generic;

namespace Ixtevik.DTV_X.Model.Utility
{
    /// <summary>
    /// チャンネルのIDを整列する。
    /// </summary>
    public class ComparerOther : IComparer<ChannelInfo>
    {
        public int Compare(ChannelInfo x, ChannelInfo y)
        {
            return x.ServiceId - y.ServiceId;
        }
    }
}
