/*
 * Reacts to device, recording, CAS, writer-process, editor-process and away-mode events by
 * removing tabs, closing or showing dialogs, shutting the application down or forwarding calls to
 * the model layer. Event handlers receive a ReadOnlyCollection<object> and read positional
 * arguments by unboxing casts, so the sender's argument order and boxed types must match the
 * indexes used here. Model access goes through the LayerManager singleton under the shared
 * s_syncModel lock. A recording stop picks a message through GetMessageId, closes dialogs that
 * would clash with it, then shows a close-type dialog with a 5-second timer. Several helpers close
 * fixed sets of dialogs by message ID, each closed only when CheckSameDialogCreated reports it
 * open.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Threading;

using Ixtevik.DTV_X.Model;
using Ixtevik.DTV_X.Types;
using Ixtevik.Tracer;
using Ixtevik.DigitalTV.Type;
using System.Diagnostics;
using Ixtevik.DTV_X.Config;

using System.Threading;
using System.Threading.Tasks;
using System.Collections.ObjectModel;

using Ixtevik.DigitalTV;

namespace Ixtevik.DTV_X.ViewModel
{
    public partial class MainWindowViewModel : WorkspaceViewModel
    {
        /// <summary>
        /// Chooses one of three reactions by severity. NeedRebuildDevice removes the device's tab
        /// and, in edit mode, shuts down at once. NeedAttachTuner removes the matching tabs in main
        /// mode and shows nothing. Every other severity removes the matching tabs in main mode,
        /// then shows the modal MSG02_07 dialog in either mode. Answering that dialog leads to
        /// shutdown.
        /// </summary>
        private void EventDispatcher_FatalError(object sender, ReadOnlyCollection<object> args)
        {
            // Unboxing needs exact boxed types: args[0] must be a boxed uint and args[1] a boxed
            // Severity, otherwise the cast throws InvalidCastException.
            uint deviceId = (uint)(args[0]);
            Ixtevik.DigitalTV.Type.Severity severity = (Severity)args[1];

            AppTrace.Debug(@"EventDispatcher_FatalError: deviceId = " + deviceId + ", severity = " + severity, "[VM:]");

            if (severity == Severity.NeedRebuildDevice)
            {
                bool isTunerAllClosed;

                RemoveTabAndClose(deviceId, out isTunerAllClosed);

                // In main mode this branch only drops the tab and keeps running; only edit mode
                // ends the application, and it does so without asking the user.
                if (m_applicationMode == ApplicationMode.EditApplicationMode)
                {
                    ShutDownApplication(false);
                }
            }
            else if (severity == Severity.NeedAttachTuner)
            {
                if (m_applicationMode == ApplicationMode.MainApplicationMode)
                {
                    foreach (TabViewModel tab in TabViewModels)
                    {
                        // A tab matches when it uses the device either for viewing, recording and
                        // playback or for file playback, so a device in either role takes the tab
                        // with it.
                        if (tab.ViewRecPlayViewModelDeviceId == deviceId ||
                            tab.FilePlayViewModelDeviceId == deviceId)
                        {
                            AppTrace.Debug("タブの状態: " + tab.TabViewModelState, "[VM:]");
                            RemoveTabViewModel(tab, true);
                        }
                    }
                }
            }
            else
            {
                if (m_applicationMode == ApplicationMode.MainApplicationMode)
                {
                    // Same tab sweep as the NeedAttachTuner branch; here it is followed by the
                    // restart dialog, which is shown whatever the application mode.
                    foreach (TabViewModel tab in TabViewModels)
                    {
                        if (tab.ViewRecPlayViewModelDeviceId == deviceId ||
                            tab.FilePlayViewModelDeviceId == deviceId)
                        {
                            AppTrace.Debug("タブの状態: " + tab.TabViewModelState, "[VM:]");
                            RemoveTabViewModel(tab, true);
                        }
                    }
                }

                MessageID messageId = MessageID.NONE;
                messageId = MessageID.MSG02_07;
                // If CreateDialog returns null, no dialog appears and
                // DialogHandler_FatalError_NeedRestartOS is never attached, so the application
                // keeps running.
                DialogViewModel dialogViewModel = this.CreateDialog(messageId, DialogType.Yes_Modal, null);
                if (dialogViewModel != null)
                {
                    dialogViewModel.ShowMessageAsync(DialogHandler_FatalError_NeedRestartOS);
                }
                AppTrace.Debug("After ShowMessageAsync(DialogHandler_FatalError_NeedRestartOS)", "[VM:]");  
            }
        }

        /// <summary>
        /// Completion callback for the MSG02_07 dialog; it ignores sender and arguments and always
        /// shuts down with false.
        /// </summary>
        private void DialogHandler_FatalError_NeedRestartOS(object sender, EventArgs e)
        {
            AppTrace.Debug("Enter DialogHandler_FatalError_NeedRestartOS", CATEGORY);

            ShutDownApplication(false);

            AppTrace.Debug("Exit DialogHandler_FatalError_NeedRestartOS", CATEGORY);
        }

        /// <summary>
        /// Expects args[0] device ID (uint), args[1] content ID (uint), args[2] RecordState and
        /// args[3] RecordErrorState. It clears related dialogs, settles on a message (the
        /// time-shift rule first, then GetMessageId) and shows it for 5 seconds when one was
        /// chosen.
        /// </summary>
        private void EventDispatcher_StopRecord(object sender, ReadOnlyCollection<object> args)
        {
            bool isRecPartialFlag = false;

            uint deviceId = (uint)(args[0]);
            uint contentId = (uint)(args[1]);
            RecordState recordState = (RecordState)args[2];
            RecordErrorState errorState = (RecordErrorState)args[3];
            AppTrace.Debug(@"Enter MainWindowViewModel 録画停止イベント" + 
                ": deviceId = " + deviceId + ", contentId = " + contentId +
                ", recordState = " + recordState + ", recordErrorState = " + errorState, "[VM:]");

            //録画最充電(容量), 録画最充電(予約時間)ダイアログ表示中なら表示を消去
            DialogViewModel dialogViewModel;
            // The MSG07_05 dialog is closed only when it belongs to the device that stopped; the
            // same dialog shown for another device stays open.
            if (this.CheckSameDialogCreated(MessageID.MSG07_05))
            {
                dialogViewModel = this.GetDialogViewModelInstance(MessageID.MSG07_05);
                if (dialogViewModel != null && dialogViewModel.GetDeviceId() == (uint)(args[0]))
                {
                    dialogViewModel.CloseDialog();
                }
            }

            MessageID messageId = MessageID.NONE;

            // The time-shift rule takes priority over GetMessageId. Example: a time-shift tab on
            // device 3 and a Success stop on device 3 give MSG03_39, GetMessageId is skipped and
            // isRecPartialFlag stays false. The loop does not break, but every match assigns the
            // same value.
            foreach (TabViewModel tab in TabViewModels)
            {
                if (tab.IsTimeShift && tab.ViewRecPlayViewModelDeviceId == deviceId && recordState == RecordState.Success)
                {
                    // 主タブだったものが、子タブになったので、[録画 完了] に変更
                    messageId = MessageID.MSG03_39;                    
                }
            }

            if (messageId == MessageID.NONE)
            {
                // NONE here means no dialog is shown at all, for example for Prepare or Progress
                // states or for contents missing from the list.
                messageId = GetMessageId(contentId, recordState, errorState, out isRecPartialFlag);
            }
            AppTrace.Debug("messageId = " + messageId, "[VM:]");
            if (messageId != MessageID.NONE)
            {
                // These clashing dialogs are closed only when a new message will be shown. When
                // messageId is itself MSG08_02 (DeviceError with no reachable partition), the open
                // MSG08_02 is closed and then created again.
                dialogViewModel = null;
                //録画と放送のダイアログが存在する場合は片方を消して、MSGのメッセージを出す(放送と録画で同時にチューナーがビジー,容量オーバー,録画完了で起こりうるケース)
                if (this.CheckSameDialogCreated(MessageID.MSG03_37))
                {
                    dialogViewModel = this.GetDialogViewModelInstance(MessageID.MSG03_37);
                    dialogViewModel.CloseDialog();
                }

                //機器切断ダイアログ表示中なら表示を消去
                if (CheckSameDialogCreated(MessageID.MSG08_02))
                {
                    dialogViewModel = GetDialogViewModelInstance(MessageID.MSG08_02);
                    dialogViewModel.CloseDialog();
                }
                //録画予約番組停止ダイアログ表示中なら表示を消去
                if (CheckSameDialogCreated(MessageID.MSG03_41))
                {
                    dialogViewModel = GetDialogViewModelInstance(MessageID.MSG03_41);
                    dialogViewModel.CloseDialog();
                }

                // TimeSpan(0, 0, 5) is five seconds. The partial flag from GetMessageId is handed
                // to the dialog, and passing null to ShowMessageAsync attaches no completion
                // handler.
                dialogViewModel = this.CreateDialog(messageId, DialogType.Close, null);
                if (dialogViewModel != null)
                {
                    dialogViewModel.SetTimer(new TimeSpan(0, 0, 5));
                    dialogViewModel.SetRecordPartialFlg(isRecPartialFlag);
                    dialogViewModel.ShowMessageAsync(null);
                }
            }
            AppTrace.Debug(@"Exit MainWindowViewModel 録画停止イベント" +
                ": deviceId = " + deviceId + ", contentId = " + contentId +
                ", recordState = " + recordState + ", recordErrorState = " + errorState, "[VM:]");
        }

        /// <summary>
        /// Reads only args[1] as a CasState; args[0] is never read. Dialogs close only when
        /// IsVisible is false and the state is Valid, and Unknown, Invalid and any other value
        /// change nothing.
        /// </summary>
        private void EventDispatcher_CasStateChanged(object sender, ReadOnlyCollection<object> args)
        {
            AppTrace.Debug("Enter EventDispatcher_CasStateChanged",
                "[VM:Event]");

            if (!this.IsVisible)
            {
                CasState casState = (CasState)args[1];
                switch (casState)
                {
                    case CasState.Valid:
                        CloseDialogforCASStateValid();
                        break;
                    case CasState.Unknown:
                        break;
                    case CasState.Invalid:
                        break;
                    default:
                        break;
                }
            }
            

            AppTrace.Debug("Exit EventDispatcher_CasStateChanged",
                "[VM:Event]");
        }

        /// <summary>
        /// Closes seven dialogs: MSG05_02, 05_03, 05_04, 05_13, 05_14, 05_15 and 05_19. Each ID is
        /// checked on its own, so any mix of open dialogs is handled and closed ones are skipped.
        /// </summary>
        public void CloseDialogforCASStateValid()
        {
            DialogViewModel dialogViewModel = null;
            if (this.CheckSameDialogCreated(MessageID.MSG05_02))
            {
                dialogViewModel = this.GetDialogViewModelInstance(MessageID.MSG05_02);
                dialogViewModel.CloseDialog();
            }
            if (this.CheckSameDialogCreated(MessageID.MSG05_03))
            {
                dialogViewModel = this.GetDialogViewModelInstance(MessageID.MSG05_03);
                dialogViewModel.CloseDialog();
            }
            if (this.CheckSameDialogCreated(MessageID.MSG05_04))
            {
                dialogViewModel = this.GetDialogViewModelInstance(MessageID.MSG05_04);
                dialogViewModel.CloseDialog();
            }
            if (this.CheckSameDialogCreated(MessageID.MSG05_13))
            {
                dialogViewModel = this.GetDialogViewModelInstance(MessageID.MSG05_13);
                dialogViewModel.CloseDialog();
            }
            if (this.CheckSameDialogCreated(MessageID.MSG05_14))
            {
                dialogViewModel = this.GetDialogViewModelInstance(MessageID.MSG05_14);
                dialogViewModel.CloseDialog();
            }
            if (this.CheckSameDialogCreated(MessageID.MSG05_15))
            {
                dialogViewModel = this.GetDialogViewModelInstance(MessageID.MSG05_15);
                dialogViewModel.CloseDialog();
            }
            if (this.CheckSameDialogCreated(MessageID.MSG05_19))
            {
                dialogViewModel = this.GetDialogViewModelInstance(MessageID.MSG05_19);
                dialogViewModel.CloseDialog();
            }
        }

        /// <summary>
        /// Closes fifteen dialogs: every ID that CloseDialogforCASStateValid closes, plus MSG05_05
        /// to 05_09, 05_11, 05_12 and 05_17. MSG05_10 is not in this set, unlike
        /// CloseDialogAtTunerDetached.
        /// </summary>
        public void CloseDialogCasRestrictionCleared()
        {
            DialogViewModel dialogViewModel = null;
            if (this.CheckSameDialogCreated(MessageID.MSG05_02))
            {
                dialogViewModel = this.GetDialogViewModelInstance(MessageID.MSG05_02);
                dialogViewModel.CloseDialog();
            }
            if (this.CheckSameDialogCreated(MessageID.MSG05_03))
            {
                dialogViewModel = this.GetDialogViewModelInstance(MessageID.MSG05_03);
                dialogViewModel.CloseDialog();
            }
            if (this.CheckSameDialogCreated(MessageID.MSG05_04))
            {
                dialogViewModel = this.GetDialogViewModelInstance(MessageID.MSG05_04);
                dialogViewModel.CloseDialog();
            }
            if (this.CheckSameDialogCreated(MessageID.MSG05_05))
            {
                dialogViewModel = this.GetDialogViewModelInstance(MessageID.MSG05_05);
                dialogViewModel.CloseDialog();
            }
            if (this.CheckSameDialogCreated(MessageID.MSG05_06))
            {
                dialogViewModel = this.GetDialogViewModelInstance(MessageID.MSG05_06);
                dialogViewModel.CloseDialog();
            }
            if (this.CheckSameDialogCreated(MessageID.MSG05_07))
            {
                dialogViewModel = this.GetDialogViewModelInstance(MessageID.MSG05_07);
                dialogViewModel.CloseDialog();
            }
            if (this.CheckSameDialogCreated(MessageID.MSG05_08))
            {
                dialogViewModel = this.GetDialogViewModelInstance(MessageID.MSG05_08);
                dialogViewModel.CloseDialog();
            }
            if (this.CheckSameDialogCreated(MessageID.MSG05_09))
            {
                dialogViewModel = this.GetDialogViewModelInstance(MessageID.MSG05_09);
                dialogViewModel.CloseDialog();
            }
            if (this.CheckSameDialogCreated(MessageID.MSG05_11))
            {
                dialogViewModel = this.GetDialogViewModelInstance(MessageID.MSG05_11);
                dialogViewModel.CloseDialog();
            }
            if (this.CheckSameDialogCreated(MessageID.MSG05_12))
            {
                dialogViewModel = this.GetDialogViewModelInstance(MessageID.MSG05_12);
                dialogViewModel.CloseDialog();
            }
            if (this.CheckSameDialogCreated(MessageID.MSG05_13))
            {
                dialogViewModel = this.GetDialogViewModelInstance(MessageID.MSG05_13);
                dialogViewModel.CloseDialog();
            }
            if (this.CheckSameDialogCreated(MessageID.MSG05_14))
            {
                dialogViewModel = this.GetDialogViewModelInstance(MessageID.MSG05_14);
                dialogViewModel.CloseDialog();
            }
            if (this.CheckSameDialogCreated(MessageID.MSG05_15))
            {
                dialogViewModel = this.GetDialogViewModelInstance(MessageID.MSG05_15);
                dialogViewModel.CloseDialog();
            }
            if (this.CheckSameDialogCreated(MessageID.MSG05_17))
            {
                dialogViewModel = this.GetDialogViewModelInstance(MessageID.MSG05_17);
                dialogViewModel.CloseDialog();
            }
            if (this.CheckSameDialogCreated(MessageID.MSG05_19))
            {
                dialogViewModel = this.GetDialogViewModelInstance(MessageID.MSG05_19);
                dialogViewModel.CloseDialog();
            }
        }

        /// <summary>
        /// Ignores its arguments. It waits on a thread-pool task so the caller's thread is not
        /// blocked, then clears the flag and switches the icon on the UI thread.
        /// </summary>
        private void EventDispatcher_WriterProcessStateChanged(object sender, ReadOnlyCollection<object> args)
        {
            Task.Factory.StartNew(() =>
            {
                // 0.5秒Sleepする
                Thread.Sleep(500);
                AppTrace.Debug("[INFO] EventDispatcher_WriterProcessStateChanged, Reset IgnoreWriterActive:false.", "[VM:Event]");
                // This write happens on the background task, before and outside the UI-thread
                // call. Code on other threads that reads m_ignoreWriterActive can see the change
                // before the icon updates.
                m_ignoreWriterActive = false;

                // Invoke runs the lambda synchronously on the application's UI dispatcher, so the
                // task waits until IconViewState has been set there. Property changes raised by
                // that setter therefore arrive on the UI thread.
                System.Windows.Application.Current.Dispatcher.Invoke(() =>
                {
                    AppTrace.Debug("Enter EventDispatcher_WriterProcessStateChanged(Main thread)", "[VM:Event]");

                    IconViewState = IconState.Busy;

                    AppTrace.Debug("Exit EventDispatcher_WriterProcessStateChanged(Main thread)", "[VM:Event]");
                });
            });
        }

        private void EventDispatcher_EditorProcessStateChanged(object sender, ReadOnlyCollection<object> args)
        {
            // Nothing happens while IsEditing is true. The true argument is passed straight
            // through to SDKInactivateStart.
            if (this.IsEditing == false)
            {
                // DTVAppは起動終了直後でも C#起動で終了処理の
                // タイミングによりInActivate処理が失敗することがあるため再度タイミングを遅らせて行う
                this.SDKInactivateStart(true);
            }
        }

        /// <summary>
        /// Maps a recording's final state and error to a dialog message, and sets isRecPartialFlag
        /// true only when the state is Partial and the content passes the list check. Every early
        /// return leaves the flag false and the result NONE.
        /// </summary>
        private MessageID GetMessageId(uint contentId, RecordState recordState, RecordErrorState errorState, out bool isRecPartialFlag)
        {
            MessageID messageId = MessageID.NONE;

            isRecPartialFlag = false;

            // Recordings still being prepared or in progress never produce a message. They also
            // skip the content lookup below.
            if (recordState == Ixtevik.DigitalTV.Type.RecordState.Prepare ||
                recordState == Ixtevik.DigitalTV.Type.RecordState.Progress)
            {
                return messageId;
            }

            //録画一覧にないコンテンツは無視する(書き込みタスク監視管理からの削除を忘れているケースがあるのでその対策処理)
            ContentMetadata contentMetaData = null;
            // Only the return value 18 causes the content to be ignored; any other failure code
            // falls through to the switch. The metadata fetched here is not reused, and the
            // DecoderError case fetches it again.
            int ret = m_subWindowViewModel.ContentsListViewModel.GetContentMetadata(contentId, out contentMetaData);
            if (ret == 18)
            {
                AppTrace.Debug("録画一覧にないコンテンツなのでエラーを無視: " + contentId, "[VM:Record]");
                return messageId;
            }

            if (recordState == RecordState.Partial)
            {
                isRecPartialFlag = true;
            }
            else
            {
                isRecPartialFlag = false;
            }

            ContentMetadata contentMetadata;
            int getContentMetaDataRet;
            string contentFileName;
            // Several errors deliberately give NONE: DataBroadcastAbsent, DataTimeout, Success,
            // BadSignalCondition and any unlisted value. DoubleBooking, Unknown, AbsentEvent and
            // SiAcquireFail all share MSG08_22.
            switch (errorState)
            {
                //対象のデバイスはないので切断の対象外(放送とのチューナー競合, 空きチューナーが無い)
                case RecordErrorState.DoubleBooking:
                    messageId = MessageID.MSG08_22;
                    break;

                // 対象のデバイスはないので切断の対象外(放送とのチューナー競合, 無効なチューナー)
                case RecordErrorState.AbsentDevice:
                    messageId = MessageID.MSG08_01;
                    break;
                
                //対象デバイスあり, データ放送を取らない番組なので2以外でも切断の対象外
                case RecordErrorState.DataBroadcastAbsent:
                    messageId = MessageID.NONE;
                    break;

                case RecordErrorState.DataTimeout:
                    messageId = MessageID.NONE;
                    break;

                case RecordErrorState.FileAccessError:
                    messageId = MessageID.MSG08_32;
                    break;

                //NAS容量オーバー(容量オーバーで続行不可)
                case RecordErrorState.DiscFull:
                // These three errors share one mapping that also depends on the state. DiscFull
                // with Success gives MSG08_08, with Partial gives MSG08_09, and with any other
                // state leaves NONE, so no dialog appears.
                case RecordErrorState.TranscendDeviceLimit:
                case RecordErrorState.DividedFileLimit:
                    if (recordState == Ixtevik.DigitalTV.Type.RecordState.Success)
                    {
                        messageId = MessageID.MSG08_08;
                    }
                    else if (recordState == Ixtevik.DigitalTV.Type.RecordState.Partial)
                    {
                        messageId = MessageID.MSG08_09;
                    }
                    break;
                    
                //処理の継続が不可能な外部ディスク容量不足
                case RecordErrorState.ExternalDiscFull:
                    messageId = MessageID.MSG08_11;
                    break;


                //処理の継続が不可能な内蔵ハードディスク容量不足
                case RecordErrorState.InternalDiscFull:
                    messageId = MessageID.MSG08_13;
                    break;

                //予約する番組が短すぎるというエラー
                case RecordErrorState.ReservationTooShort:
                    messageId = MessageID.MSG08_14;
                    break;

                // 外部HDDやNASなどの機器が切断されてしまったというエラー
                case RecordErrorState.DeviceError:
                    // The choice depends on the storage check at the time the event is handled. If
                    // any partition directory still exists the message is MSG08_03, otherwise
                    // MSG08_02, the same ID that EventDispatcher_StopRecord closes before showing
                    // the new dialog.
                    if (IsPartitionConnected())
                    {
                        messageId = MessageID.MSG08_03;
                    }
                    else
                    {
                        messageId = MessageID.MSG08_02;
                    }
                    break;

                // ハードウェア由来のデコードエラー
                case RecordErrorState.DecoderError:
                    // A failed lookup or null metadata leaves NONE. Otherwise a file name
                    // containing "_r" anywhere gives MSG08_04, for example "show_r1.ts" or
                    // "x_rain.ts", because Contains is an ordinal, case-sensitive substring test.
                    // Any other name gives MSG08_03.
                    getContentMetaDataRet = m_subWindowViewModel.ContentsListViewModel.GetContentMetadata(contentId, out contentMetadata);
                    if (!PixResult.IsSuccess(getContentMetaDataRet))
                        break;
                    if (contentMetadata == null)
                        break;
                    //強制終了されたファイルの場合コンテンツ情報がとれないため考慮
                    contentFileName = contentMetadata.ContentFileName;
                    if (contentFileName != null && contentFileName.Contains("_r"))
                    {
                        //強制終了されたケース
                        messageId = MessageID.MSG08_04;
                        break;
                    }
                    messageId = MessageID.MSG08_03;
                    break;

                // アプリケーション由来のエラー
                case RecordErrorState.ApplicationError:
                    messageId = MessageID.MSG08_05;
                    break;
                // Any destination other than GrbDtv falls to MSG08_06.
                case RecordErrorState.OsError:
                    // GRB版に変更
                    if (AppConfig.AppDestination == AppDestination.GrbDtv)
                    {
                        messageId = MessageID.MSG08_24;
                    }
                    else  // BSJ版
                    {
                        messageId = MessageID.MSG08_06;
                    }
                    break;

                //ffmpegのエラーならssdlibからはRecordApplicationErrorで戻ってくるので理由が不明な場合を扱う
                case RecordErrorState.Unknown:
                    // Shares MSG08_22 with DoubleBooking, AbsentEvent and SiAcquireFail, so the
                    // user cannot tell these causes apart from the dialog.
                    AppTrace.Debug("ApplicationErrorだが原因不明としてメッセージを表示する", "[VM:Record]");
                    messageId = MessageID.MSG08_22;
                    break;

                // CAS認証に失敗したというエラー
                case RecordErrorState.CasVerifyFail:
                    messageId = MessageID.MSG08_16;
                    break;

                // CASで無効とされたというエラー
                case RecordErrorState.NonContractualEvent:
                    messageId = MessageID.MSG08_17;
                    break;

                // デコーダ保護要求(DOT)に失敗したというエラー
                case RecordErrorState.DotFail:
                    messageId = MessageID.MSG08_12;
                    break;

                // 低消費電力モードに移行したというエラー
                case RecordErrorState.LowPowerMode:
                    messageId = MessageID.MSG08_07;
                    break;
                    
                //エラーは無かったので通常通りスキップする
                case RecordErrorState.Success:
                    messageId = MessageID.NONE;
                    break;

                // Leaves messageId at NONE, so a bad signal produces no dialog.
                case RecordErrorState.BadSignalCondition:
                    break;

                // EIT[p/f]エラー後は前番組視聴
                case RecordErrorState.AbsentEvent:
                    messageId = MessageID.MSG08_22;
                    break;

                case RecordErrorState.EventAbort:
                    messageId = MessageID.MSG08_19;
                    break;

                // SI情報の取得失敗
                case RecordErrorState.SiAcquireFail:
                    messageId = MessageID.MSG08_22;
                    break;

                // 録画完了
                case RecordErrorState.RecordingComplete:
                    // Uses the flag set above, so a Partial state gives MSG08_25 and every other
                    // state gives MSG08_23.
                    if (isRecPartialFlag)
                    {
                        messageId = MessageID.MSG08_25;
                    }
                    else
                    {
                        messageId = MessageID.MSG08_23;
                    }
                    break;


                // Any RecordErrorState not listed above returns NONE.
                default:
                    break;
            }

            return messageId;
        }

        /// <summary>
        /// Returns true only when the SDK is initialized, the partition list is non-null and at
        /// least one partition path is non-empty and exists as a directory. Otherwise, including an
        /// empty list, it returns false.
        /// </summary>
        private bool IsPartitionConnected()
        {
            bool isConnected = false;
            List<PartitionInfo> partitionList = null;

            lock (s_syncModel)
            {
                // SDK未初期化時は接続されていない扱い
                if (!Model.LayerManager.GetInstance().IsSdkInitialized)
                {
                    AppTrace.Debug("IsPartitionConnected: SDK isn't initialized", "[VM:Event]");
                    return isConnected;
                }

                // Only the list reference is read under the lock. The directory checks below run
                // after the lock is released, on the same list object.
                partitionList = Model.LayerManager.GetInstance().IAppSetting.PartitionList;                
            }

            if (partitionList == null)
            {
                return isConnected;
            }

            foreach (PartitionInfo p in partitionList)
            {
                // A null Path passes the empty-string test, since string.Equals(null, "") is
                // false, but Directory.Exists(null) returns false, so such a partition does not
                // count. Directory.Exists can be slow for network paths.
                if (!string.Equals(p.Path, string.Empty) && System.IO.Directory.Exists(p.Path))
                {
                    isConnected = true;
                    break;
                }
            }
            return isConnected;
        }

        /// <summary>
        /// Ignores its arguments and delegates to SetAwayMode; the handler below does the same for
        /// CancelAwayMode.
        /// </summary>
        private void EventDispatcher_RequestSetAwayMode(object sender, ReadOnlyCollection<object> args)
        {
            this.SetAwayMode();
        }

        private void EventDispatcher_RequestCancelAwayMode(object sender, ReadOnlyCollection<object> args)
        {
            this.CancelAwayMode();
        }

        public void SetAwayMode()
        {
            AppTrace.Debug("Enter SetAwayMode", "[VM:Boot]");
            // BeginInvoke queues the work and returns at once, so the Exit trace can be logged
            // before the main-thread traces. When called from the UI thread, the model call runs
            // only after the current call stack unwinds.
            System.Windows.Application.Current.Dispatcher.BeginInvoke(new Action(() =>
            {
                AppTrace.Debug("Enter SetAwayMode(Main thread)", "[VM:Boot]");

                // The model call is made on the UI thread while holding s_syncModel, like the
                // other LayerManager calls in this class.
                lock (s_syncModel)
                {
                    Model.LayerManager.GetInstance().IPowerMode.SetAwayMode();
                }

                AppTrace.Debug("Exit SetAwayMode(Main thread)", "[VM:Boot]");
            }));
            AppTrace.Debug("Exit SetAwayMode", "[VM:Boot]");
        }


        public void CancelAwayMode()
        {
            AppTrace.Debug("Enter CancelAwayMode", "[VM:Boot]");
            // Mirrors SetAwayMode. The cancel is queued the same way, so calls queued in order
            // reach IPowerMode in that order.
            System.Windows.Application.Current.Dispatcher.BeginInvoke(new Action(() =>
            {
                AppTrace.Debug("Enter CancelAwayMode(Main thread)", "[VM:Boot]");

                lock (s_syncModel)
                {
                    Model.LayerManager.GetInstance().IPowerMode.CancelAwayMode();
                }

                AppTrace.Debug("Exit CancelAwayMode(Main thread)", "[VM:Boot]");
            }));
            AppTrace.Debug("Exit CancelAwayMode", "[VM:Boot]");
        }

        /// <summary>
        /// Lists the device modes of devices busy with a task, plus the tab states of
        /// previewing devices. reserveCount is the number of reservations starting within the next
        /// 5 minutes, minus those already being prepared on a tab.
        /// </summary>
        public void GetDetailDeviceState(string uniqueId, out int deviceCount, out Dictionary<uint, DeviceMode> deviceModes,
                                         out Dictionary<uint, TabViewModel.State> previewRecordDetails, out int reserveCount, 
                                         BroadcastTypes types = default(BroadcastTypes))
        {
            // New dictionaries are created on every call, so callers always receive non-null,
            // possibly empty maps.
            deviceModes = new Dictionary<uint, DeviceMode>();
            previewRecordDetails = new Dictionary<uint, TabViewModel.State>();

            List<DeviceInfo> deviceInfoList;
            List<ReservationInfoEx> reservationInfoList;

            lock (s_syncModel)
            {
                // Passing no types uses default(BroadcastTypes), and that value goes unchanged to
                // GetDeviceList.
                Model.LayerManager.GetInstance().GetDeviceList(uniqueId, out deviceInfoList, types);

                deviceCount = deviceInfoList.Count;

                // DateTime.Now is read twice, so the window is roughly now to now plus five
                // minutes. reserveCount starts as the raw count and is lowered below.
                Model.LayerManager.GetInstance().IReserve.GetStartReservationList(DateTime.Now, DateTime.Now.AddMinutes(5), out reservationInfoList);
                reserveCount = reservationInfoList.Count;

                foreach (DeviceInfo info in deviceInfoList)
                {
                    switch (info.DeviceMode)
                    {
                        case DeviceMode.Record:
                        case DeviceMode.BackgroundRecord:
                        case DeviceMode.ChannelScan:
                        case DeviceMode.ProgramScan:
                        case DeviceMode.SignalLevel:
                        case DeviceMode.BoardScan:
                        case DeviceMode.Writing:
                        case DeviceMode.FilePlay:
                            // Dictionary.Add throws ArgumentException on a repeated key, so this
                            // relies on device IDs being unique in deviceInfoList.
                            deviceModes.Add(info.DeviceId, info.DeviceMode);
                            break;

                        case DeviceMode.PreviewRecord:
                            deviceModes.Add(info.DeviceId, info.DeviceMode);
                            // A PreviewRecord device is always recorded in deviceModes. It appears
                            // in previewRecordDetails only when a tab using it is in one of the
                            // non-time-shift states below, and idle or time-shift tab states are
                            // left out.
                            foreach (TabViewModel tab in TabViewModels)
                            {
                                if (tab.ViewRecPlayViewModelDeviceId == info.DeviceId)
                                {
                                    switch (tab.TabViewModelState)
                                    {
                                        case TabViewModel.State.IdleState:
                                            break;
                                        case TabViewModel.State.TimeShiftPreviewStopState:
                                            break;
                                        case TabViewModel.State.TimeShiftPreviewState:
                                            break;
                                        case TabViewModel.State.TimeShiftRecordState:
                                            break;
                                        case TabViewModel.State.PreviewStopState:
                                        case TabViewModel.State.PreviewState:
                                        case TabViewModel.State.LiveRecordState:
                                        case TabViewModel.State.LiveReserveRecordState:
                                        case TabViewModel.State.BackgroundRecordState:
                                            // A second tab with the same device ID in an included
                                            // state would make Add throw, for the same reason as
                                            // above.
                                            previewRecordDetails.Add(info.DeviceId, tab.TabViewModelState);
                                            break;
                                        case TabViewModel.State.PrepareLiveReserveRecordState:
                                        case TabViewModel.State.PrepareBackgroundReserveRecordState:
                                            previewRecordDetails.Add(info.DeviceId, tab.TabViewModelState);

                                            // Worked example: three reservations start within five
                                            // minutes and one tab on this device is in
                                            // PrepareLiveReserveRecordState with the ID of one of
                                            // them, so reserveCount goes from 3 to 2. The break
                                            // limits the decrement to one per tab.
                                            foreach (ReservationInfoEx r in reservationInfoList)
                                            {
                                                if (tab.ReservationInfo.ReservationId == r.ReservationId)
                                                {
                                                    reserveCount = reserveCount - 1;
                                                    break;
                                                }
                                            }
                                            break;
                                    }
                                }
                            }

                            break;

                        case DeviceMode.Idle:
                        case DeviceMode.Unknown:
                        default:
                            break;
                    }
                }
            }
        }

        /// <summary>
        /// Returns 0 with a non-null channelInfo on success. Every failure (SDK not initialized,
        /// reservation, program or channel lookup) returns 1, so callers must check the return
        /// before using channelInfo. The whole lookup runs under s_syncModel.
        /// </summary>
        public int GetChannelInfoFromReservation(uint reservationId, out ChannelInfo channelInfo)
        {
            channelInfo = null;
            lock (s_syncModel)
            {
                if (!Model.LayerManager.GetInstance().IsSdkInitialized)
                {
                    AppTrace.Error(@"GetChannelInfoFromReservation: SDK起動してない", "[V:TaskTray]");
                    // DigitalTV.h の enumeration <UtilityErrorType> 定義に該当するエラーコード無いため、
                    // とりあえず "1" をエラーで返す。
                    // ActiveX に戻された時は、"tunerError" になる
                    return 1;
                }

                // 予約情報の取得
                ReservationInfoEx reservationInfo;
                int ret = Model.LayerManager.GetInstance().IReserve.GetReservationInfo(reservationId, out reservationInfo);
                if (!PixResult.IsSuccess(ret) || reservationInfo == null)
                {
                    AppTrace.Error(@"GetChannelInfoFromReservation: 予約情報取得 失敗", "[V:TaskTray]");
                    // DigitalTV.h の enumeration <UtilityErrorType> 定義に該当するエラーコード無いため、
                    // とりあえず "1" をエラーで返す。
                    // ActiveX に戻された時は、"tunerError" になる
                    return 1;
                }

                // RecordParameter.TargetId is read two ways. For TimerRecord and
                // PreChangeTimerRecord it is passed straight to GetChannelInfo. For every other
                // reservation type it is a program key, and the channel is then found from that
                // program's BroadcastTypes and ServiceId.
                if (reservationInfo.AppReservationType == AppReservationType.TimerRecord ||
                    reservationInfo.AppReservationType == AppReservationType.PreChangeTimerRecord)
                {
                    // チャンネル情報の取得
                    ret = Model.LayerManager.GetInstance().IProgram.GetChannelInfo(reservationInfo.RecordParameter.TargetId, out channelInfo);
                }
                else
                {
                    // 番組情報の取得
                    ProgramInfo programInfo;
                    ret = Model.LayerManager.GetInstance().IProgram.GetProgramInfo(reservationInfo.RecordParameter.TargetId, out programInfo);
                    if (!PixResult.IsSuccess(ret) || programInfo == null)
                    {
                        AppTrace.Error(@"GetChannelInfoFromReservation: 番組情報取得 失敗", "[V:TaskTray]");
                        return 1;
                    }

                    // チャンネル情報の取得
                    ret = Model.LayerManager.GetInstance().IProgram.GetChannelInfo(programInfo.BroadcastTypes, programInfo.ServiceId, out channelInfo);
                }
                // One check covers both branches, so a failed or null channel lookup returns 1
                // whichever path was taken.
                if (!PixResult.IsSuccess(ret) || channelInfo == null)
                {
                    AppTrace.Error(@"GetChannelInfoFromReservation: チャンネル情報取得 失敗", "[V:TaskTray]");
                    return 1;
                }
            }

            return 0;
        }

        private void EventDispatcher_EditorUpdatedDB(object sender, ReadOnlyCollection<object> args)
        {
            AppTrace.Debug("Enter EventDispatcher_EditorUpdatedDB", CATEGORY);

            // No value changes here. Raising PropertyChanged for IsEditing makes bindings and
            // listeners read the property again after the editor's database update.
            OnPropertyChanged("IsEditing");

            AppTrace.Debug("Exit EventDispatcher_EditorUpdatedDB", CATEGORY);
        }

        /// <summary>
        /// Acts only in edit mode, where it asks the view to close every dialog (MessageID.All) for
        /// the edit application. In main mode it does nothing.
        /// </summary>
        private void CloseDialogAtTunerDetachedInEditApp()
        {
            if (m_applicationMode == ApplicationMode.EditApplicationMode)
            {
                CloseDialogEventArgs closeDialogEventArgs = new CloseDialogEventArgs();
                closeDialogEventArgs.MessageID = MessageID.All;
                closeDialogEventArgs.AppMode = ApplicationMode.EditApplicationMode;
                AppTrace.Debug("編集アプリメッセージ削除通知", CATEGORY);
                OnCloseViewDialogRequest(closeDialogEventArgs);
            }
        }

        /// <summary>
        /// Closes a fixed set of twenty-one dialogs: MSG03_18, sixteen MSG05 IDs (05_02 to 05_15,
        /// 05_17, 05_19), MSG07_05, 07_06, MSG08_30 and 09_21. Unlike EventDispatcher_StopRecord,
        /// MSG07_05 is closed here whatever device it belongs to.
        /// </summary>
        private void CloseDialogAtTunerDetached()
        {
            AppTrace.Debug("チューナー切断時のメッセージ消去", CATEGORY);

            DialogViewModel dialogViewModel = null;
            if (this.CheckSameDialogCreated(MessageID.MSG03_18))
            {
                dialogViewModel = this.GetDialogViewModelInstance(MessageID.MSG03_18);
                dialogViewModel.CloseDialog();
            }
            if (this.CheckSameDialogCreated(MessageID.MSG05_02))
            {
                dialogViewModel = this.GetDialogViewModelInstance(MessageID.MSG05_02);
                dialogViewModel.CloseDialog();
            }
            if (this.CheckSameDialogCreated(MessageID.MSG05_03))
            {
                dialogViewModel = this.GetDialogViewModelInstance(MessageID.MSG05_03);
                dialogViewModel.CloseDialog();
            }
            if (this.CheckSameDialogCreated(MessageID.MSG05_04))
            {
                dialogViewModel = this.GetDialogViewModelInstance(MessageID.MSG05_04);
                dialogViewModel.CloseDialog();
            }
            if (this.CheckSameDialogCreated(MessageID.MSG05_05))
            {
                dialogViewModel = this.GetDialogViewModelInstance(MessageID.MSG05_05);
                dialogViewModel.CloseDialog();
            }
            if (this.CheckSameDialogCreated(MessageID.MSG05_06))
            {
                dialogViewModel = this.GetDialogViewModelInstance(MessageID.MSG05_06);
                dialogViewModel.CloseDialog();
            }
            if (this.CheckSameDialogCreated(MessageID.MSG05_07))
            {
                dialogViewModel = this.GetDialogViewModelInstance(MessageID.MSG05_07);
                dialogViewModel.CloseDialog();
            }
            if (this.CheckSameDialogCreated(MessageID.MSG05_08))
            {
                dialogViewModel = this.GetDialogViewModelInstance(MessageID.MSG05_08);
                dialogViewModel.CloseDialog();
            }
            if (this.CheckSameDialogCreated(MessageID.MSG05_09))
            {
                dialogViewModel = this.GetDialogViewModelInstance(MessageID.MSG05_09);
                dialogViewModel.CloseDialog();
            }
            if (this.CheckSameDialogCreated(MessageID.MSG05_10))
            {
                dialogViewModel = this.GetDialogViewModelInstance(MessageID.MSG05_10);
                dialogViewModel.CloseDialog();
            }
            if (this.CheckSameDialogCreated(MessageID.MSG05_11))
            {
                dialogViewModel = this.GetDialogViewModelInstance(MessageID.MSG05_11);
                dialogViewModel.CloseDialog();
            }
            if (this.CheckSameDialogCreated(MessageID.MSG05_12))
            {
                dialogViewModel = this.GetDialogViewModelInstance(MessageID.MSG05_12);
                dialogViewModel.CloseDialog();
            }
            if (this.CheckSameDialogCreated(MessageID.MSG05_13))
            {
                dialogViewModel = this.GetDialogViewModelInstance(MessageID.MSG05_13);
                dialogViewModel.CloseDialog();
            }
            if (this.CheckSameDialogCreated(MessageID.MSG05_14))
            {
                dialogViewModel = this.GetDialogViewModelInstance(MessageID.MSG05_14);
                dialogViewModel.CloseDialog();
            }
            if (this.CheckSameDialogCreated(MessageID.MSG05_15))
            {
                dialogViewModel = this.GetDialogViewModelInstance(MessageID.MSG05_15);
                dialogViewModel.CloseDialog();
            }
            if (this.CheckSameDialogCreated(MessageID.MSG05_17))
            {
                dialogViewModel = this.GetDialogViewModelInstance(MessageID.MSG05_17);
                dialogViewModel.CloseDialog();
            }
            if (this.CheckSameDialogCreated(MessageID.MSG05_19))
            {
                dialogViewModel = this.GetDialogViewModelInstance(MessageID.MSG05_19);
                dialogViewModel.CloseDialog();
            }
            if (this.CheckSameDialogCreated(MessageID.MSG07_05))
            {
                dialogViewModel = this.GetDialogViewModelInstance(MessageID.MSG07_05);
                dialogViewModel.CloseDialog();
            }
            if (this.CheckSameDialogCreated(MessageID.MSG07_06))
            {
                dialogViewModel = this.GetDialogViewModelInstance(MessageID.MSG07_06);
                dialogViewModel.CloseDialog();
            }
            if (this.CheckSameDialogCreated(MessageID.MSG08_30))
            {
                dialogViewModel = this.GetDialogViewModelInstance(MessageID.MSG08_30);
                dialogViewModel.CloseDialog();
            }
            if (this.CheckSameDialogCreated(MessageID.MSG09_21))
            {
                dialogViewModel = this.GetDialogViewModelInstance(MessageID.MSG09_21);
                dialogViewModel.CloseDialog();
            }
        }

    }
}
