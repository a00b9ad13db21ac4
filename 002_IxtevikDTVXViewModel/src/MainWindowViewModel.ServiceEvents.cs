/*
 * Turns events from the TV device layer into view-model state changes, and answers whether the app
 * may go to standby or reboot. Event handlers read typed values from the args list, check
 * `LayerManager` state under the shared `s_syncModel` lock, and then either raise a one-shot
 * property notification or pass UI work to the WPF dispatcher. Newly detected channels are
 * collected under `m_appearedChannelServiceListsLocker` and handled by a timer callback once
 * detections stop arriving. The user is then asked about adding them as favourites. Storage and
 * device-removal handlers compare the current state with stored flags, so a message appears only
 * when the state changes.
 */
using Ixtevik.Common;
using Ixtevik.DigitalTV;
using Ixtevik.DTV_X.Model;
using Ixtevik.Tracer;
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Threading;
using Ixtevik.DTV_X.Types;
using System.Collections.ObjectModel;

namespace Ixtevik.DTV_X.ViewModel
{
    /// <summary>
    /// MainWindowViewModel
    /// </summary>
    public partial class MainWindowViewModel : WorkspaceViewModel
    {
        /// <summary>
        /// 2本同時録画の予約があるかどうかを調べる
        /// </summary>
        /// <param name="reservationId"></param>
        /// <returns></returns>
        private bool HaveSimultaneousRecordingReservation(uint reservationId)
        {
            // Stays false if the reservation lookup fails, if the list lookup fails, or if fewer
            // than two reservations fall in the window.
            bool rtVal = false;


            // Half-width of the search window: 5000 s is 83 min 20 s, so the window spans 10000 s
            // centred on the reservation's start time.
            TimeSpan DIFF = TimeSpan.FromSeconds(5000);
            ReservationInfoEx reservationInfo = null;
            // `reservationInfo` is read only after a successful result, so its `StartTime` is used
            // only when the lookup succeeded.
            int rt = LayerManager.GetInstance().IReserve.GetReservationInfo(reservationId, out reservationInfo);
            if (PixResult.IsSuccess(rt))
            {
                List<ReservationInfoEx> reservationList = null;
                // The window is start−DIFF to start+DIFF. For a start at 20:00:00 this is 18:36:40
                // to 21:23:20.
                rt = LayerManager.GetInstance().IReserve.GetReservationList(reservationInfo.StartTime - DIFF, reservationInfo.StartTime + DIFF, out reservationList);

                // Two or more reservations in the window count as simultaneous recording. The
                // count check runs only after success, so `reservationList` is not read on
                // failure.
                if (PixResult.IsSuccess(rt) && reservationList.Count >= 2)
                {
                    rtVal = true;
                }


            }
            return rtVal;
        }

        /// <summary>
        /// 予約実行準備イベント
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="args"></param>
        private void EventDispatcher_PrepareReservation(object sender, ReadOnlyCollection<object> args)
        {
            // `args` holds boxed values. Unboxing to `uint` needs the boxed value to be exactly
            // `uint`, or the cast throws. Index 0 is the device, index 1 the reservation.
            uint reserveDeviceId = (uint)args[0];
            uint reservationId = (uint)args[1];
            AppTrace.Debug($"Enter EventDispatcher_PrepareReservation:deviceId={reserveDeviceId}, reservationId{reservationId}", CATEGORY);

            TabViewModel sameDeviceIdTabViewModel = null;
            // Finds the first tab whose view/record/play device matches the reservation's device.
            // The loop stops at the first match, so later tabs with the same id are ignored.
            foreach (var tabViewModel in TabViewModels)
            {
                AppTrace.Debug($"EventDispatcher_PrepareReservation:SeekSameDeviceIdTab TabId={tabViewModel.TabId}, State={tabViewModel.TabViewModelState}, ViewRecPlayerDeviceId={tabViewModel.ViewRecPlayViewModelDeviceId}, FilePlayerDeviceId={tabViewModel.FilePlayViewModelDeviceId}", CATEGORY);
                uint deviceId = tabViewModel.ViewRecPlayViewModelDeviceId;
                // `uint.MaxValue` is excluded as a tab device id, so a reserve device id equal to
                // it can never match a tab.
                if (reserveDeviceId == deviceId && deviceId != uint.MaxValue)
                {
                    sameDeviceIdTabViewModel = tabViewModel;
                    break;
                }
            }

            if (sameDeviceIdTabViewModel != null)
            {
                AppTrace.Debug($"EventDispatcher_PrepareReservation:sameDeviceIdTabViewModel TabId={sameDeviceIdTabViewModel.TabId}, State={sameDeviceIdTabViewModel.TabViewModelState}, ViewRecPlayerDeviceId={sameDeviceIdTabViewModel.ViewRecPlayViewModelDeviceId}, FilePlayerDeviceId={sameDeviceIdTabViewModel.FilePlayViewModelDeviceId}", CATEGORY);
                // 同時録画有無のチェックを先に行い、タブの PrepareReservation を呼ぶ
                // （内部でネットチューナ状態が変わるので、ネットチューナ状態が変わる前に確認しておく）
                if (!HaveSimultaneousRecordingReservation(reservationId))
                {
                    // Runs only when no other reservation is near the same start time. With two or
                    // more nearby reservations, the tab keeps its current preview device.
                    sameDeviceIdTabViewModel.ChangePreviewDevice(reservationId);
                }
                else
                {
                    AppTrace.Debug($"Skip ChangePreviewDevice, Have simultaneous recording reservation.", CATEGORY);
                }
            }
            else
            {
                AppTrace.Debug("EventDispatcher_PrepareReservation:sameDeviceIdTabViewModel == null", CATEGORY);
            }

            // Exactly one tab ends up receiving the reservation: the matched tab, or a new one
            // created below.
            TabViewModel tabViewModelForReservation = null;
            if (sameDeviceIdTabViewModel == null)
            {
                // A new tab is made only when no existing tab uses the device. It is added under
                // `s_syncModel` because other threads also change `m_tabViewModels` under that
                // lock.
                tabViewModelForReservation = new TabViewModel(this, m_applicationMode);
                lock (s_syncModel)
                {
                    m_tabViewModels.Add(tabViewModelForReservation);
                    AppTrace.Debug($"EventDispatcher_PrepareReservation: m_tabViewModels.Add, Count=" + m_tabViewModels.Count, CATEGORY);
                }
                // The new tab becomes the current `TabViewModel` only if none is selected. An
                // existing selection is left unchanged.
                if (TabViewModel == null)
                {
                    TabViewModel = tabViewModelForReservation;
                }
            }
            else
            {
                tabViewModelForReservation = sameDeviceIdTabViewModel;
            }

            AppTrace.Debug($"EventDispatcher_PrepareReservation:tabViewModelForReservation TabId={tabViewModelForReservation.TabId}, State={tabViewModelForReservation.TabViewModelState}, ViewRecPlayerDeviceId={tabViewModelForReservation.ViewRecPlayViewModelDeviceId}, FilePlayerDeviceId={tabViewModelForReservation.FilePlayViewModelDeviceId}", CATEGORY);
            AppTrace.Debug($"EventDispatcher_PrepareReservation: Wait for VideoWindowHandle != null", CATEGORY);
            // Polls every 100 ms, up to 100 times, so this thread blocks for about 10 s at most.
            // The handle comes from the current `TabViewModel` property's screen, not from
            // `tabViewModelForReservation`.
            IntPtr videoWindowHandle = IntPtr.Zero;
            for (int i = 0; i < 100; i++)
            {
                videoWindowHandle = TabViewModel.ScreenViewModel.VideoWindowHandle;
                // The loop breaks on the first non-zero handle. In the log, i is the number of
                // waits already done, e.g. i:0 means the handle was ready at once.
                if(videoWindowHandle != IntPtr.Zero)
                {
                    AppTrace.Debug($"EventDispatcher_PrepareReservation: Wait for VideoWindowHandle != null break, i:"+i, CATEGORY);
                    break;
                }
                AppTrace.Debug($"EventDispatcher_PrepareReservation: Wait for VideoWindowHandle != null wait, i:" + i, CATEGORY);
                Thread.Sleep(100);
            }
            // After all 100 attempts return zero, the reservation is never prepared and the method
            // returns without starting the UI task.
            if (videoWindowHandle == IntPtr.Zero)
            {
                AppTrace.Debug($"videoWindowHandleなし", CATEGORY);
                return;
            }

            // The handler returns without waiting. A pool task then blocks on `Dispatcher.Invoke`,
            // so `PrepareReservation` always runs on the UI thread with the handle found above.
            Task.Factory.StartNew(() =>
            {
                Application.Current.Dispatcher.Invoke(() =>
                {
                    AppTrace.Debug("Enter EventDispatcher_PrepareReservation(Main thread)", "[VM:Event]");
                    try
                    {
                        // A non-zero return is only logged. The tab stays in the collection and
                        // the current tab is not reverted.
                        int ret = tabViewModelForReservation.PrepareReservation(reserveDeviceId, reservationId, videoWindowHandle);
                        if (ret != 0)
                        {
                            AppTrace.Debug($"予約実行準備失敗: error = {ret}", CATEGORY);
                        }
                    }
                    catch (Exception e)
                    {
                        AppTrace.Error($"予約実行準備失敗: exception = {e.ToString()}", CATEGORY);
                        // The rethrow leaves `Dispatcher.Invoke` and ends the started task with
                        // that exception. Nothing in this method waits on that task.
                        throw;
                    }
                    AppTrace.Debug("Exit EventDispatcher_PrepareReservation(Main thread)", "[VM:Event]");
                });
            });
            AppTrace.Debug($"Exit EventDispatcher_PrepareReservation:deviceId={reserveDeviceId}, reservationId{reservationId}", CATEGORY);
        }


        /// <summary>
        /// 新着メールイベント
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="args"></param>
        private void EventDispatcher_NewMail(object sender, ReadOnlyCollection<object> args)
        {
            // Only the mail id is read, and it is used for logging only.
            uint newMailId = (uint)args[0];
            AppTrace.Debug($"EventDispatcher_NewMail : mailID ={newMailId}", "[VM:Event]");

            // The flag is pulsed: bindings see true when the notification is raised. It is then
            // reset to false without a notification, so the next mail again produces a
            // true-to-true change that listeners observe.
            IsNewMail = true;
            NotifyPropertyChanged("IsNewMail");

            IsNewMail = false;
        }

        /// <summary>
        /// チューニング全更新イベント
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="args"></param>
        private void EventDispatcher_ServiceUpdate(object sender, ReadOnlyCollection<object> args)
        {
            // Unboxed as `ChannelInfo`; only its `ServiceId` is used here, for the log.
            ChannelInfo ch = (ChannelInfo)args[0];
            AppTrace.Debug($"EventDispatcher_ServiceUpdate : ChannelInfo.ServiceId ={ch.ServiceId}", "[VM:Event]");

            // Defaults to false, so nothing is signalled unless the SDK is running and the setting
            // allows it.
            bool isFrequencyAutoTuningPermission = false;
            //SDK 初期化済みなら
            lock (s_syncModel)
            {
                // An early return inside `lock` still releases the lock. In that case
                // `IsUnreadReceiverMessage` is not touched at all.
                if (!LayerManager.GetInstance().IsSdkInitialized)
                {
                    return;
                }

                //周波数自動更新許可フラグを確認し
                isFrequencyAutoTuningPermission = LayerManager.GetInstance().IAppSetting.IsFrequencyAutoTuningPermission;
                AppTrace.Debug("EventDispatcher_ServiceUpdate : IsFrequencyAutoTuningPermission =" + isFrequencyAutoTuningPermission, "[VM:Event]");
            }

            // Signals the receiver-message indicator only when automatic frequency tuning is
            // permitted. Either way, the flag is false when the method ends.
            if (isFrequencyAutoTuningPermission)
            {
                IsUnreadReceiverMessage = true;
                NotifyPropertyChanged("IsUnreadReceiverMessage");
            }
            // The reset has no notification, so the UI keeps the value it was last told until the
            // next pulse.
            IsUnreadReceiverMessage = false;
        }

        /// <summary>
        /// 今回新規検知したスキャンリストAPIを呼び出す
        /// </summary>
        /// <param name="param"></param>
        private void ServiceAppearedCallback(object param)
        {
            // Copies the pending ids into a new set while holding the lock.
            // `RegisterAppearedService` then works on a snapshot that later detections cannot
            // modify.
            HashSet<uint> serviceAppeared = null;
            lock (m_appearedChannelServiceListsLocker)
            {
                // 最後の新規検知サービス一覧取得
                serviceAppeared = new HashSet<uint>(m_appearedChannelServiceLists);

                // タイマーで待たせているスレッドで CollectionModified の例外が起きるので、このタイミングで 、Clear を行い、今後の検知はタイマー新規作成で対応する
                m_appearedChannelServiceLists.Clear();
                // Disposing here and setting the field to null makes the next `ServiceAppeared`
                // call create a fresh timer, not restart this one. That field is checked under the
                // same lock.
                m_serviceAppearedTimer.Dispose();
                m_serviceAppearedTimer = null;
            }
            // `RegisterAppearedService` runs outside the lock, so new detections can queue while
            // the dialog is being prepared.
            try
            {
                RegisterAppearedService(serviceAppeared);
            }
            catch (Exception e)
            {
                // Exceptions are logged and swallowed, because this runs as a timer callback on a
                // thread-pool thread with no caller to receive them.
                AppTrace.Debug($"[EXCEPTION] ServiceAppearedCallback, {e.ToString()}", CATEGORY);
            }
        }

        /// <summary>
        /// チャンネルが新規検知した
        /// </summary>
        /// <param name="channelServiceId"></param>
        private void ServiceAppeared(uint channelServiceId)
        {
            // Both the pending set and the timer field are accessed only under this lock, here and
            // in the callback.
            lock (m_appearedChannelServiceListsLocker)
            {
                // 新規に検知したチャンネルをリストに入れる。
                m_appearedChannelServiceLists.Add(channelServiceId);

                // Debounce: the first detection starts a one-shot timer, `Timeout.Infinite` means
                // no repeat. Each later detection pushes the due time back by
                // `m_serviceAppearedDueTime`.
                if (m_serviceAppearedTimer == null)
                {
                    // まだタイマーを動かしていないなら新規作成
                    m_serviceAppearedTimer = new Timer(ServiceAppearedCallback,null,(int)m_serviceAppearedDueTime.TotalMilliseconds, Timeout.Infinite);
                }
                else
                {
                    // ※最後のチャンネルスキャンが検知してから１秒後に、
                    //   溜めたチャンネルの有無確認とスキャンを行う
                    m_serviceAppearedTimer.Change((int)m_serviceAppearedDueTime.TotalMilliseconds, Timeout.Infinite);
                }
            }
        }

        /// <summary>
        /// サービス発見イベント
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="args"></param>
        private void EventDispatcher_ServiceAppeared(object sender, ReadOnlyCollection<object> args)
        {
            // Unboxed as `ChannelInfo`. Its `ChannelServiceId` is what gets queued, while
            // `ServiceId` is only logged.
            ChannelInfo ch = (ChannelInfo)args[0];
            AppTrace.Debug($"EventDispatcher_ServiceAppeared : ChannelInfo.ServiceId ={ch.ServiceId}", "[VM:Event]");

            bool isFrequencyAutoTuningPermission = false;

            // Queued before the SDK check, so the channel is collected for the favourites prompt
            // even when the SDK is not initialised.
            ServiceAppeared(ch.ChannelServiceId);

            lock (s_syncModel)
            {
                //SDK 未初期化なら
                if (!LayerManager.GetInstance().IsSdkInitialized)
                {
                    return;
                }

                //周波数自動更新許可フラグを確認し
                isFrequencyAutoTuningPermission = LayerManager.GetInstance().IAppSetting.IsFrequencyAutoTuningPermission;
                AppTrace.Debug("EventDispatcher_ServiceAppeared : IsFrequencyAutoTuningPermission =" + isFrequencyAutoTuningPermission, "[VM:Event]");
            }

            // Same one-shot pulse as the other service events, raised only when automatic
            // frequency tuning is permitted.
            if (isFrequencyAutoTuningPermission)
            {
                IsUnreadReceiverMessage = true;
                NotifyPropertyChanged("IsUnreadReceiverMessage");
            }
            IsUnreadReceiverMessage = false;
        }

        /// <summary>
        /// サービス喪失イベント
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="args"></param>
        private void EventDispatcher_ServiceDisappeared(object sender, ReadOnlyCollection<object> args)
        {
            // Only `ServiceId` is used, for logging; the lost service is not removed from any list
            // here.
            ChannelInfo ch = (ChannelInfo)args[0];
            AppTrace.Debug($"EventDispatcher_ServiceAppeared : ChannelInfo.ServiceId ={ch.ServiceId}", "[VM:Event]");

            bool isFrequencyAutoTuningPermission = false;
            //SDK 初期化済みなら
            lock (s_syncModel)
            {
                if (!LayerManager.GetInstance().IsSdkInitialized)
                {
                    return;
                }

                //周波数自動更新許可フラグを確認し
                isFrequencyAutoTuningPermission = LayerManager.GetInstance().IAppSetting.IsFrequencyAutoTuningPermission;
                AppTrace.Debug("EventDispatcher_ServiceAppeared : IsFrequencyAutoTuningPermission =" + isFrequencyAutoTuningPermission, "[VM:Event]");
            }

            // Pulses the indicator on the same terms as the appeared and update events.
            if (isFrequencyAutoTuningPermission)
            {
                IsUnreadReceiverMessage = true;
                NotifyPropertyChanged("IsUnreadReceiverMessage");
            }
            IsUnreadReceiverMessage = false;
        }

        /// <summary>
        /// チャンネルスキャン要求
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="args"></param>
        private void EventDispatcher_RequireChannelScan(object sender, ReadOnlyCollection<object> args)
        {
            // Values must be boxed as exactly `ushort` and `uint`; other boxed types make the
            // unboxing casts throw.
            ushort networkId = (ushort)args[0];
            uint phyaicalChannelId = (uint)args[1];

            AppTrace.Debug($"EventDispatcher_RequireChannelScan : networkId = { networkId}: phyaicalChannelId = { phyaicalChannelId}", "[VM:Event]");

            bool isFrequencyAutoTuningPermission = false;
            //SDK 初期化済みなら
            lock (s_syncModel)
            {
                if (!LayerManager.GetInstance().IsSdkInitialized)
                {
                    return;
                }

                //周波数自動更新許可フラグを確認し
                isFrequencyAutoTuningPermission = LayerManager.GetInstance().IAppSetting.IsFrequencyAutoTuningPermission;
                AppTrace.Debug("EventDispatcher_RequireChannelScan  : IsFrequencyAutoTuningPermission =" + isFrequencyAutoTuningPermission, "[VM:Event]");
            }

            // The condition is inverted compared with the other service handlers. Here the
            // indicator is pulsed when automatic frequency tuning is NOT permitted.
            if (!isFrequencyAutoTuningPermission)
            {
                IsUnreadReceiverMessage = true;
                NotifyPropertyChanged("IsUnreadReceiverMessage");
            }
            // Whichever branch ran, the property is left false without a further notification.
            IsUnreadReceiverMessage = false;
        }


        /// <summary>
        /// メモリ不足による再起動が可能かどうかを判定する
        /// </summary>
        /// <returns></returns>
        private bool CanRebootSTVXforLowMemory()
        {
            AppTrace.Debug("Enter CanRebootSTVXforLowMemory", "[VM:MainWindowViewModel]");
            bool ret = false;

            // `CanGoToWaitMode` also locks `s_syncModel`. A C# `lock` is re-entrant on the same
            // thread, so the nested lock does not deadlock.
            lock (s_syncModel)
            {
                ReservationInfoEx nearestReservation = null;
                if (LayerManager.GetInstance().IsSdkInitialized)   //SDK 起動中なら
                {
                    // With the SDK running, the standby checks decide first, ignoring background
                    // tasks (`true`). Only if they pass is the reservation timing checked.
                    ret = CanGoToWaitMode(true);


                    // 最寄り予約時間を確認して、予約実行時刻前なら、予約前ブロックを優先する
                    if (ret && IsTunerlessMode)
                    {
                        // The reservation check applies only in tunerless mode. Otherwise the
                        // result of `CanGoToWaitMode` stands.
                        nearestReservation = LayerManager.GetInstance().IReserve.GetNearestReservation();

                        // 保持している予約が無い場合は、起動拒否しない
                        if (nearestReservation != null)
                        {
                            DateTime receiverNow = DateTime.Now;
                            // `receiverNow` is an out argument, so the `DateTime.Now` it started
                            // with is replaced by the receiver's clock.
                            LayerManager.GetInstance().IAppSetting.GetReceiverCurrentTime(out receiverNow);
                            TimeSpan diff = nearestReservation.StartTime - receiverNow;
                            // Reboot is allowed only if the reservation is more than
                            // `FINISH_APP_BLOCK_BEFORE_RESERVATION_MINUTE` away. For a limit of
                            // 10, a start 8 minutes ahead gives false and one 15 minutes ahead
                            // gives true.
                            ret = (diff.TotalMinutes > FINISH_APP_BLOCK_BEFORE_RESERVATION_MINUTE);
                        }
                    }
                }
                else
                {
                    // Without the SDK, the time stored before the last reboot is used instead.
                    // `DateTime.MaxValue` means no reservation, and reboot is allowed.
                    DateTime nearestReservationTime = LayerManager.GetInstance().NearestReservationStartTimeBeforeReboot;
                    if (nearestReservationTime != DateTime.MaxValue)
                    {
                        // Compared with the local PC clock, since the receiver clock cannot be
                        // read while the SDK is down. A time already past gives a negative
                        // difference and false.
                        TimeSpan diff = nearestReservationTime - DateTime.Now;
                        ret = (diff.TotalMinutes > FINISH_APP_BLOCK_BEFORE_RESERVATION_MINUTE);
                    }
                    else
                    {
                        ret = true;
                    }
                }
            }
            AppTrace.Debug("Exit CanRebootSTVXforLowMemory : result = " + ret, "[VM:MainWindowViewModel]");
            return ret;
        }

        /// <summary>
        /// RebootSTVX が可能かどうかを判定する。
        /// </summary>
        /// <returns></returns>
        private bool CanRebootSTVX()
        {
            bool result = false;

            // 視聴アプリケーション以外の場合
            if (ApplicationMode != ApplicationMode.MainApplicationMode)
            {
                return result;
            }

            // Slave instances never reboot, whatever their other state.
            if (LayerManager.GetInstance().IsSlave)
            {
                return result;
            }

            // 終了処理中の場合
            if (IsFinishing)
            {
                return result;
            }

            // シャットダウン中の場合
            if (IsShutdowning)
            {
                return result;
            }

            result = true;

            return result;
        }

        /// <summary>
        /// スタンバイモードへの状態遷移可能かどうかを判定する
        /// </summary>
        /// <param name="isexceptBackTask">バックグラウンドタスク（周波数変動への応答（チャンネルスキャン）など）を除外する</param>
        /// <returns></returns>
        private bool CanGoToWaitMode(bool isexceptBackTask)
        {
            bool result = false;

            // Every check runs under `s_syncModel`, so the visibility and task states are read
            // together. The first blocking condition returns false and is logged.
            lock (s_syncModel)
            {
                if (IsSubWindowVisible)
                {
                    AppTrace.Debug("CanGoToWaitMode: HTML View のいずれかが表示されている", "[VM:boot]");
                    return false;
                }

                if (IsEditing)
                {
                    AppTrace.Debug("CanGoToWaitMode: 編集中", "[VM:boot]");
                    return false;
                }

                if (IsShowMoveWindow || IsWriterActive)    // 書き出し中
                {
                    AppTrace.Debug("CanGoToWaitMode: 書き出し画面が表示されている", "[VM:boot]");
                    return false;
                }

                if (IsVisible)    // 視聴/編集アプリケーション
                {
                    AppTrace.Debug("CanGoToWaitMode: 視聴画面が表示されている", "[VM:boot]");
                    return false;
                }

                // Feature extraction and auto-record tasks block standby only when a tuner is
                // present. In tunerless mode these two checks are skipped.
                if (!IsTunerlessMode)
                {
                    // 特徴量抽出中
                    if (m_extractViewModelList.Count > 0)
                    {
                        AppTrace.Debug("CanGoToWaitMode: 特徴量抽出中", "[VM:boot]");
                        return false;
                    }

                    // おまかせ予約録画実行中の場合
                    if (m_subWindowViewModel.ProgramListViewModel.AutoRecordReserveViewModel.AutoRecordReserveTasks.Count > 0)
                    {
                        AppTrace.Debug("CanGoToWaitMode: おまかせ予約録画のタスク実行中", "[VM:boot]");
                        return false;
                    }

                }

                // The flag is passed to the model layer unchanged. With true, the model is asked
                // to ignore background work such as a channel scan.
                if (!LayerManager.GetInstance().CanInactivate(isexceptBackTask))
                {
                    AppTrace.Debug("CanGoToWaitMode: Model層から拒否された", "[VM:boot]");
                    return false;
                }

                // The settings screens are checked after the model layer, so a model refusal is
                // logged in preference to them.
                if (m_prefViewModel.IsVisible == true)   // ユーザ設定画面中
                {
                    AppTrace.Debug("CanGoToWaitMode: 設定画面が表示されている", "[VM:boot]");
                    return false;
                }

                if (m_firstPrefViewModel.IsVisible == true)  // 初回設定画面
                {
                    AppTrace.Debug("CanGoToWaitMode: 初回設定画面が表示されている", "[VM:boot]");
                    return false;
                }

                result = true;
            }

            return result;
        }

        /// <summary>
        /// 画面解像度のサポート状況を確認する
        /// </summary>
        /// <param name="showNonSupport">非サポート時にメッセージを表示するかどうか</param>
        public bool CheckScreenSize(bool showNonSupport)
        {
            // Only a `None` support level can show a dialog. `Full`, `Partial` and any other level
            // fall through with no message.
            switch (AppUtility.GetResolutionSupportLevel())
            {
                case ResolutionSupportLevel.None:
                    if (showNonSupport) {
                        // `ShowMessageSync` blocks until the dialog is answered. `CreateDialog`
                        // may return null, in which case nothing is shown.
                        DialogViewModel dlg = CreateDialog(MessageID.MSG01_07, DialogType.Yes);
                        if (dlg != null) { dlg.ShowMessageSync(); }
                    }
                    // Every path returns true, so callers cannot use the result to tell supported
                    // from unsupported resolutions; only the dialog differs.
                    return true;
                case ResolutionSupportLevel.Full:
                case ResolutionSupportLevel.Partial:
                default:
                    break;
            }
            return true;
        }

        /// <summary>
        /// パーティション一覧更新イベント
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="args"></param>
        private void EventDispatcher_PartitionListUpdate(object sender, ReadOnlyCollection<object> args)
        {
            // `CheckRegisteredPartition` queues its work to the thread pool, so this handler
            // returns at once.
            CheckRegisteredPartition();
        }
        /// <summary>
        /// BS4K のサービスを新規検知したものとして扱う
        /// </summary>
        private void CheckNtv4kService()
        {
            try
            {
                // Does nothing unless `IsSupportADTV` is set, the settings model exists and the
                // one-time flag is still false.
                if (!IsSupportADTV)
                {
                    return;
                }
                IAppSetting appSettingModel = Ixtevik.DTV_X.Model.LayerManager.GetInstance().IAppSetting;
                if (appSettingModel == null)
                {
                    return;
                }
                if (appSettingModel.IsCheckedNtv4kService) // 既にチェック済みなら、無視
                {
                    return;
                }

                // BS4K で擬似的に、新たにチャンネル検知されたことと同等の処理を行う
                ServiceAppeared(721037u);

                // 次回起動時にはスキャンしない
                appSettingModel.IsCheckedNtv4kService = true;
            }
            catch (Exception e)
            {
                AppTrace.Error($"[EXCEPTION] CheckNewService, {e.ToString()}", CATEGORY);
            }
        }

        /// <summary>
        /// チャンネル新規検知したので、お気に入り追加を問い合わせる
        /// </summary>
        /// <param name="channelServiceIds"></param>
        /// <returns></returns>
        private int RegisterAppearedService(IEnumerable<uint> channelServiceIds)
        {
            // Assigned once inside the success branch. The null test before it always passes on
            // first use.
            System.Action invokeNewServiceDetectionDialog = null;

            try
            {
                IProgram programModel = LayerManager.GetInstance().IProgram;
                IAppSetting appSettingModel = LayerManager.GetInstance().IAppSetting;

                if (programModel == null || appSettingModel == null)
                {
                    // Returns 54 when either model is unavailable, and 15 when the service list
                    // cannot be read or there is no favourites list. Otherwise it returns 0,
                    // including after a caught exception.
                    return 54;
                }

                // Favourites are channels already shown to the user. Detected channels found here
                // are left out of the prompt.
                List<ChannelInfo> favoriteChannel = appSettingModel.FavoriteChannelList;

                List<ChannelInfo> serviceList = null;
                int rt = programModel.GetServiceList(SortType.ServiceIDAscending, out serviceList);
                if (PixResult.IsSuccess(rt) && favoriteChannel != null)
                {
                    List<ChannelInfo> channelInfos = new List<ChannelInfo>();

                    // サービス一覧から、今回検知したチャンネルIDのみと一致
                    foreach (uint channelServiceId in channelServiceIds)
                    {
                        // Each detected id is looked up by `ChannelServiceId` in the full service
                        // list. Ids with no matching service or an unsupported service type are
                        // dropped.
                        ChannelInfo service = serviceList.Find((ChannelInfo c) =>
                        {
                            return (c.ChannelServiceId == channelServiceId);
                        });
                        if (service != null && service.IsSupportServiceType())
                        {
                            // 見つけた検知サービスが、既に表示中のサービス一覧(お気に入り設定チャンネル)の中の場合、問い合わせ対象からは外す
                            if (favoriteChannel.Find((ChannelInfo c) => { return c.ChannelServiceId == service.ChannelServiceId; }) == null)
                            {
                                channelInfos.Add(service);
                            }
                        }
                    }

                    // An empty result shows no dialog and still returns 0.
                    if (channelInfos.Count > 0)
                    {
                        Dispatcher dispatcher = Application.Current.Dispatcher;
                        if (invokeNewServiceDetectionDialog == null)
                        {
                            invokeNewServiceDetectionDialog = () =>
                            {
                                // The dialog is built inside the dispatched action, so
                                // `CreateDialog` runs on the UI thread. It gets the channel array
                                // captured from this call.
                                DialogViewModel dialogViewModel = CreateDialog(MessageID.MSG13_65, DialogType.YesNo, channelInfos.ToArray());
                                if (dialogViewModel != null)
                                {
                                    dialogViewModel.SetDefaultButton(DefaultButton.Yes);
                                    // Dispatcherで呼び出したほうが、アニメーションが崩れない
                                    dialogViewModel.ShowMessageAsync(new EventHandler(DialogHandler_AddFavoriteChannel));
                                }
                            };

                        }

                        // `BeginInvoke` queues the dialog and returns, so the caller (the timer
                        // thread) is never blocked by the UI.
                        dispatcher.BeginInvoke(invokeNewServiceDetectionDialog);
                    }
                }
                else
                {
                    return 15;
                }
            }
            catch (Exception e)
            {
                AppTrace.Error($"[EXCEPTION] CheckNewService, {e.ToString()}", CATEGORY);
            }

            return 0;
        }

        /// <summary>
        /// 録画一覧で表示中に、ストレージ接続状態が変更になったことを確認するためのチェック
        /// </summary>
        private void CheckRegisteredPartition()
        {
            // Runs on a pool thread. `m_isDetectRegisteredPartition` holds the result of the
            // previous check, so a message is shown only on a change.
            ThreadPool.QueueUserWorkItem((_) =>
            {
                System.Action showMessage = null;

                AppTrace.Debug("Enter CheckRegisteredPartition", "[VM:]");

                // Example: the previous state found a drive (true) and this check finds none. The
                // flag becomes false and one dialog is queued. A second check with no drive
                // returns at once, with no dialog.
                if (!IsExistRegisteredPartionList()) // 登録されているドライブを確認
                {
                    if (m_isDetectRegisteredPartition == false) // ストレージドライブ検知しない状態
                    {
                        AppTrace.Debug("前回から状況変わらないのでスルー", "[VM:]");
                        return; // 前回から変わらないので、この時の状態から変わらないのでスルー
                    }
                    else  // ストレージドライブ接続されていた状態だった
                    {
                        AppTrace.Debug("ストレージドライブが接続されていたのに、なくなったので、ユーザーに通知", "[VM:]");
                        m_isDetectRegisteredPartition = false;

                        // The dialog is dispatched to the UI thread because this code runs on a
                        // thread-pool thread.
                        Dispatcher dispatcher = Application.Current.Dispatcher;
                        if (showMessage == null)
                        {
                            showMessage = () =>
                            {
                                DialogViewModel dlg = CreateDialog(MessageID.MSG13_23, DialogType.Close);
                                if (dlg != null)
                                {
                                    dlg.ShowMessageAsync(null);
                                }
                            };
                        }
                        dispatcher.BeginInvoke(showMessage);
                    }
                }
                else // ストレージドライブがあれば
                {
                    AppTrace.Debug("保存先ドライブ発見", "[VM:]");
                    // Finding a drive only sets the flag. No message is shown when storage comes
                    // back.
                    m_isDetectRegisteredPartition = true;
                }

                AppTrace.Debug("Exit CheckRegisteredPartition", "[VM:]");
            });
        }

        /// <summary>
        /// ストレージドライブが1個でも接続されているか（Deviceで接続したいPartitionUUIDが1個でもあるか）
        /// </summary>
        /// <returns></returns>
        private bool IsExistRegisteredPartionList()
        {
            // In non-main modes the check reports storage as present, so
            // `CheckRegisteredPartition` never shows the lost-storage message there.
            if (m_applicationMode != ApplicationMode.MainApplicationMode)
            {
                AppTrace.Debug("編集アプリではパーティションの接続チェックを行えない。", "[VM:]");
                return true;
            }

            List<PartitionInfo> validPartitionList = null;
            List<PartitionInfo> registeredPartitionList = null;

            lock (s_syncModel)
            {
                // With the SDK down, the result is false. If a drive was found before, this counts
                // as a loss and triggers the message.
                if (!LayerManager.GetInstance().IsSdkInitialized)
                {
                    AppTrace.Debug("SDKが起動していない", "[VM:]");
                    return false;
                }

                // 再検索したパーティションデータを取得
                validPartitionList = LayerManager.GetInstance().IAppSetting.SearchPartitionAtCache(false);
                registeredPartitionList = LayerManager.GetInstance().IAppSetting.PartitionList;
            }
            if (validPartitionList == null || registeredPartitionList == null)
            {
                AppTrace.Debug("パーティションリストを取得できなかった", "[VM:]");
                return false;
            }

            bool isDetectedPartion = false;
            // An empty registered list returns true: with nothing registered, nothing can be
            // missing.
            if (registeredPartitionList.Count > 0)
            {
                foreach (var targetInfo in registeredPartitionList)
                {
                    // The predicate sets `isDetectedPartion` when it matches, so any registered
                    // path present in the valid list makes the result true. Paths are compared
                    // with exact, case-sensitive `string.Equals`.
                    validPartitionList.Find((info) =>
                    {
                        if (targetInfo.Path.Equals(info.Path))
                        {
                            isDetectedPartion = true;
                            return true;
                        }
                        return false;
                    });
                }

                if (isDetectedPartion == false)
                {
                    AppTrace.Debug("保存ドライブが1個もない", "[VM:]");
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// デバイス除去イベント
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="args"></param>
        private void EventDispatcher_DeviceRemoved(object sender, ReadOnlyCollection<object> args)
        {
            uint devId = (uint)args[0];
            AppTrace.Debug("Enter EventDispatcher_DeviceRemoved: deviceId = " + devId, "[VM:]");
            bool toTaskTray;
            // `toTaskTray` comes back from the shared error flag, not only from this removal. Once
            // the app has been forced to the tray, later removals also report true.
            RemoveTabAndClose(devId, out toTaskTray);
            if (toTaskTray == true)
            {
                // `ShowMessageSync` blocks this handler until the modal dialog is closed.
                var dialogViewModel = CreateDialog(MessageID.MSG03_56, DialogType.Yes_Modal);
                if (dialogViewModel != null)
                {
                    dialogViewModel.ShowMessageSync();
                }
            }
            AppTrace.Debug("Exit EventDispatcher_DeviceRemoved: deviceId = " + devId, "[VM:]");
        }


        // タブを削除し
        // 削除したタブがビューアの場合、スタンバイへ
        // (排他して実施)
        private void RemoveTabAndClose(uint deviceId, out bool isGoToTaskTray)
        {
            // `s_syncRemoveTab` makes concurrent removals run one at a time, so the tray decision
            // and the error flag change together.
            lock (s_syncRemoveTab)
            {
                var tabViewModelsList = TabViewModels;
                isGoToTaskTray = false;
                foreach (TabViewModel tabViewModel in tabViewModelsList)
                {
                    // A tab is removed when its view/record/play device matches. Only the listed
                    // viewing, recording and time-shift states also force the tray; other states
                    // just remove the tab.
                    if (tabViewModel.ViewRecPlayViewModelDeviceId == deviceId)
                    {
                        AppTrace.Debug($"タブの状態: {tabViewModel.TabViewModelState}", "[VM:]");
                        switch (tabViewModel.TabViewModelState)
                        {
                            case TabViewModel.State.PreviewStopState:       //予約内デバイス視聴中（視聴停止中）デバイス除去 

                            case TabViewModel.State.PreviewState:           //予約内デバイス視聴中   デバイス除去

                            case TabViewModel.State.LiveRecordState:                //単独デバイス視聴・録画中 デバイス除去

                            case TabViewModel.State.LiveReserveRecordState:         //LiveRecordState　→　予約録画へ遷移する時に、予約以外状態のタブを見つけると同時に、予約説明ダイアログ表示中に除去した場合
                            case TabViewModel.State.PrepareLiveReserveRecordState:  //予約録画になるかもしれないタブを探している状態だったら

                            case TabViewModel.State.TimeShiftPreviewStopState:  //TimeShiftPreviewStopState　
                            case TabViewModel.State.TimeShiftPreviewState:      //TimeShiftPreviewState
                            case TabViewModel.State.TimeShiftRecordState:       //TimeShiftRecordState

                                isGoToTaskTray = true;
                                break;

                            default:
                                break;
                        }
                        RemoveTabViewModel(tabViewModel, true);
                    }
                    // A tab whose file-play device matches is removed and always forces the tray.
                    // If both ids match, `RemoveTabViewModel` is called twice for that tab.
                    if (tabViewModel.FilePlayViewModelDeviceId == deviceId)
                    {
                        AppTrace.Debug($"タブの状態: {tabViewModel.TabViewModelState}", "[VM:]");
                        isGoToTaskTray = true;
                        RemoveTabViewModel(tabViewModel, true);
                    }
                    //見ていないタブは除去して良い
                }

                // チャンネルスキャン中にデバイス除去になったら
                if (m_prefViewModel.IsChannelScanning || m_firstPrefViewModel.IsChannelScanning)
                {
                    isGoToTaskTray = true;
                }

                // 編集アプリは、通常表示画面でGoToTaskTrayがトリガーになっているようなので、このブロックにいないようにする
                if (m_applicationMode == ApplicationMode.MainApplicationMode)
                {
                    // 単独ならば強制的にタスクトレイに切り替え
                    if (isGoToTaskTray == true)
                    {
                        {
                            // `GoToTaskTray` receives true when online and false in offline mode.
                            // The error flag is then set so callers know the move came from a
                            // fault.
                            GoToTaskTray(IsOfflineMode ? false : true);
                            m_isErrorOccurredGoToTaskTray = true;

                            //チャンネルスキャン画面が開いていれば強制的に閉じる
                            m_prefViewModel.ForceClose();
                        }
                    }
                }
                // This method only ever sets `m_isErrorOccurredGoToTaskTray` to true, never to
                // false. The output is therefore true if any removal has forced the tray, not just
                // this one.
                isGoToTaskTray = m_isErrorOccurredGoToTaskTray;
            }

        }

    }
}
