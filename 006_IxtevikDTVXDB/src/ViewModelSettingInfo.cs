/*
 * Holds the view models' saved settings as one serializable object: window positions and sizes,
 * search conditions, list focus and sort choices, and assorted flags. ResetDB assigns the
 * defaults. DefaultedInfo calls it before deserialization fills the fields, so a field missing
 * from a stored file keeps the value set here. The company argument is not read, so every company
 * gets the same defaults.
 */
using System;
using System.Collections.Generic;
using System.Windows;

namespace Ixtevik.DTV_X.DB
{
    /// <summary>
    /// Settings of the view models (VMSettingInfo.db): window places, search conditions, list state.
    /// An empty Size means "not stored", uint.MaxValue as ContentIdForEdit means "no content is being edited".
    /// </summary>
    [Serializable]
    public class ViewModelSettingInfo : DefaultedInfo
    {
        public DateTime NearestReservationStartTime;
        public bool IsTopmost;
        public bool IsFirstLaunchApp;
        public bool IsFinishFirstSetting;
        public int AfterFinishFilePlayType;
        public int ForwardTimeSkipRange;
        public int BackwardTimeSkipRange;
        public int LastWindowMode;
        /// <summary>
        /// Point and Size are the WPF types from System.Windows, not the System.Drawing ones.
        /// </summary>
        public Point LastMainWindowPoint;
        public Size LastMainWindowSize;
        public int LastWindowState;
        public Point LastSubWindowPoint;
        public Size LastSubWindowSize;
        public Point LastPreferWindowPoint;
        public Point LastWritingWindowPoint;
        public Point LastEditWindowPoint;
        public Size LastEditWindowSize;
        public Dictionary<string, object> SearchContentsConditions;
        public Dictionary<string, object> SearchReservationConditions;
        public Dictionary<string, object> SearchProgramConditions;
        public bool ShowWritingProgress;
        public bool IsRPL1;
        public bool RemainWritingComplete;
        public uint ContentIdForEdit;
        public bool IsEditVolumePrior;
        public List<object> AutoRecordReserveConditions;
        public List<object> AutoRecordReserveTasks;
        public Dictionary<uint, DateTime> UserDeleteAutoRecordReserveProgramIdAndEndTimes;
        public List<object> RemoteRsvAssainTimeList;
        public List<object> DummySyncReservationInfos;
        public bool IsConfirmedPxDMSConfig;
        public bool IsLaunchedWithoutSDK;
        public uint FocusedContentIdOnContentsList;
        public int SelectedSortItemOnContentsList;
        public int SelectedSearchConditionOnContentsList;
        public uint FocusedReservationIdOnReservationList;
        public int SelectedSortItemOnReservationList;
        public int SelectedSearchConditionOnReservationList;
        public uint FocusedProgramIdOnProgramSearchList;
        public int SelectedSortItemOnProgramSearchList;
        public int SelectedSearchConditionOnProgramSearchList;
        public bool DisplayingWriteEndBalloon;
        public bool LnbSupportedFromCollaboApp;
        public bool LEDSupportedFromCollaboApp;
        public List<string> DetectedCaptureBoardList;

        /// <summary>
        /// Sets every field to its default.
        /// </summary>
        public override void ResetDB(Company company)
        {
            NearestReservationStartTime = DateTime.MinValue;
            IsTopmost = false;
            // This is the only flag that defaults to true, so a new or reset store reports a first
            // launch until the value is saved as false.
            IsFirstLaunchApp = true;
            IsFinishFirstSetting = false;
            AfterFinishFilePlayType = 0;
            ForwardTimeSkipRange = 0;
            BackwardTimeSkipRange = 0;
            LastWindowMode = 0;
            // new Point() is (0, 0), so an unsaved position cannot be told apart from a window
            // saved at the screen origin.
            LastMainWindowPoint = new Point();
            // new Size() would be 0 by 0, but Size.Empty has negative-infinity width and height
            // and reports IsEmpty, so callers can tell an unsaved size from a saved one.
            LastMainWindowSize = Size.Empty;
            LastWindowState = 0;
            LastSubWindowPoint = new Point();
            LastSubWindowSize = Size.Empty;
            LastPreferWindowPoint = new Point();
            LastWritingWindowPoint = new Point();
            LastEditWindowPoint = new Point();
            LastEditWindowSize = Size.Empty;
            // Each reset builds new collections, so no two instances share one and a freshly reset
            // object never holds a null collection.
            SearchContentsConditions = new Dictionary<string, object>();
            SearchReservationConditions = new Dictionary<string, object>();
            SearchProgramConditions = new Dictionary<string, object>();
            ShowWritingProgress = false;
            IsRPL1 = false;
            RemainWritingComplete = false;
            // This id defaults to uint.MaxValue, while the focused ids below default to 0.
            ContentIdForEdit = uint.MaxValue;
            IsEditVolumePrior = false;
            AutoRecordReserveConditions = new List<object>();
            AutoRecordReserveTasks = new List<object>();
            UserDeleteAutoRecordReserveProgramIdAndEndTimes = new Dictionary<uint, DateTime>();
            RemoteRsvAssainTimeList = new List<object>();
            DummySyncReservationInfos = new List<object>();
            IsConfirmedPxDMSConfig = false;
            IsLaunchedWithoutSDK = false;
            // The focus ids and the sort and search selections of all three lists start at 0.
            FocusedContentIdOnContentsList = 0;
            SelectedSortItemOnContentsList = 0;
            SelectedSearchConditionOnContentsList = 0;
            FocusedReservationIdOnReservationList = 0;
            SelectedSortItemOnReservationList = 0;
            SelectedSearchConditionOnReservationList = 0;
            FocusedProgramIdOnProgramSearchList = 0;
            SelectedSortItemOnProgramSearchList = 0;
            SelectedSearchConditionOnProgramSearchList = 0;
            DisplayingWriteEndBalloon = false;
            LnbSupportedFromCollaboApp = false;
            LEDSupportedFromCollaboApp = false;
            DetectedCaptureBoardList = new List<string>();
        }
    }
}
