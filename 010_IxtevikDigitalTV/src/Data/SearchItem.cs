using System;
using Ixtevik.DigitalTV.Type;

namespace Ixtevik.DigitalTV
{
    /// <summary>
    /// One condition of a list search: SearchKey ConditionType Value, joined to the previous
    /// condition by SearchLogic
    /// </summary>
    public class SearchItem
    {
        public SearchLogic SearchLogic { get; set; }

        public SearchKey SearchKey { get; set; }

        public ConditionType ConditionType { get; set; }

        public object Value { get; set; }

        /// <summary>
        /// Comparison flags of Like / NotLike
        /// </summary>
        public LikeCompareFlags LikeCompareFlags { get; set; }
    }

    /// <summary>
    /// One sort key of a list search
    /// </summary>
    public class SortItem
    {
        public SearchKey SearchKey { get; set; }

        public OrderType OrderType { get; set; }
    }
}
