/*
 * Builds the settings page for choosing which partitions hold recordings. ReadSettings merges the
 * partitions the setting model finds now with those already registered, and wraps each one in a
 * PartitionSelection whose check state starts from the registered list. Toggling a selection marks
 * the owning page as changed. WriteSettings stores the checked rows back as the registered list.
 * FirstPreferAutoRegisterPartitionIfNeed reads the settings when needed and checks the first row
 * if none is checked.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;

using Ixtevik.DigitalTV;
using Ixtevik.Tracer;

namespace Ixtevik.DTV_X.ViewModel
{
    /// <summary>
    /// 録画番組の保存先 (パーティション) の設定ページ
    /// </summary>
    public class PartitionPreferViewModel : PreferWorkspaceViewModel
    {
        /// <summary>
        /// 保存先の候補と、保存先にするか
        /// </summary>
        public class PartitionSelection : ViewModelBase
        {
            private readonly PartitionPreferViewModel m_owner;
            private bool m_isSelected;

            public PartitionSelection(PartitionPreferViewModel owner, PartitionInfo partitionInfo, bool isSelected)
            {
                m_owner = owner;
                PartitionInfo = partitionInfo;
                m_isSelected = isSelected;
            }

            public PartitionInfo PartitionInfo { get; private set; }

            public string Path
            {
                get { return PartitionInfo.Path; }
            }

            public bool IsSelected
            {
                get { return m_isSelected; }
                set
                {
                    if (m_isSelected == value)
                    {
                        return;
                    }
                    m_isSelected = value;
                    // Flags the owning page so the settings window can report unsaved edits; the
                    // early return above keeps a same-value set from flagging anything.
                    m_owner.IsSettingChanged = true;
                    OnPropertyChanged("IsSelected");
                }
            }
        }

        private const string _displayName = "録画番組の保存先";
        private const string _preface = "録画番組を保存するドライブを選んでください。";

        private static PartitionPreferViewModel _partitionPreferViewModel;

        /// <summary>
        /// Starts empty, which is how FirstPreferAutoRegisterPartitionIfNeed tells that no read has
        /// happened yet; ReadSettings replaces this collection rather than refilling it.
        /// </summary>
        private ObservableCollection<PartitionSelection> m_partitionList = new ObservableCollection<PartitionSelection>();

        private PartitionPreferViewModel()
        {
        }

        /// <summary>
        /// Created on first call and shared; the settings window's page list holds this same
        /// instance, so both see the same selections.
        /// </summary>
        public static PartitionPreferViewModel GetInstance()
        {
            if (_partitionPreferViewModel == null)
            {
                _partitionPreferViewModel = new PartitionPreferViewModel();
            }
            return _partitionPreferViewModel;
        }

        public override string DisplayName
        {
            get { return _displayName; }
        }

        public string Preface
        {
            get { return _preface; }
        }

        /// <summary>
        /// 保存先にできるパーティション
        /// </summary>
        public ObservableCollection<PartitionSelection> PartitionList
        {
            get { return m_partitionList; }
        }

        /// <summary>
        /// 初回設定の終わりに、保存先が一つも選ばれていなければ最初に見つかったパーティションを選ぶ
        /// </summary>
        public void FirstPreferAutoRegisterPartitionIfNeed()
        {
            // An empty list means this instance was never read, or no partition exists, so read
            // first; ReadDB also clears IsSettingChanged before the auto-selection below sets it
            // again.
            if (m_partitionList.Count == 0)
            {
                ReadDB();
            }
            if (m_partitionList.Any(partition => partition.IsSelected))
            {
                return;
            }
            PartitionSelection first = m_partitionList.FirstOrDefault();
            if (first == null)
            {
                AppTrace.Error("FirstPreferAutoRegisterPartitionIfNeed: 保存先にできるパーティションがない", CATEGORY);
                return;
            }
            AppTrace.Debug("保存先を自動登録: " + first.Path, CATEGORY);
            // Goes through the setter, so the page is flagged as changed; nothing here stores the
            // choice until WriteSettings runs.
            first.IsSelected = true;
        }

        protected override int ReadSettings()
        {
            // Null from either source is treated as an empty list, so a missing setting gives an
            // empty page instead of an exception.
            List<PartitionInfo> registered = AppSetting.PartitionList ?? new List<PartitionInfo>();
            List<PartitionInfo> candidates = AppSetting.SearchPartition() ?? new List<PartitionInfo>();
            // 登録済みで今は見つからないものも、外せるように一覧に残す
            candidates.AddRange(registered.Where(info => !candidates.Any(candidate => candidate.PartitionId == info.PartitionId)));

            // A row is checked when its PartitionId is among the registered ones; for example,
            // found {A,B} and registered {B,C} give rows A, B, C with B and C checked. The
            // property notification below makes the view rebind to the new collection.
            m_partitionList = new ObservableCollection<PartitionSelection>(candidates.Select(info =>
                new PartitionSelection(this, info, registered.Any(r => r.PartitionId == info.PartitionId))));
            OnPropertyChanged("PartitionList");
            return (int)Result.SUCCESS;
        }

        protected override int WriteSettings()
        {
            // Replaces the registered list with the checked rows in display order; if no row is
            // checked, an empty list is stored.
            AppSetting.PartitionList = m_partitionList.Where(partition => partition.IsSelected).Select(partition => partition.PartitionInfo).ToList();
            return (int)Result.SUCCESS;
        }
    }
}
