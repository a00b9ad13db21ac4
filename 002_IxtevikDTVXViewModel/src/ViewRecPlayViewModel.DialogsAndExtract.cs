/*
 * Handles dialog cleanup, follow-up after the substitution dialog closes, thumbnail and
 * realtime-extraction start-up, and channel-select completion for the playback view model. Dialog
 * closing goes through the main window view model: each routine first asks whether a dialog for a
 * message ID is open, and only then fetches its instance and closes it. Both extraction starters
 * share one eligibility test, IsExtract, which asks IsTVService for the recorder's service type;
 * they then query the SDK's layer manager before starting work for m_contentsId. The event
 * handlers and both starters hold the shared MainWindowViewModel.s_syncModel lock, so a state
 * check and the SDK calls that follow it see one consistent model.
 */
using System;
using System.Collections.ObjectModel;
using System.Windows;
using Ixtevik.DigitalTV;
using Ixtevik.DigitalTV.Type;
using Ixtevik.DTV_X.Model;
using Ixtevik.DTV_X.Types;
using Ixtevik.Tracer;

namespace Ixtevik.DTV_X.ViewModel
{
    /// <summary>
    /// 視聴画面のビューモデルクラスです。#ViewRecPlayViewModel#
    /// </summary>
    public partial class ViewRecPlayViewModel : CommonPlayViewModel
    {
        /// <summary>
        /// チャンネル切替中のダイアログを消去します。
        /// <para/>#CloseDialoginSelectChannel#
        /// </summary>
        private void CloseDialoginSelectChannel()
        {
            // Walks a fixed list of 62 message IDs, from MSG03_44 through MSG01_10, and closes
            // each of those dialogs that is open. IDs with no open dialog are skipped, so calling
            // this when nothing is shown does nothing. Every block reuses this one local. A new
            // dialog that must disappear on a channel switch needs its own block here, because
            // nothing in this method enumerates the open dialogs.
            DialogViewModel dialogvm;
            // CheckSameDialogCreated guards each lookup, so GetDialogViewModelInstance is only
            // asked for an ID that the main window reports as open.
            if (m_tabViewModel.MainWindowViewModel.CheckSameDialogCreated(MessageID.MSG03_44))
            {
                dialogvm = m_tabViewModel.MainWindowViewModel.GetDialogViewModelInstance(MessageID.MSG03_44);
                dialogvm.CloseDialog();
            }
            if (m_tabViewModel.MainWindowViewModel.CheckSameDialogCreated(MessageID.MSG05_03))
            {
                dialogvm = m_tabViewModel.MainWindowViewModel.GetDialogViewModelInstance(MessageID.MSG05_03);
                dialogvm.CloseDialog();
            }
            if (m_tabViewModel.MainWindowViewModel.CheckSameDialogCreated(MessageID.MSG05_04))
            {
                dialogvm = m_tabViewModel.MainWindowViewModel.GetDialogViewModelInstance(MessageID.MSG05_04);
                dialogvm.CloseDialog();
            }
            if (m_tabViewModel.MainWindowViewModel.CheckSameDialogCreated(MessageID.MSG05_05))
            {
                dialogvm = m_tabViewModel.MainWindowViewModel.GetDialogViewModelInstance(MessageID.MSG05_05);
                dialogvm.CloseDialog();
            }
            if (m_tabViewModel.MainWindowViewModel.CheckSameDialogCreated(MessageID.MSG05_06))
            {
                dialogvm = m_tabViewModel.MainWindowViewModel.GetDialogViewModelInstance(MessageID.MSG05_06);
                dialogvm.CloseDialog();
            }
            if (m_tabViewModel.MainWindowViewModel.CheckSameDialogCreated(MessageID.MSG05_07))
            {
                dialogvm = m_tabViewModel.MainWindowViewModel.GetDialogViewModelInstance(MessageID.MSG05_07);
                dialogvm.CloseDialog();
            }
            if (m_tabViewModel.MainWindowViewModel.CheckSameDialogCreated(MessageID.MSG05_08))
            {
                dialogvm = m_tabViewModel.MainWindowViewModel.GetDialogViewModelInstance(MessageID.MSG05_08);
                dialogvm.CloseDialog();
            }
            if (m_tabViewModel.MainWindowViewModel.CheckSameDialogCreated(MessageID.MSG05_09))
            {
                dialogvm = m_tabViewModel.MainWindowViewModel.GetDialogViewModelInstance(MessageID.MSG05_09);
                dialogvm.CloseDialog();
            }
            if (m_tabViewModel.MainWindowViewModel.CheckSameDialogCreated(MessageID.MSG05_10))
            {
                dialogvm = m_tabViewModel.MainWindowViewModel.GetDialogViewModelInstance(MessageID.MSG05_10);
                dialogvm.CloseDialog();
            }
            if (m_tabViewModel.MainWindowViewModel.CheckSameDialogCreated(MessageID.MSG05_11))
            {
                dialogvm = m_tabViewModel.MainWindowViewModel.GetDialogViewModelInstance(MessageID.MSG05_11);
                dialogvm.CloseDialog();
            }
            if (m_tabViewModel.MainWindowViewModel.CheckSameDialogCreated(MessageID.MSG05_12))
            {
                dialogvm = m_tabViewModel.MainWindowViewModel.GetDialogViewModelInstance(MessageID.MSG05_12);
                dialogvm.CloseDialog();
            }
            if (m_tabViewModel.MainWindowViewModel.CheckSameDialogCreated(MessageID.MSG05_13))
            {
                dialogvm = m_tabViewModel.MainWindowViewModel.GetDialogViewModelInstance(MessageID.MSG05_13);
                dialogvm.CloseDialog();
            }
            if (m_tabViewModel.MainWindowViewModel.CheckSameDialogCreated(MessageID.MSG05_14))
            {
                dialogvm = m_tabViewModel.MainWindowViewModel.GetDialogViewModelInstance(MessageID.MSG05_14);
                dialogvm.CloseDialog();
            }
            if (m_tabViewModel.MainWindowViewModel.CheckSameDialogCreated(MessageID.MSG05_15))
            {
                dialogvm = m_tabViewModel.MainWindowViewModel.GetDialogViewModelInstance(MessageID.MSG05_15);
                dialogvm.CloseDialog();
            }
            if (m_tabViewModel.MainWindowViewModel.CheckSameDialogCreated(MessageID.MSG05_16))
            {
                dialogvm = m_tabViewModel.MainWindowViewModel.GetDialogViewModelInstance(MessageID.MSG05_16);
                dialogvm.CloseDialog();
            }
            if (m_tabViewModel.MainWindowViewModel.CheckSameDialogCreated(MessageID.MSG05_17))
            {
                dialogvm = m_tabViewModel.MainWindowViewModel.GetDialogViewModelInstance(MessageID.MSG05_17);
                dialogvm.CloseDialog();
            }
            if (m_tabViewModel.MainWindowViewModel.CheckSameDialogCreated(MessageID.MSG05_18))
            {
                dialogvm = m_tabViewModel.MainWindowViewModel.GetDialogViewModelInstance(MessageID.MSG05_18);
                dialogvm.CloseDialog();
            }
            if (m_tabViewModel.MainWindowViewModel.CheckSameDialogCreated(MessageID.MSG05_19))
            {
                dialogvm = m_tabViewModel.MainWindowViewModel.GetDialogViewModelInstance(MessageID.MSG05_19);
                dialogvm.CloseDialog();
            }
            // The MSG06 checks skip 02 and 14, so this method leaves those two dialogs open across
            // a channel switch.
            if (m_tabViewModel.MainWindowViewModel.CheckSameDialogCreated(MessageID.MSG06_01))
            {
                dialogvm = m_tabViewModel.MainWindowViewModel.GetDialogViewModelInstance(MessageID.MSG06_01);
                dialogvm.CloseDialog();
            }
            if (m_tabViewModel.MainWindowViewModel.CheckSameDialogCreated(MessageID.MSG06_03))
            {
                dialogvm = m_tabViewModel.MainWindowViewModel.GetDialogViewModelInstance(MessageID.MSG06_03);
                dialogvm.CloseDialog();
            }
            if (m_tabViewModel.MainWindowViewModel.CheckSameDialogCreated(MessageID.MSG06_04))
            {
                dialogvm = m_tabViewModel.MainWindowViewModel.GetDialogViewModelInstance(MessageID.MSG06_04);
                dialogvm.CloseDialog();
            }
            if (m_tabViewModel.MainWindowViewModel.CheckSameDialogCreated(MessageID.MSG06_05))
            {
                dialogvm = m_tabViewModel.MainWindowViewModel.GetDialogViewModelInstance(MessageID.MSG06_05);
                dialogvm.CloseDialog();
            }
            if (m_tabViewModel.MainWindowViewModel.CheckSameDialogCreated(MessageID.MSG06_06))
            {
                dialogvm = m_tabViewModel.MainWindowViewModel.GetDialogViewModelInstance(MessageID.MSG06_06);
                dialogvm.CloseDialog();
            }
            if (m_tabViewModel.MainWindowViewModel.CheckSameDialogCreated(MessageID.MSG06_07))
            {
                dialogvm = m_tabViewModel.MainWindowViewModel.GetDialogViewModelInstance(MessageID.MSG06_07);
                dialogvm.CloseDialog();
            }
            if (m_tabViewModel.MainWindowViewModel.CheckSameDialogCreated(MessageID.MSG06_08))
            {
                dialogvm = m_tabViewModel.MainWindowViewModel.GetDialogViewModelInstance(MessageID.MSG06_08);
                dialogvm.CloseDialog();
            }
            if (m_tabViewModel.MainWindowViewModel.CheckSameDialogCreated(MessageID.MSG06_09))
            {
                dialogvm = m_tabViewModel.MainWindowViewModel.GetDialogViewModelInstance(MessageID.MSG06_09);
                dialogvm.CloseDialog();
            }
            if (m_tabViewModel.MainWindowViewModel.CheckSameDialogCreated(MessageID.MSG06_10))
            {
                dialogvm = m_tabViewModel.MainWindowViewModel.GetDialogViewModelInstance(MessageID.MSG06_10);
                dialogvm.CloseDialog();
            }
            if (m_tabViewModel.MainWindowViewModel.CheckSameDialogCreated(MessageID.MSG06_11))
            {
                dialogvm = m_tabViewModel.MainWindowViewModel.GetDialogViewModelInstance(MessageID.MSG06_11);
                dialogvm.CloseDialog();
            }
            if (m_tabViewModel.MainWindowViewModel.CheckSameDialogCreated(MessageID.MSG06_12))
            {
                dialogvm = m_tabViewModel.MainWindowViewModel.GetDialogViewModelInstance(MessageID.MSG06_12);
                dialogvm.CloseDialog();
            }
            if (m_tabViewModel.MainWindowViewModel.CheckSameDialogCreated(MessageID.MSG06_13))
            {
                dialogvm = m_tabViewModel.MainWindowViewModel.GetDialogViewModelInstance(MessageID.MSG06_13);
                dialogvm.CloseDialog();
            }
            if (m_tabViewModel.MainWindowViewModel.CheckSameDialogCreated(MessageID.MSG06_15))
            {
                dialogvm = m_tabViewModel.MainWindowViewModel.GetDialogViewModelInstance(MessageID.MSG06_15);
                dialogvm.CloseDialog();
            }
            if (m_tabViewModel.MainWindowViewModel.CheckSameDialogCreated(MessageID.MSG06_16))
            {
                dialogvm = m_tabViewModel.MainWindowViewModel.GetDialogViewModelInstance(MessageID.MSG06_16);
                dialogvm.CloseDialog();
            }
            // From the MSG07 group, only 03, 07 and 09 are closed here.
            if (m_tabViewModel.MainWindowViewModel.CheckSameDialogCreated(MessageID.MSG07_03))
            {
                dialogvm = m_tabViewModel.MainWindowViewModel.GetDialogViewModelInstance(MessageID.MSG07_03);
                dialogvm.CloseDialog();
            }
            if (m_tabViewModel.MainWindowViewModel.CheckSameDialogCreated(MessageID.MSG07_07))
            {
                dialogvm = m_tabViewModel.MainWindowViewModel.GetDialogViewModelInstance(MessageID.MSG07_07);
                dialogvm.CloseDialog();
            }
            if (m_tabViewModel.MainWindowViewModel.CheckSameDialogCreated(MessageID.MSG07_09))
            {
                dialogvm = m_tabViewModel.MainWindowViewModel.GetDialogViewModelInstance(MessageID.MSG07_09);
                dialogvm.CloseDialog();
            }
            // MSG08_21 and MSG08_30 are left out of this list; CloseRecordUndecidedMessage closes
            // them, and only when their content ID matches.
            if (m_tabViewModel.MainWindowViewModel.CheckSameDialogCreated(MessageID.MSG08_01))
            {
                dialogvm = m_tabViewModel.MainWindowViewModel.GetDialogViewModelInstance(MessageID.MSG08_01);
                dialogvm.CloseDialog();
            }
            if (m_tabViewModel.MainWindowViewModel.CheckSameDialogCreated(MessageID.MSG08_02))
            {
                dialogvm = m_tabViewModel.MainWindowViewModel.GetDialogViewModelInstance(MessageID.MSG08_02);
                dialogvm.CloseDialog();
            }
            if (m_tabViewModel.MainWindowViewModel.CheckSameDialogCreated(MessageID.MSG08_03))
            {
                dialogvm = m_tabViewModel.MainWindowViewModel.GetDialogViewModelInstance(MessageID.MSG08_03);
                dialogvm.CloseDialog();
            }
            if (m_tabViewModel.MainWindowViewModel.CheckSameDialogCreated(MessageID.MSG08_04))
            {
                dialogvm = m_tabViewModel.MainWindowViewModel.GetDialogViewModelInstance(MessageID.MSG08_04);
                dialogvm.CloseDialog();
            }
            if (m_tabViewModel.MainWindowViewModel.CheckSameDialogCreated(MessageID.MSG08_05))
            {
                dialogvm = m_tabViewModel.MainWindowViewModel.GetDialogViewModelInstance(MessageID.MSG08_05);
                dialogvm.CloseDialog();
            }
            if (m_tabViewModel.MainWindowViewModel.CheckSameDialogCreated(MessageID.MSG08_06))
            {
                dialogvm = m_tabViewModel.MainWindowViewModel.GetDialogViewModelInstance(MessageID.MSG08_06);
                dialogvm.CloseDialog();
            }
            if (m_tabViewModel.MainWindowViewModel.CheckSameDialogCreated(MessageID.MSG08_07))
            {
                dialogvm = m_tabViewModel.MainWindowViewModel.GetDialogViewModelInstance(MessageID.MSG08_07);
                dialogvm.CloseDialog();
            }
            if (m_tabViewModel.MainWindowViewModel.CheckSameDialogCreated(MessageID.MSG08_08))
            {
                dialogvm = m_tabViewModel.MainWindowViewModel.GetDialogViewModelInstance(MessageID.MSG08_08);
                dialogvm.CloseDialog();
            }
            if (m_tabViewModel.MainWindowViewModel.CheckSameDialogCreated(MessageID.MSG08_09))
            {
                dialogvm = m_tabViewModel.MainWindowViewModel.GetDialogViewModelInstance(MessageID.MSG08_09);
                dialogvm.CloseDialog();
            }
            if (m_tabViewModel.MainWindowViewModel.CheckSameDialogCreated(MessageID.MSG08_10))
            {
                dialogvm = m_tabViewModel.MainWindowViewModel.GetDialogViewModelInstance(MessageID.MSG08_10);
                dialogvm.CloseDialog();
            }
            if (m_tabViewModel.MainWindowViewModel.CheckSameDialogCreated(MessageID.MSG08_11))
            {
                dialogvm = m_tabViewModel.MainWindowViewModel.GetDialogViewModelInstance(MessageID.MSG08_11);
                dialogvm.CloseDialog();
            }
            if (m_tabViewModel.MainWindowViewModel.CheckSameDialogCreated(MessageID.MSG08_12))
            {
                dialogvm = m_tabViewModel.MainWindowViewModel.GetDialogViewModelInstance(MessageID.MSG08_12);
                dialogvm.CloseDialog();
            }
            if (m_tabViewModel.MainWindowViewModel.CheckSameDialogCreated(MessageID.MSG08_13))
            {
                dialogvm = m_tabViewModel.MainWindowViewModel.GetDialogViewModelInstance(MessageID.MSG08_13);
                dialogvm.CloseDialog();
            }
            if (m_tabViewModel.MainWindowViewModel.CheckSameDialogCreated(MessageID.MSG08_14))
            {
                dialogvm = m_tabViewModel.MainWindowViewModel.GetDialogViewModelInstance(MessageID.MSG08_14);
                dialogvm.CloseDialog();
            }
            if (m_tabViewModel.MainWindowViewModel.CheckSameDialogCreated(MessageID.MSG08_15))
            {
                dialogvm = m_tabViewModel.MainWindowViewModel.GetDialogViewModelInstance(MessageID.MSG08_15);
                dialogvm.CloseDialog();
            }
            if (m_tabViewModel.MainWindowViewModel.CheckSameDialogCreated(MessageID.MSG08_16))
            {
                dialogvm = m_tabViewModel.MainWindowViewModel.GetDialogViewModelInstance(MessageID.MSG08_16);
                dialogvm.CloseDialog();
            }
            if (m_tabViewModel.MainWindowViewModel.CheckSameDialogCreated(MessageID.MSG08_17))
            {
                dialogvm = m_tabViewModel.MainWindowViewModel.GetDialogViewModelInstance(MessageID.MSG08_17);
                dialogvm.CloseDialog();
            }
            if (m_tabViewModel.MainWindowViewModel.CheckSameDialogCreated(MessageID.MSG08_18))
            {
                dialogvm = m_tabViewModel.MainWindowViewModel.GetDialogViewModelInstance(MessageID.MSG08_18);
                dialogvm.CloseDialog();
            }
            if (m_tabViewModel.MainWindowViewModel.CheckSameDialogCreated(MessageID.MSG08_19))
            {
                dialogvm = m_tabViewModel.MainWindowViewModel.GetDialogViewModelInstance(MessageID.MSG08_19);
                dialogvm.CloseDialog();
            }
            if (m_tabViewModel.MainWindowViewModel.CheckSameDialogCreated(MessageID.MSG08_20))
            {
                dialogvm = m_tabViewModel.MainWindowViewModel.GetDialogViewModelInstance(MessageID.MSG08_20);
                dialogvm.CloseDialog();
            }
            if (m_tabViewModel.MainWindowViewModel.CheckSameDialogCreated(MessageID.MSG08_22))
            {
                dialogvm = m_tabViewModel.MainWindowViewModel.GetDialogViewModelInstance(MessageID.MSG08_22);
                dialogvm.CloseDialog();
            }
            if (m_tabViewModel.MainWindowViewModel.CheckSameDialogCreated(MessageID.MSG08_23))
            {
                dialogvm = m_tabViewModel.MainWindowViewModel.GetDialogViewModelInstance(MessageID.MSG08_23);
                dialogvm.CloseDialog();
            }
            if (m_tabViewModel.MainWindowViewModel.CheckSameDialogCreated(MessageID.MSG08_24))
            {
                dialogvm = m_tabViewModel.MainWindowViewModel.GetDialogViewModelInstance(MessageID.MSG08_24);
                dialogvm.CloseDialog();
            }
            if (m_tabViewModel.MainWindowViewModel.CheckSameDialogCreated(MessageID.MSG08_29))
            {
                dialogvm = m_tabViewModel.MainWindowViewModel.GetDialogViewModelInstance(MessageID.MSG08_29);
                dialogvm.CloseDialog();
            }
            if (m_tabViewModel.MainWindowViewModel.CheckSameDialogCreated(MessageID.MSG08_31))
            {
                dialogvm = m_tabViewModel.MainWindowViewModel.GetDialogViewModelInstance(MessageID.MSG08_31);
                dialogvm.CloseDialog();
            }
            if (m_tabViewModel.MainWindowViewModel.CheckSameDialogCreated(MessageID.MSG08_32))
            {
                dialogvm = m_tabViewModel.MainWindowViewModel.GetDialogViewModelInstance(MessageID.MSG08_32);
                dialogvm.CloseDialog();
            }
            // MSG01_10 comes after the numbered groups. Each check runs on its own, so its
            // position does not change which dialogs close.
            if (m_tabViewModel.MainWindowViewModel.CheckSameDialogCreated(MessageID.MSG01_10))
            {
                dialogvm = m_tabViewModel.MainWindowViewModel.GetDialogViewModelInstance(MessageID.MSG01_10);
                dialogvm.CloseDialog();
            }
        }


        /// <summary>
        /// 信号レベル降下ダイアログを消去します。
        /// <para/>#CloseDialogSignalLevelRecovered#
        /// </summary>
#pragma warning disable CA1822
        private void CloseDialogSignalLevelRecovered()
#pragma warning restore CA1822
        {
        }


        /// <summary>
        /// 番組更新中のメッセージを消去します。
        /// <para/>#CloseDialoginEventUpdate#
        /// </summary>
        private void CloseDialoginEventUpdate()
        {
            // Closes only the MSG05_01 dialog. That ID is not in CloseDialoginSelectChannel's
            // list, so a channel switch alone leaves this dialog open.
            if (m_tabViewModel.MainWindowViewModel.CheckSameDialogCreated(MessageID.MSG05_01))
            {
                DialogViewModel dialogvm = m_tabViewModel.MainWindowViewModel.GetDialogViewModelInstance(MessageID.MSG05_01);
                dialogvm.CloseDialog();
            }
        }


        /// <summary>
        /// パスワードOFF状態で、番組更新したが、パスワード認証が必要になった場合の動作。#ClosePasswordDialoginEventUpdate#
        /// <para/>視聴画面を開いているときに番組が更新され、レーティングが有効になった場合に、有効になったことを通知するメッセージ（MSG05_18）が#
        /// 常に表示されていたので、常に表示されないように修正する。
        /// </summary>
        /// <param name="presentProgramInfo">現在番組情報。</param>
        private void ClosePasswordDialoginEventUpdate(ProgramInfo presentProgramInfo)
        {
            // The dialog is closed only when the current program's ParentalRate is 0. For example,
            // with ParentalRate 0 and MSG05_18 open, it closes; with any nonzero rate, nothing
            // happens. presentProgramInfo must not be null, because its property is read before
            // any other check.
            if (presentProgramInfo.ParentalRate == 0)
            {
                // CloseDialoginSelectChannel also closes MSG05_18 unconditionally; this check
                // covers the program-update path, where no channel switch happens.
                if (m_tabViewModel.MainWindowViewModel.CheckSameDialogCreated(MessageID.MSG05_18))
                {
                    // 既に「レーティング制限（全チャンネル）が有効になる」を通知するメッセージ=レーティング制限（全チャンネル）が有効になる時刻を表示中の場合
                    DialogViewModel dialogvm = m_tabViewModel.MainWindowViewModel.GetDialogViewModelInstance(MessageID.MSG05_18);
                    dialogvm.CloseDialog();
                }
            }
        }


        /// <summary>
        /// 代替チャンネル案内ダイアログが閉じられたときの処理#CASubstitution_RequestClose#
        /// </summary>
        /// <param name="sender">ダイアログ</param>
        /// <param name="e">ダイアログの結果</param>
        private void CASubstitution_RequestClose(object sender, EventArgs e)
        {
            // Runs when the substitution dialog closes. Only a result with IsOKCancel set leads to
            // a channel change.
            AppTrace.Debug("Enter CASubstitution_RequestClose", "[VM:EventCallback]");

            // The whole decision, including the channel-select call, runs under s_syncModel, so it
            // cannot interleave with the other locked handlers in this class.
            lock (MainWindowViewModel.s_syncModel)
            {
                // A close that carries plain EventArgs.Empty has no result to act on and is
                // ignored.
                if (e.Equals(EventArgs.Empty))
                {
                    return;
                }
                // Only DialogEventArgs carries IsOKCancel; any other argument type is ignored.
                if (e is not DialogEventArgs args)
                {
                    return;
                }
                if (args.IsOKCancel)
                {
                    // The service ID to tune comes from the dialog that raised the event, so a
                    // sender of any other type causes no channel change.
                    DialogViewModel? dialogvm = sender as DialogViewModel;
                    if (dialogvm != null)
                    {
                        // チャンネル選択(番組で指定する方法)
                        int errSelectDirectChannel = m_tabViewModel.SelectDirectChannel(
                            dialogvm.GetChannelServiceId(),
                            HowToSkipChannelAtServiceSuspend.NotSkipChannel, // 休止中であっても選局継続
                            true,
                            false);

                        // Return codes map to follow-up messages. 32 shows MSG03_07 and 81 shows
                        // MSG03_42, each as a close-type dialog with a five-second timer set. Any
                        // other nonzero code is only logged, and 0 leads to nothing further.
                        if (errSelectDirectChannel == 32)
                        {
                            // CreateDialog can return null; in that case no message is shown for
                            // this code.
                            DialogViewModel? tmpDialogvm = m_tabViewModel.MainWindowViewModel.CreateDialog(MessageID.MSG03_07, DialogType.Close, null);
                            if (tmpDialogvm != null)
                            {
                                // The TimeSpan arguments are hours, minutes and seconds, so (0, 0,
                                // 5) gives five seconds.
                                tmpDialogvm.SetTimer(new TimeSpan(0, 0, 5));
                                tmpDialogvm.ShowMessageAsync(null);
                            }
                        }
                        else if (errSelectDirectChannel == 81)
                        {
                            // 国外使用中
                            DialogViewModel? tmpDialogvm = m_tabViewModel.MainWindowViewModel.CreateDialog(MessageID.MSG03_42, DialogType.Close, null);
                            if (tmpDialogvm != null)
                            {
                                tmpDialogvm.SetTimer(new TimeSpan(0, 0, 5));
                                tmpDialogvm.ShowMessageAsync(null);
                            }
                        }
                        else if (errSelectDirectChannel != 0)
                        {
                            // Device ID and view state are logged alongside the unmapped code, so
                            // the failing selection can be matched to its view.
                            AppTrace.Debug("EventDispatcher_CASubstitution:errSelectDirectChannel=" + errSelectDirectChannel
                                + ", deviceID=" + m_mediaPlayer.DeviceID
                                + ", State=" + ViewRecPlayViewModelState, "[VM:Event]"); // #PIXELAUITEST-42
                        }
                    }
                }
            }
            // The early returns inside the lock skip this line, so ignored closes log an entry
            // without an exit.
            AppTrace.Debug("Exit CASubstitution_RequestClose", "[VM:EventCallback]");
        }


        /// <summary>
        /// 録画中に問い合わせダイアログ#CloseRecordUndecidedMessage#
        /// </summary>
        private void CloseRecordUndecidedMessage(uint contentId)
        {
            // Each undecided-recording dialog closes only when its content ID equals contentId; a
            // dialog shown for another recording stays open. The two IDs are checked
            // independently, so both can close in one call.
            if (m_tabViewModel.MainWindowViewModel.CheckSameDialogCreated(MessageID.MSG08_21))
            {
                DialogViewModel dialogvm = m_tabViewModel.MainWindowViewModel.GetDialogViewModelInstance(MessageID.MSG08_21);
                if (dialogvm.GetContentId() == contentId)
                {
                    dialogvm.CloseDialog();
                }
            }
            if (m_tabViewModel.MainWindowViewModel.CheckSameDialogCreated(MessageID.MSG08_30))
            {
                DialogViewModel dialogvm = m_tabViewModel.MainWindowViewModel.GetDialogViewModelInstance(MessageID.MSG08_30);
                if (dialogvm.GetContentId() == contentId)
                {
                    dialogvm.CloseDialog();
                }
            }
        }


        /// <summary>
        /// ServiceTypeがTV系かを返します。#IsTVService#
        /// </summary>
        /// <returns>true:TV系, false:TV系以外</returns>
        private bool IsTVService()
        {
            // Starts as null, so any path that cannot read channel info reaches the false at the
            // end.
            Ixtevik.DigitalTV.ChannelInfo? channelInfo = null;
            // Only a ViewRecPlayer exposes the recorder to query; for any other player type the
            // method returns false.
            if (m_mediaPlayer is ViewRecPlayer viewRecPlayer)
            {
                // IRecord is asserted non-null here. The out parameter can still come back null,
                // and the next check handles that case.
                viewRecPlayer.IRecord!.GetChannelInfo(out channelInfo);
                if (channelInfo != null)
                {
                    // Six radio and data service types return false. Every other value, including
                    // any type not listed here, counts as TV and returns true.
                    switch(channelInfo.ServiceType)
                    {
                        case ServiceType.TempRadio:     // ラジオ/データはFALSE
                        case ServiceType.PromotionRadio:  // ラジオ/データはFALSE
                        case ServiceType.Radio:      // ラジオ/データはFALSE
                        case ServiceType.TempData:   // ラジオ/データはFALSE
                        case ServiceType.PromotionData:  // ラジオ/データはFALSE
                        case ServiceType.Data:       // ラジオ/データはFALSE
                            AppTrace.Info("IsTVService:ServiceType is Radio or Data", "[VM:ViewRecPlayVM]");
                            return false;   // ラジオ/データはサムネイル抽出しない
                        default:            // TV系
                            return true;
                    }
                }
            }

            // Reached when the player is not a ViewRecPlayer or channel info is null, so a service
            // type that cannot be read blocks extraction.
            return false;    // 取得不可時はTV系以外として扱う
        }


        /// <summary>
        /// サムネイル抽出・リアルタイム抽出を行うかを返します。
        /// <para/>#IsExtract#
        /// </summary>
        /// <returns>true：抽出する false：抽出しない</returns>
        private bool IsExtract()
        {
            // ADTV is tested first, so ADTV content never triggers the recorder query in
            // IsTVService. Extraction is allowed only when none of the three checks rejects the
            // content.
            if (m_contentMetadata.BroadcastingType == BroadcastingType.ADTV)
            {
                AppTrace.Info("IsExtract():ADTV -> no extract", "[VM:Create]");
                return false;
            }

            // サムネイルが作成されていない件を修正
            // ラジオなど、音声データのみの場合には抽出しないように変更　START
            if (!IsTVService())
            {
                AppTrace.Info("IsExtract():NotTVService -> no extract", "[VM:Create]");
                return false;
            }
            // ラジオなど、音声データのみの場合には抽出しないように変更　END

            if (m_contentMetadata.RecordParameter.DivideRecordFile)
            {
                AppTrace.Info("IsExtract():DivideRecordFile -> no extract", "[VM:Create]");
                return false;
            }

            // Example: non-ADTV content on a TV service type with DivideRecordFile false returns
            // true here. The same content with DivideRecordFile true returns false at the third
            // check.
            return true;
        }


        /// <summary>
        /// サムネイル抽出を開始します。#StartThumbnailCreate#
        /// </summary>
        private void StartThumbnailCreate()
        {
            // All checks and the SDK call share the s_syncModel lock, so IsExtract and the
            // thumbnail calls read the same metadata state.
            lock (MainWindowViewModel.s_syncModel)
            {
                // #PIXELAHDD-322
                if (!IsExtract())
                {
                    AppTrace.Info("StartThumbnailCreate(ViewRecPlayViewModel):NoExtract", "[VM:Create]");
                    return;
                }

                // A non-empty ThumbnailFileName is taken to mean creation has already begun, so it
                // is not started again. Only an empty name lets the method continue.
                if (m_contentMetadata.ThumbnailFileName.Length != 0)
                {
                    AppTrace.Info("StartThumbnailCreate(ViewRecPlayViewModel):Creating", "[VM:Create]");
                    return;
                }

                // The SDK must be initialized before LayerManager's thumbnail interface is used
                // below.
                if (!LayerManager.GetInstance().IsSdkInitialized)
                {
                    // SDK初期化が行われていない場合は何もしない
                    AppTrace.Info("StartThumbnailCreate(ViewRecPlayViewModel):SDK isn't initialized", "[VM:Create]");
                    return;
                }

                // サムネイル抽出する？
                IThumbnail iThumbnail = LayerManager.GetInstance().IThumbnail;
                // IsCreatable returns a status code and gives its answer through isCreatable. That
                // answer is only read when PixResult.IsSuccess accepts the status.
                int result = iThumbnail.IsCreatable(m_contentsId, out bool isCreatable);
                if (PixResult.IsSuccess(result))
                {
                    if (isCreatable == true)
                    {
                        result = iThumbnail.StartCreate(m_contentsId); // サムネイル作成開始
                        // ToString("X") writes the result in hexadecimal; for example, 255 is
                        // logged as FF. No branch depends on this result.
                        AppTrace.Debug("StartThumbnailCreate(ViewRecPlayViewModel):StartCreate : result = 0x" + result.ToString("X"), "[VM:Extract]");
                   }
                    else
                    {
                        AppTrace.Debug("StartThumbnailCreate(ViewRecPlayViewModel):Not Extractable", "[VM:Extract]");
                    }
                }
                else
                {
                    AppTrace.Info("StartThumbnailCreate(ViewRecPlayViewModel):IsExtractable Fialed", "[VM:Extract]");
                }
            }
        }


        /// <summary>
        /// リアルタイム抽出を開始します。#StartRealtimeExtract#
        /// </summary>
        private void StartRealtimeExtract()
        {
            // Declared outside both lock blocks because the view model is created between them.
            ExtractProgressViewModel extractProgressVM;
            // The first lock does the eligibility checks: the SDK is ready, the user setting is
            // on, IsExtract passes, and no extraction is already marked as running.
            lock (MainWindowViewModel.s_syncModel)
            {
                // #PIXELAHDD-322
                if (!LayerManager.GetInstance().IsSdkInitialized)
                {
                    // SDK初期化が行われていない場合は何もしない
                    AppTrace.Info("StartRealtimeExtract(ViewRecPlayViewModel):SDK isn't initialized", "[VM:Extract]");
                    return;
                }

                // RealtimeExtractEnabled is read on every call, so a change to the setting affects
                // the next call.
                if (LayerManager.GetInstance().IAppSetting.RealtimeExtractEnabled == false)
                {
                    // リアルタイム解析の設定が利用しないになっている場合は何もしない
                    AppTrace.Info("StartRealtimeExtract(ViewRecPlayViewModel):RealtimeExtract is not enabled by user setting", "[VM:Extract]");
                    return;
                }

                // #PIXELAHDD-322
                if (!IsExtract())
                {
                    AppTrace.Info("StartRealtimeExtract(ViewRecPlayViewModel):NoExtract", "[VM:Create]");
                    return;
                }

                // An AppExtractionState of Extracting stops a second start for the same content.
                if (m_contentMetadata.AppExtractionState == AppExtractionState.Extracting)
                {
                    AppTrace.Info("StartRealtimeExtract(ViewRecPlayViewModel):Extracting", "[VM:Extract]");
                    return;
                }
            }

            // The progress view model is built outside the lock. If the second block returns early
            // or the start fails, it is never registered.
            extractProgressVM = new ExtractProgressViewModel(m_contentsId, false, m_tabViewModel.MainWindowViewModel);

            lock (MainWindowViewModel.s_syncModel)
            {
                // SDK initialization is checked again because the lock was released while the
                // progress view model was created, and the state may have changed in between.
                if (!LayerManager.GetInstance().IsSdkInitialized)
                {
                    // SDK初期化が行われていない場合は何もしない
                    AppTrace.Info("StartRealtimeExtract(ViewRecPlayViewModel):SDK isn't initialized", "[VM:Extract]");
                    return;
                }

                // 抽出可否判定
                IExtract iExtract = LayerManager.GetInstance().IExtract;
                // IsExtractable works like IsCreatable: the out flag is only read when the status
                // code is a success.
                int result = iExtract.IsExtractable(m_contentsId, out bool isExtractable);
                if (PixResult.IsSuccess(result))
                {
                    if (isExtractable)
                    {   // 抽出対象
                        result = iExtract.StartExtract(m_contentsId, Ixtevik.DigitalTV.Type.ExtractMode.EM_ONLY_DEMUX);

                        // The progress view model joins ExtractViewModelList, keyed by
                        // m_contentsId, only after StartExtract succeeds. A failed start leaves no
                        // progress entry, and its code is only logged.
                        if(PixResult.IsSuccess(result))
                        {
                            // 成功した場合のみプログレスバー表示対象に
                            m_tabViewModel.MainWindowViewModel.ExtractViewModelList.Add(m_contentsId, extractProgressVM);
                        }

                        AppTrace.Debug("StartRealtimeExtract(ViewRecPlayViewModel):StartExtract : result = 0x" + result.ToString("X"), "[VM:Extract]");
                    }
                    else
                    {   // 音声データ等、抽出対象外
                        // Content the SDK reports as not extractable is marked CanNotExtract in
                        // the content store. A failed IsExtractable status, by contrast, changes
                        // no state and is only logged.
                        LayerManager.GetInstance().IContent.SetAppExtractionState(m_contentsId, AppExtractionState.CanNotExtract);
                        AppTrace.Debug("StartRealtimeExtract(ViewRecPlayViewModel):Not Extractable", "[VM:Extract]");
                    }
                }
                else
                {
                    AppTrace.Info("StartRealtimeExtract(ViewRecPlayViewModel):IsExtractable Fialed", "[VM:Extract]");
                }
            }
        }


        /// <summary>
        /// チャンネル切替完了処理を取得する#EventDispatcher_ChannelSelectComplete#
        /// <para/>チャンネル選択が完了した、またはチャンネル選択中にエラーか発生したときに、
        /// チャンネル選択したデバイスが正常に選局できなかったことを通知するイベントを受信したときの処理
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="args"></param>
        private void EventDispatcher_ChannelSelectComplete(object sender, ReadOnlyCollection<object> args)
        {
            // For this view's own device, updates the view state and the per-selection flags under
            // the lock, then makes the screen visible.
            AppTrace.Debug("Enter EventDispatcher_ChannelSelectComplete", "[VM:Event]");
            // When the tab reports that it handled the completion itself, this handler returns
            // before taking the lock and leaves screen visibility as it was.
            if(m_tabViewModel.ProcessAfterSelectChannelComplete())
            {
                // タブのチャンネル切替完了status起因の場合は処理を行わず、返す
                return;
            }

            lock (MainWindowViewModel.s_syncModel)
            {
                if (!LayerManager.GetInstance().IsSdkInitialized)
                {
                    AppTrace.Debug("EventDispatcher_ChannelSelectComplete:SDK isn't initialized, state=" + ViewRecPlayViewModelState, "[VM:Event]");
                    return;
                }

                // A view whose player has not been created ignores completion events.
                if (ViewRecPlayViewModelState == State.ViewRecPlayerNotCreatedState)
                {
                    return;
                }

                // args[0] must hold a boxed uint device ID. Events for other devices are ignored,
                // so each view reacts only to its own device.
                if (m_mediaPlayer.DeviceID != (uint)args[0])
                {
                    return;
                }

                AppTrace.Debug("EventDispatcher_ChannelSelectComplete: deviceID=" + m_mediaPlayer.DeviceID
                    + ", State=" + ViewRecPlayViewModelState, "[VM:Event]"); // #PIXELAUITEST-42

                // Only the created state can move to PreviewState, and only when the tuner reports
                // preview. In every other state, the flags below are set without a state change.
                if (ViewRecPlayViewModelState == State.ViewRecPlayerCreatedState)
                {
                    if (m_mediaPlayer is ViewRecPlayer viewRecPlayer)
                    {
                        bool isPreview = viewRecPlayer.ITuner!.IsPreview;
                        if (isPreview)
                        {
                            ViewRecPlayViewModelState = State.PreviewState;
                        }
                    }
                    else
                    {
                        // In the created state, a player that is not a ViewRecPlayer returns here,
                        // without setting the flags or showing the screen.
                        AppTrace.Debug("EventDispatcher_ChannelSelectComplete:viewRecPlayer == null, State=" + ViewRecPlayViewModelState, "[VM:Event]");
                        return;
                    }
                }

                // The skip mode is reset on every completed selection, so a mode set for one
                // selection does not carry into the next.
                m_howToSkipChannelAtServiceSuspend = HowToSkipChannelAtServiceSuspend.NotSkipChannel; // サービス休止解除による選局は(ユーザー操作ではないので)Idleへは遷移しない

                m_channelSelectedOSD = true; // #PIXELAUITEST-21

                // #PIXELAHDD-7682
                m_isPermitBrowserConnect = LayerManager.GetInstance().IAppSetting.IsPermitBrowserConnect;
                // The browser-connect permission is read again from app settings, and the shown
                // flag is cleared at the same time. Both values therefore start fresh for each
                // newly selected channel.
                m_browserConnectProhibitedMessageWasShown = false;
            }
            
            // Screen visibility is set outside the lock and only on the full path; every early
            // return above leaves it unchanged.
            m_tabViewModel.ScreenViewModel.IsScreenVisible = true;
            AppTrace.Debug("Exit EventDispatcher_ChannelSelectComplete", "[VM:Event]");
        }
    }
}
