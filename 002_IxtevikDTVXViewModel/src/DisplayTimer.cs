/*
 * Holds the playback and recording positions of one tab as bindable properties, and raises a
 * change notification only when a value actually changes. Setting CurrentViewPosition also makes
 * the owning tab seek, while SetCurrentViewPosition updates the same field without seeking. When
 * AppConfig.CanRecordForeground is false, the recording start position is read from another tab
 * recording the same channel, and changes to it are announced on the main window's tab timer.
 */
using System.Windows;
using Ixtevik.Common;
using Ixtevik.DTV_X.Config;
using Ixtevik.Tracer;
using IxtevikSDK = Ixtevik.PxDTVSDK;

namespace Ixtevik.DTV_X.ViewModel
{
    public class DisplayTimer : WorkspaceViewModel
    {
        /// <summary>
        /// 録画の開始・停止のとき再生側に残すポーズ状態 (値は ViewModel.PauseState.Pause 以外)
        /// </summary>
        public enum PauseState
        {
            PAUSE_STATE_STOP = 0,
            PAUSE_STATE_REC_NOT_SET = 2,
        }

        private TabViewModel m_tabViewModel;
        /// <summary>
        /// All four positions start at the largest uint value, so the first assignment of any other
        /// value passes the equality check and raises a notification.
        /// </summary>
        private uint m_currentViewPosition = 0xFFFFFFFF;
        private uint m_programLength = 0xFFFFFFFF;
        private uint m_recStartPosition = 0xFFFFFFFF;
        private uint m_currentProgramPosition = 0xFFFFFFFF;


        public uint CurrentViewPosition
        {
            get { return m_currentViewPosition; }
            set
            {
                if (m_currentViewPosition == value) return;
                m_currentViewPosition = value;
                // The new position is pushed to the tab before bindings are notified, and the
                // early return on an equal value avoids a repeated seek.
                m_tabViewModel.SetSeekPosition(value);
                OnPropertyChanged("CurrentViewPosition");
            }
        }

        public uint ProgramLength
        {
            get { return m_programLength; }
            set
            {
                if (m_programLength == value) return;
                m_programLength = value;
                OnPropertyChanged("ProgramLength");
            }
        }

        public uint RecStartPosition
        {
            get
            {
                // Without foreground recording, a tab whose channel is already being recorded
                // shows that recording tab's start position instead of its own field. With no such
                // tab, its own value is returned.
                if (!AppConfig.CanRecordForeground)
                {
                    TabViewModel sameChannelRecordingTab = m_tabViewModel.FindSameChannelRecordingTab();
                    if (sameChannelRecordingTab != null)
                    {
                        return sameChannelRecordingTab.DisplayTimer.m_recStartPosition;
                    }
                }

                return m_recStartPosition;
            }
            set
            {
                if (m_recStartPosition == value) return;
                m_recStartPosition = value;

                if (AppConfig.CanRecordForeground)
                {
                    OnPropertyChanged("RecStartPosition");
                }
                else
                {
                    // The change is raised on the main window's tab timer instead of this one.
                    // Views bound there then re-read RecStartPosition, whose getter can return
                    // this recording tab's value.
                    m_tabViewModel.MainWindowViewModel.TabViewModel.DisplayTimer.OnPropertyChanged("RecStartPosition");
                }
            }
        }

        public uint CurrentProgramPosition
        {
            get { return m_currentProgramPosition; }
            set
            {
                if (m_currentProgramPosition == value) return;
                m_currentProgramPosition = value;
                OnPropertyChanged("CurrentProgramPosition");
            }
        }

        public uint TabId
        {
            get { return m_tabViewModel.TabId; }
        }

        public DisplayTimer(TabViewModel tab)
        {
            m_tabViewModel = tab;
        }
        
        /// <summary>
        /// Updates and notifies like the CurrentViewPosition setter, but never calls
        /// SetSeekPosition on the tab.
        /// </summary>
        public void SetCurrentViewPosition(uint position)
        {
            if (m_currentViewPosition == position) return;
            m_currentViewPosition = position;
            OnPropertyChanged("CurrentViewPosition");
        }
        
    }
}
