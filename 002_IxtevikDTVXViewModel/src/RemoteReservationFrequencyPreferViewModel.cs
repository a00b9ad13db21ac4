/*
 * Edits how often the remote reservation connection runs: not at all, at a fixed interval in
 * minutes, or at up to three hours of the day. ReadSettings maps the parameter's Enable and
 * AccessMode onto ConnectionFrequencySetting, snaps the interval to an allowed value, and loads
 * the three hours from the application database. WriteSettings loads the same parameter, has
 * RefreshICommandParameter rewrite it from the fields, and stores it back. Both do nothing and
 * report success when AppConfig.IsIEPG is false. Property setters flag IsSettingChanged only on
 * real changes, and ActiveWorkspace refreshes AppSetting before the base activation runs.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Ixtevik.DTV_X.Config;
using Ixtevik.DigitalTV;
using Ixtevik.Tracer;
using Ixtevik.DTV_X.DB;
using Ixtevik.DigitalTV.Type;
using Ixtevik.DTV_X.Model;
using System.Collections.ObjectModel;

namespace Ixtevik.DTV_X.ViewModel
{
   /// <summary>
   /// リモート予約接続頻度サブワークスペースのViewModelクラス
   /// </summary>
    public class RemoteReservationFrequencyPreferViewModel : PreferWorkspaceViewModel
    {
        private const string _displayName = "接続頻度";
        /// <summary>
        /// The two prefaces differ only in whether shutdown is listed among the states the machine
        /// resumes from. Preface picks one by AppConfig.IsPelvitiaDest.
        /// </summary>
        private const string _prefaceForPelvitia = "Gガイド.テレビ王国のサーバーに接続するタイミングを設定します。\n[一定時間毎に接続する][指定時刻に接続する]にすると、サーバーへの接続時にWindowsがスリープ／休止状態／シャットダウンから復帰します。";
        private const string _preface = "Gガイド.テレビ王国のサーバーに接続するタイミングを設定します。\n[一定時間毎に接続する][指定時刻に接続する]にすると、サーバーへの接続時にWindowsがスリープ／休止状態から復帰します。";

        /// <summary>
        /// インスタンス
        /// </summary>
        private static RemoteReservationFrequencyPreferViewModel _remoteReservationFrequencyPreferViewModel;


        /// <summary>
        /// 接続頻度設定
        /// </summary>
        private ConnectionFreguencyState m_connectionFrequencySetting;

        /// <summary>
        /// 一定時間毎の間隔時間
        /// </summary>
        private uint m_regularDuration = 30;


        /// <summary>
        /// These hold the hour of the day for each of the three connection times. UInt32.MaxValue
        /// means the slot is unused, and that slot is skipped when the time list is built.
        /// </summary>
        private uint m_assignedTime1 = UInt32.MaxValue;
        private uint m_assignedTime2 = UInt32.MaxValue;
        private uint m_assignedTime3 = UInt32.MaxValue;

        private RemoteReservationFrequencyPreferViewModel()
        {
        }
        /// <summary>
        /// インスタンスの取得
        /// </summary>
        /// <returns></returns>
        public static RemoteReservationFrequencyPreferViewModel GetInstance()
        {
            if (_remoteReservationFrequencyPreferViewModel == null)
            {
                _remoteReservationFrequencyPreferViewModel = new RemoteReservationFrequencyPreferViewModel();
            }
            return _remoteReservationFrequencyPreferViewModel;
        }

        /// <summary>
        /// サブワークスペース名
        /// </summary>
        public override string DisplayName
        {
            get
            {
                return _displayName;
            }
        }

        /// <summary>
        /// 概要
        /// </summary>
        public string Preface
        {
            get 
            {
                if (AppConfig.IsPelvitiaDest == true)
                {
                    return _prefaceForPelvitia;
                }
                else
                {
                    return _preface;
                }
            }
        }

        /// <summary>
        /// ワークスペース
        /// </summary>
        public WorkspaceViewModel Workspace
        {
            get
            {
                return _remoteReservationFrequencyPreferViewModel;
            }
        }

        /// <summary>
        /// 接続頻度設定
        /// </summary>
        public ConnectionFreguencyState ConnectionFrequencySetting
        {
            get
            {
                return m_connectionFrequencySetting;
            }
            set
            {
                // Only a real change flags IsSettingChanged, and unlike the other setters this one
                // raises no notification.
                if (m_connectionFrequencySetting != value)
                {
                    m_connectionFrequencySetting = value;
                    IsSettingChanged = true;
                }
            }
        }

        /// <summary>
        /// 一定時間毎の間隔時間 
        /// </summary>
        public uint RegularDuration
        {
            get
            {
                return m_regularDuration;
            }
            set
            {
                // Example: setting 60 when the value is 30 stores 60, marks the page as changed
                // and notifies; setting 30 when it is already 30 does nothing.
                if (m_regularDuration != value)
                {
                    m_regularDuration = value;
                    IsSettingChanged = true;
                    OnPropertyChanged("RegularDuration");
                }
            }
        }

        /// <summary>
        /// 指定時刻1 
        /// </summary>
        public uint AssignedTime1
        {
            get
            {
                return m_assignedTime1;
            }
            set
            {
                // Each time slot follows the same pattern: an equal value neither flags a change
                // nor notifies, so assigning UInt32.MaxValue to an unused slot does nothing.
                if (m_assignedTime1 != value)
                {
                    m_assignedTime1 = value;
                    IsSettingChanged = true;
                    OnPropertyChanged("AssignedTime1");
                }
            }
        }

        /// <summary>
        /// 指定時刻2
        /// </summary>
        public uint AssignedTime2
        {
            get
            {
                return m_assignedTime2;
            }
            set
            {
                if (m_assignedTime2 != value)
                {
                    m_assignedTime2 = value;
                    IsSettingChanged = true;
                    OnPropertyChanged("AssignedTime2");
                }
            }
        }

        /// <summary>
        /// 指定時刻3
        /// </summary>
        public uint AssignedTime3
        {
            get
            {
                return m_assignedTime3;
            }
            set
            {
                if (m_assignedTime3 != value)
                {
                    m_assignedTime3 = value;
                    IsSettingChanged = true;
                    OnPropertyChanged("AssignedTime3");
                }
            }
        }

        /// <summary>
        /// 接続頻度設定関連メンバ値を、SDKに登録する
        /// </summary>
        /// <returns>情報取得結果</returns>
        protected override int WriteSettings()
        {
            AppTrace.Debug("Enter WriteSettings", "[Setting] [RemoteReservation]");
            // アプリDB値を変更するが、遠隔予約Configを呼び出さない限り、即時は反映されない。

            if (AppConfig.IsIEPG == false)
            {
                // When the flag is off nothing is written, and 0 still reports success.
                AppTrace.Debug("WriteSettings : AppConfig.IsIEPG == false", "[Setting] [RemoteReservation]");
                return 0;
            }

            //***** ICommandOAPUDefineSetting Load
            ICommandParameter icparam = null;
            // The current parameter is loaded first, so fields that RefreshICommandParameter
            // leaves alone keep their stored values. For example, the interval is left as stored
            // in the time-of-day case.
            AppSetting.GetICommandParameter(out icparam);
            if (icparam == null)
            {
                AppTrace.Error("WriteSettings : icparam == null", "[Setting] [RemoteReservation]");
                return 1;
            }
            AppTrace.Debug("WriteSettings : m_connectionFrequencySetting = " + this.m_connectionFrequencySetting, "[Setting] [RemoteReservation]");

            // The loaded parameter is rewritten from this page's fields before it is stored back.
            RefreshICommandParameter(ref icparam);


            //*****  ICommandOAPUDefineSetting Save
            AppSetting.SetICommandParameter(icparam);


            AppTrace.Debug("Exit WriteSettings", "[Setting] [RemoteReservation]");
            return 0;
        }

        /// <summary>
        /// 遠隔予約Configより取得した、
        /// 接続頻度設定値から
        /// SDKに保持したDB値を取得して設定値群を作成し、
        /// 設定値群から画面までの情報表示
        /// </summary>
        protected override int ReadSettings()
        {
            // The same flag gates reading. When it is off, the fields keep their previous values
            // and no notification is raised.
            if (AppConfig.IsIEPG == false)
            {
                AppTrace.Debug("ReadSettings : AppConfig.IsIEPG == false", "[Setting] [RemoteReservation]");
                return 0;
            }

            ICommandParameter icparam = null;
            AppSetting.GetICommandParameter(out icparam);
            if (icparam == null)
            {
                AppTrace.Error("ReadSetting : ICommandParameter = null", "[Setting] [RemoteReservation]");
                return 1;
            }

            // Enabled with Interval gives RegularDuration, and Interval while disabled gives
            // NoConnection. Any other mode gives AssignedTime whether or not it is enabled, so a
            // time-of-day setting with no used slots still shows as AssignedTime.
            if (true == icparam.Enable)
            {
                // 一定時間毎
                if (icparam.AccessMode == ICommandAccessMode.Interval)
                {
                    m_connectionFrequencySetting = ConnectionFreguencyState.RegularDuration;
                }
                else    // AccessMode == ICommandAccessMode.TimeSet
                {
                    m_connectionFrequencySetting = ConnectionFreguencyState.AssignedTime;
                }
            }
            else
            {
                // 一定時間毎             
                if (icparam.AccessMode == ICommandAccessMode.Interval)
                {
                    m_connectionFrequencySetting = ConnectionFreguencyState.NoConnection;
                }
                else    // AccessMode == ICommandAccessMode.TimeSet
                {
                    m_connectionFrequencySetting = ConnectionFreguencyState.AssignedTime;
                }
            }

            // 一定時間毎は間隔
            uint interval = (uint)icparam.IntervalSpan.TotalMinutes;
            // The cast truncates TotalMinutes, and the result is checked against the allowed
            // intervals; anything else falls back to 30. Example: 180 minutes stays 180, while 90
            // minutes, or 45.5 truncated to 45, becomes 30.
            switch (interval)
            {
                case 30:
                case 60:
                case 180:
                case 360:
                case 720:
                case 1440:
                    m_regularDuration = interval;
                    break;
                default:
                    m_regularDuration = 30;
                    break;
            }
                // The hours come from the application database, not from the parameter's time
                // list. The list only stops the load when it is null, and its count is used for
                // logging.
                GetAssignedTimefromDB(icparam.TimeSetTimeList);
                // All five bound properties are notified, because the fields above were set
                // directly and did not go through their setters.
                OnPropertyChangedReadSettings();
            return 0;
        }

        private void GetAssignedTimefromDB(Collection<TimeSpan> timeSetTimeList)
        {
            // A null time list returns early and leaves the three hours unchanged.
            if (timeSetTimeList == null)
            {
                AppTrace.Debug("SetAssignedTime : timeSetTimeList == null", CATEGORY);
                return;
            }
            AppTrace.Debug("Enter SetAssignedTime : timeSetTimeList.Count = " + timeSetTimeList.Count, CATEGORY);

            // ***   アプリDBから設定値を取得
            object[] dbParams = new object[1];
            // This reads the single value saved by RefreshICommandParameter, which is the list of
            // three hours stored as objects.
            int intResult = DBManager.GetInstance().GetValue(DBInfo.ViewModelSettingInfo, 0, Record.RemoteRsvAssainTimeList, ref dbParams);

            if (intResult != 0)
            {
                AppTrace.Debug("Exit SetAssignedTime : DB値取得失敗", CATEGORY);
                return;
            }

            // The stored value is treated as a List of boxed uint values, in the form
            // RefreshICommandParameter writes, and each element is unboxed with a uint cast.
            List<object> dbList = (List<Object>)dbParams[0];

            // 有効なDB値の数をカウント
            List<uint> assignedTimeList = new List<uint>();
            int validvaluecount = 0;

            if (dbList != null)
            {
                foreach (object obj in dbList)
                {
                    uint tmpAssignedTime = (uint)obj;
                    assignedTimeList.Add(tmpAssignedTime);
                    // UInt32.MaxValue marks an unused slot, so only other values count as valid.
                    // Example: a stored list of 7, MaxValue, 19 gives a count of 2, which is
                    // compared with the time list's count only for logging.
                    if (tmpAssignedTime != UInt32.MaxValue)
                    {
                        validvaluecount++;
                    }
                }


                if (timeSetTimeList.Count == validvaluecount)
                {
                    AppTrace.Debug("SetAssignedTime : アプリDBとSDKで有効値一致 DBvalidvaluecount = " + validvaluecount, CATEGORY);
                }
                else
                {
                    AppTrace.Debug("SetAssignedTime : アプリDBとSDKで有効値不一致 DBvalidvaluecount = " + validvaluecount, CATEGORY);
                }
            }
            else
            {
                // With no stored list, all three slots become unused.
                for (int i = 0; i < 3; i++)
                {
                    assignedTimeList.Add(UInt32.MaxValue);
                }
            }

            // ***   メンバ変数に設定
            if (assignedTimeList.Count != 3)
            {
                // A stored list of any length other than three resets all slots to unused rather
                // than filling some of them.
                this.m_assignedTime1 = UInt32.MaxValue;
                this.m_assignedTime2 = UInt32.MaxValue;
                this.m_assignedTime3 = UInt32.MaxValue;
                AppTrace.Debug("Exit SetAssignedTime : assignedTimeセット失敗", CATEGORY);
                return;
            }

            // Slots are filled by position, so an unused middle slot stays unused. For example, 7,
            // MaxValue, 19 fills slots 1 and 3.
            this.m_assignedTime1 = assignedTimeList[0];
            this.m_assignedTime2 = assignedTimeList[1];
            this.m_assignedTime3 = assignedTimeList[2];

            AppTrace.Debug("Exit SetAssignedTime : 指定時間1 = " + m_assignedTime1 + " , 指定時間2 = " + m_assignedTime2 + " , 指定時間3 = " + m_assignedTime3, CATEGORY);
        }

        /// <summary>
        /// 初期化もしくは取得に対する通知を行う
        /// </summary>
        private void OnPropertyChangedReadSettings()
        {
            this.OnPropertyChanged("ConnectionFrequencySetting");
            this.OnPropertyChanged("RegularDuration");
            this.OnPropertyChanged("AssignedTime1");
            this.OnPropertyChanged("AssignedTime2");
            this.OnPropertyChanged("AssignedTime3");
        }

        /// <summary>
        /// ユーザーインターフェースから取得したメンバー値をSDK登録用パラメータに格納する
        /// </summary>
        /// <param name="icparam">遠隔予約設定パラメータ</param>
        /// <returns>結果</returns>
        public int RefreshICommandParameter(ref ICommandParameter icparam)
        {
            AppTrace.Debug("Enter RefreshICommandParameter", "[Setting] [RemoteReservation]");
            //***** ICommandOAPUDefineSetting Load
            if (icparam == null)
            {
                AppTrace.Warn("RefreshICommandParameter :icparam == null", "[Setting] [RemoteReservation]");
                return 1;
            }

            // Each case sets only the fields its mode needs and leaves the rest of the loaded
            // parameter as it was.
            switch (m_connectionFrequencySetting)
            {
                case ConnectionFreguencyState.NoConnection:
                    // The interval and the time list are left as loaded.
                    icparam.Enable = false;
                    icparam.AccessMode = ICommandAccessMode.Interval;   // どっちでもよい
                    AppTrace.Debug("RefreshICommandParameter : Enable = " + icparam.Enable + " , AccessMode = " + icparam.AccessMode, "[Setting] [RemoteReservation]");
                    break;
                case ConnectionFreguencyState.RegularDuration:
                    // 一定時間Ver
                    icparam.Enable = true;
                    icparam.AccessMode = ICommandAccessMode.Interval;
                    // Minutes become a TimeSpan, so 180 gives 03:00:00. ReadSettings reads it back
                    // through TotalMinutes.
                    icparam.IntervalSpan = new TimeSpan(0, (int)m_regularDuration, 0);
                    AppTrace.Debug("RefreshICommandParameter : Enable = " + icparam.Enable + " , AccessMode = " + icparam.AccessMode + " , IntervalSpan = " + icparam.IntervalSpan, "[Setting] [RemoteReservation]");
                    break;
                case ConnectionFreguencyState.AssignedTime:
                    // 指定時刻Ver
                    icparam.AccessMode = ICommandAccessMode.TimeSet;

                    //  UserInterfaceで入力された時間をtimeSetTimeListに格納
                    Collection<TimeSpan> timeSetTimeList = icparam.TimeSetTimeList;
                    // The list is cleared first, so it ends up with at most three entries, one per
                    // used slot in slot order. That is why Enable below is true for one to three
                    // used slots and false when none is used.
                    timeSetTimeList.Clear();
                    if (m_assignedTime1 != UInt32.MaxValue)
                    {
                        // The slot value is taken as an hour of the day, so 7 becomes 07:00:00.
                        TimeSpan timeOftheDay = new TimeSpan((int)m_assignedTime1, 0, 0);
                        timeSetTimeList.Add(timeOftheDay);
                    }
                    if (m_assignedTime2 != UInt32.MaxValue)
                    {
                        TimeSpan timeOftheDay = new TimeSpan((int)m_assignedTime2, 0, 0);
                        timeSetTimeList.Add(timeOftheDay);
                    }
                    if (m_assignedTime3 != UInt32.MaxValue)
                    {
                        TimeSpan timeOftheDay = new TimeSpan((int)m_assignedTime3, 0, 0);
                        timeSetTimeList.Add(timeOftheDay);
                    }
                    //***** m_assignedTimeをアプリDBに登録
                    List<object> settingValueList = new List<object>();       // 各DB値
                    // All three slots are saved, unused ones included, so GetAssignedTimefromDB
                    // finds exactly three values and can restore them by position.
                    settingValueList.Add(m_assignedTime1);
                    settingValueList.Add(m_assignedTime2);
                    settingValueList.Add(m_assignedTime3);
                    object[] dbParams = new object[1];
                    dbParams[0] = settingValueList;
                    int intResult = DBManager.GetInstance().SetValue(DBInfo.ViewModelSettingInfo, 0, Record.RemoteRsvAssainTimeList, dbParams);
                    // A failed save is only logged; the parameter is still updated and 0 is
                    // returned.
                    if (intResult != 0)
                    {
                        AppTrace.Debug("RefreshICommandParameter : 指定時間をアプリDBに保存失敗 = " + intResult, "[Setting] [RemoteReservation]");
                    }

                    // 入力された時間が1,2,3個の時はEnable=true、0 or4つ以上はfalse
                    icparam.Enable = (timeSetTimeList.Count > 0 && timeSetTimeList.Count < 4) ? true : false;
                    AppTrace.Debug("RefreshICommandParameter : Enable = " + icparam.Enable + " , AccessMode = " + icparam.AccessMode + " , timeSetTimeList.Count = " + timeSetTimeList.Count, "[Setting] [RemoteReservation]");
                    break;
                default :
                    AppTrace.Debug("Exit RefreshICommandParameter : 不正な値", "[Setting] [RemoteReservation]");
                    // An unrecognized state leaves icparam unchanged and returns 16, while a null
                    // parameter returns 1.
                    return 16;
            }

            AppTrace.Debug("Exit RefreshICommandParameter", "[Setting] [RemoteReservation]");
            return 0;
        }

        /// <summary>
        /// サブワークスペースがアクティブになったときに呼び出す。
        /// </summary>
        /// <param name="oldSubWorkspace">切り替え前のサブワークスペース</param>
        public override void ActiveWorkspace(PreferWorkspaceViewModel oldSubWorkspace)
        {
            // AppSetting is reassigned before the base activation, so ReadSettings and
            // WriteSettings, which both use it, work on the object LayerManager currently
            // provides.
            this.AppSetting = LayerManager.GetInstance().IAppSetting;

            base.ActiveWorkspace(oldSubWorkspace);
        }

        /// <summary>
        /// 接続頻度設定用
        /// </summary>
        public enum ConnectionFreguencyState : int
        {
            /// <summary>
            /// 常時接続しない
            /// </summary>
            NoConnection = 0,

            /// <summary>
            /// 一定時間毎
            /// </summary>
            RegularDuration = 1,

            /// <summary>
            /// 指定時刻
            /// </summary>
            AssignedTime = 2,
        }
    }
}
