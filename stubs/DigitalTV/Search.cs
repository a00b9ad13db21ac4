// Stand-in for the receiver database's list search: applies SearchItem conditions and SortItem
// keys to the programmes and contents the simulated receiver holds.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Globalization;
using System.Linq;
using Ixtevik.DigitalTV.Type;

namespace Ixtevik.DigitalTV.Stub
{
    internal static class Search
    {
        /// <summary>
        /// Keeps the items that meet the conditions, then sorts them (by default by start time).
        /// Conditions are read left to right; each joins the result so far with its SearchLogic,
        /// and OpenBracket / CloseBracket items group the conditions between them.
        /// </summary>
        /// <param name="field">value of a search key for an item (null when the key does not apply)</param>
        public static List<T> Apply<T>(IEnumerable<T> items, Collection<SearchItem> searchItems, Collection<SortItem> sortItems,
            Func<T, SearchKey, object> field)
        {
            List<T> result = items.Where(item => searchItems == null || searchItems.Count == 0 || Matches(item, searchItems, field)).ToList();

            IEnumerable<SortItem> keys = (sortItems == null || sortItems.Count == 0)
                ? new SortItem[] { new SortItem { SearchKey = SearchKey.StartTime, OrderType = OrderType.Ascending } }
                : sortItems.Where(s => s.SearchKey != SearchKey.NotUse && s.OrderType != OrderType.NotUse);
            IOrderedEnumerable<T> ordered = null;
            foreach (SortItem key in keys)
            {
                SortItem k = key;
                Func<T, object> selector = item => field(item, k.SearchKey);
                if (ordered == null)
                {
                    ordered = k.OrderType == OrderType.Descending ? result.OrderByDescending(selector, ValueComparer.Instance) : result.OrderBy(selector, ValueComparer.Instance);
                }
                else
                {
                    ordered = k.OrderType == OrderType.Descending ? ordered.ThenByDescending(selector, ValueComparer.Instance) : ordered.ThenBy(selector, ValueComparer.Instance);
                }
            }
            return ordered == null ? result : ordered.ToList();
        }

        private static bool Matches<T>(T item, Collection<SearchItem> searchItems, Func<T, SearchKey, object> field)
        {
            int position = 0;
            return Group(item, searchItems, field, ref position);
        }

        private static bool Group<T>(T item, Collection<SearchItem> searchItems, Func<T, SearchKey, object> field, ref int position)
        {
            bool? result = null;
            while (position < searchItems.Count)
            {
                SearchItem condition = searchItems[position++];
                bool value;
                if (condition.ConditionType == ConditionType.CloseBracket)
                {
                    break;
                }
                else if (condition.ConditionType == ConditionType.OpenBracket)
                {
                    value = Group(item, searchItems, field, ref position);
                }
                else if (condition.ConditionType == ConditionType.NotUse || condition.SearchKey == SearchKey.NotUse)
                {
                    continue;
                }
                else if (condition.SearchKey == SearchKey.Genre && condition.Value is byte[] && ((byte[])condition.Value).Length == 2)
                {
                    // A genre with its subgenre: both codes, as a pair
                    byte[] pair = (byte[])condition.Value;
                    value = Equals(field(item, SearchKey.Genre), pair[0]) && Equals(field(item, SearchKey.Subgenre), pair[1]);
                }
                else
                {
                    value = Test(field(item, condition.SearchKey), condition);
                }

                if (result == null)
                {
                    result = value;
                }
                else if (condition.SearchLogic == SearchLogic.Or)
                {
                    result = result.Value || value;
                }
                else
                {
                    result = result.Value && value;
                }
            }
            return result ?? true;
        }

        private static bool Test(object actual, SearchItem condition)
        {
            switch (condition.ConditionType)
            {
                case ConditionType.IsNull:
                    return actual == null;
                case ConditionType.IsNotNull:
                    return actual != null;
                case ConditionType.Like:
                    return Like(actual, condition);
                case ConditionType.NotLike:
                    return !Like(actual, condition);
            }
            if (actual == null)
            {
                return false;
            }

            // A list value means "one of these".
            IEnumerable values = condition.Value as IEnumerable;
            if (values != null && !(condition.Value is string))
            {
                bool any = values.Cast<object>().Any(v => Compare(actual, v) == 0);
                return condition.ConditionType == ConditionType.NotEqual ? !any : any;
            }

            if (actual is BroadcastTypes && (condition.ConditionType == ConditionType.Equal || condition.ConditionType == ConditionType.NotEqual))
            {
                bool overlap = ((uint)(BroadcastTypes)actual & Convert.ToUInt32(condition.Value, CultureInfo.InvariantCulture)) != 0;
                return condition.ConditionType == ConditionType.Equal ? overlap : !overlap;
            }

            int order = Compare(actual, condition.Value);
            switch (condition.ConditionType)
            {
                case ConditionType.Equal:
                    return order == 0;
                case ConditionType.NotEqual:
                    return order != 0;
                case ConditionType.MoreThan:
                    return order > 0;
                case ConditionType.LessThan:
                    return order < 0;
                case ConditionType.OrMore:
                    return order >= 0;
                case ConditionType.OrLess:
                    return order <= 0;
                default:
                    return false;
            }
        }

        private static bool Like(object actual, SearchItem condition)
        {
            string text = actual as string;
            string pattern = Convert.ToString(condition.Value, CultureInfo.InvariantCulture);
            if (text == null || pattern == null)
            {
                return false;
            }
            StringComparison comparison = (condition.LikeCompareFlags & LikeCompareFlags.IgnoreCase) != 0
                ? StringComparison.OrdinalIgnoreCase : StringComparison.Ordinal;
            return text.IndexOf(pattern.Trim('%'), comparison) >= 0;
        }

        /// <summary>
        /// Compares the expected value converted to the type of the actual one
        /// </summary>
        private static int Compare(object actual, object expected)
        {
            if (expected == null)
            {
                return 1;
            }
            object converted;
            if (actual is DateTime || actual is TimeSpan || actual is string)
            {
                converted = expected;
            }
            else if (actual.GetType().IsEnum)
            {
                actual = Convert.ToInt64(actual, CultureInfo.InvariantCulture);
                converted = Convert.ToInt64(expected, CultureInfo.InvariantCulture);
            }
            else
            {
                converted = Convert.ChangeType(expected, actual.GetType(), CultureInfo.InvariantCulture);
            }
            return ValueComparer.Instance.Compare(actual, converted);
        }

        private class ValueComparer : IComparer<object>
        {
            public static readonly ValueComparer Instance = new ValueComparer();

            public int Compare(object x, object y)
            {
                if (x == null || y == null)
                {
                    return x == null ? (y == null ? 0 : -1) : 1;
                }
                string text = x as string;
                if (text != null)
                {
                    return string.CompareOrdinal(text, Convert.ToString(y, CultureInfo.InvariantCulture));
                }
                return ((IComparable)x).CompareTo(y);
            }
        }
    }
}
