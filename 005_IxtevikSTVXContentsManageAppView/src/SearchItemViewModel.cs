/*
 * Describes one entry in the program-search combo box: its kind, display name, search category and
 * the condition it applies. Kind and category come from the two nested enums. Every value is fixed
 * at construction, so a changed entry has to be replaced with a new instance.
 */
using Ixtevik.DTV_X.Types;
using Ixtevik.DTV_X.ViewModel;

namespace Ixtevik.STVXContentsManageApp.ViewModel
{
    #region SearchItemViewModel
    /// <summary>
    /// 番組検索コンボボックスの各アイテム
    /// </summary>
    public class SearchItemViewModel : ViewModel
    {
        public SearchComboboxItemType ItemType { get; private set; }
        public string Name { get; private set; }
        public ContentSearchType SearchType { get; private set; }
        public CommonSearchCondition SearchCondigion { get; private set; }
        /// <summary>
        /// True only for SearchItem and SearchItemInGroup, so separators and group titles are not
        /// selectable.
        /// </summary>
        public bool IsSelectable { get; private set; }
        /// <summary>
        /// A separator is created with only its kind, which gives it an empty name, the Other
        /// category and a null condition.
        /// </summary>
        public SearchItemViewModel(SearchComboboxItemType comboboxItemType, string name = "", ContentSearchType searchType = ContentSearchType.Other, CommonSearchCondition searchCondition = null)
        {
            ItemType = comboboxItemType;
            Name = name;
            SearchType = searchType;
            SearchCondigion = searchCondition;
            IsSelectable = (comboboxItemType == SearchComboboxItemType.SearchItem || comboboxItemType == SearchComboboxItemType.SearchItemInGroup);
        }

        public enum ContentSearchType : int
        {
            All,
            Preset,
            UserDefined,
            Detail,
            Other,
        }
        public enum SearchComboboxItemType
        {
            SearchItem,
            GroupTitle,
            SearchItemInGroup,
            Separator
        }
    }
    #endregion

}
