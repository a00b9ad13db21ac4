/*
 * Maps broadcast types between the SDK enum BroadcastTypes and the screen enum BroadcastingType.
 * It also groups a channel list into sets of channels that share both broadcast type and
 * DigitalNumber. The three static methods do not depend on each other. The conversion pair is not
 * fully symmetric: unmatched SDK values fall to Other, while the reverse direction is handed to
 * Utility.Convert.
 */
using System.Collections.Generic;
using System.Linq;
using Ixtevik.DigitalTV;
using Ixtevik.DigitalTV.Type;

namespace Ixtevik.DTV_X.ViewModel
{
    /// <summary>
    /// 番組表で使う変換と枝番チャンネルの判定
    /// </summary>
    public static class ProgramListUtility
    {
        /// <summary>
        /// SDKの放送種別を画面の放送種別に変換する
        /// </summary>
        public static BroadcastingType ConvertBroadcastTyepsToBroadcastingType(BroadcastTypes types)
        {
            // Only the four named types map across; every other SDK value, None included, becomes
            // Other.
            switch (types)
            {
                case BroadcastTypes.TR:
                    return BroadcastingType.TR;
                case BroadcastTypes.BS:
                    return BroadcastingType.BS;
                case BroadcastTypes.CS:
                    return BroadcastingType.CS;
                case BroadcastTypes.ADTV:
                    return BroadcastingType.ADTV;
                default:
                    return BroadcastingType.Other;
            }
        }

        /// <summary>
        /// 画面の放送種別をSDKの放送種別に変換する (その他は None)
        /// </summary>
        public static BroadcastTypes ConvertBroadcastingTypeToBroadcastTypes(BroadcastingType type)
        {
            return Utility.Convert.ToBroadcastTypesFromBroadcastingType(type);
        }

        /// <summary>
        /// 同じ放送種別で同じチャンネル番号を持つチャンネルの組 (枝番を付けて区別するもの) を返す
        /// </summary>
        public static IEnumerable<IEnumerable<ChannelInfo>> FindBranchNumberChannelInfos(IEnumerable<ChannelInfo> channelInfos)
        {
            // A null list is treated like an empty one, so callers can enumerate the result
            // without a check.
            if (channelInfos == null)
            {
                return Enumerable.Empty<IEnumerable<ChannelInfo>>();
            }
            // The anonymous-type key compares BroadcastTypes and DigitalNumber by value. For
            // example, TR channels A and B both numbered 41 form one group of two, while a lone BS
            // channel 41 is dropped by the Count check. Groups and the outer list are copied with
            // ToList, so the input is enumerated only here.
            return channelInfos
                .GroupBy(c => new { c.BroadcastTypes, c.DigitalNumber })
                .Where(g => g.Count() > 1)
                .Select(g => (IEnumerable<ChannelInfo>)g.ToList())
                .ToList();
        }
    }
}
