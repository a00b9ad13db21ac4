/*
 * Turns remote-control and keyboard routed events into actions on one TabViewModel. Each public
 * handler gets the tab and the event args, then runs a tab command or changes a tab property. It
 * sets args.Handled when it acts, so later handlers that skip handled events never see the key.
 * Number, arrow, Enter, Back and colour keys go first to the tab's BML input through InputBmlKey,
 * with press and release sent as separate calls; number keys 1 to 12 fall back to one-touch
 * channel selection. Audio, video, subtitle and wide-mode keys step through lists and wrap with a
 * modulus. TrickPlayCommand and PreviewCommand show an invalid-key popup for refused keys.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using Ixtevik.DTV_X.Config;
using Ixtevik.DTV_X.Model;
using Ixtevik.DTV_X.Types;
using Ixtevik.DTV_X.View.CustomPopup;
using Ixtevik.DTV_X.ViewModel;
using Ixtevik.Tracer;
using System.Windows.Controls;

namespace Ixtevik.DTV_X.View.RemoconKeyboard
{
    /// <summary>
    /// Has no fields. Every handler works only through the tab and args it is given plus the
    /// LayerManager and AppConfig statics, so handlers can be called in any order and share nothing
    /// between calls.
    /// </summary>
    static class MainWindowHandler
    {
        #region ChannelUp

        /// <summary>
        /// The event is marked handled after the command call with no state check, so a channel key
        /// never travels past this handler.
        /// </summary>
        public static void ChannelUp(TabViewModel tabViewModel, System.Windows.RoutedEventArgs args)
        {
            tabViewModel.ChannelUpCommand.Execute(null);
            args.Handled = true;
        }

        #endregion

        #region ChannelDown
        /// <summary>
        /// Same pattern as ChannelUp with the down command; Handled is set unconditionally.
        /// </summary>
        public static void ChannelDown(TabViewModel tabViewModel, System.Windows.RoutedEventArgs args)
        {
            tabViewModel.ChannelDownCommand.Execute(null);
            args.Handled = true;
        }

        #endregion

        #region Num

        /// <summary>
        /// Key 0 has no one-touch fallback: the press goes only to BML, yet the event is marked
        /// handled even when BML does not accept it.
        /// </summary>
        public static void Num0(TabViewModel tabViewModel, System.Windows.RoutedEventArgs args)
        {
            MainWindowHandler.InputBmlKey(BmlKeyCode.Key0, true, tabViewModel);
            args.Handled = true;
        }

        /// <summary>
        /// A release is marked handled only when BML accepts it; a rejected release keeps routing
        /// to other handlers.
        /// </summary>
        public static void Num0Keyup(TabViewModel tabViewModel, System.Windows.RoutedEventArgs args)
        {
            if (MainWindowHandler.InputBmlKey(BmlKeyCode.Key0, false, tabViewModel))
            {
                args.Handled = true;
            }
        }

        /// <summary>
        /// Number keys 1 to 12 share this pattern: the press goes to BML first, and only when
        /// InputBmlKey returns false does it become a one-touch channel pick. Example: pressing 5
        /// while BML does not accept keys gives false, so SelectOneTouchChannel(5) runs. The press
        /// is handled either way.
        /// </summary>
        public static void Num1(TabViewModel tabViewModel, System.Windows.RoutedEventArgs args)
        {
            if (!MainWindowHandler.InputBmlKey(BmlKeyCode.Key1, true, tabViewModel))
            {
                tabViewModel.SelectOneTouchChannel(1);
            }
            args.Handled = true;
        }

        /// <summary>
        /// The release pairs with Num1 but has no channel fallback, because only the press selects
        /// a channel; an unaccepted release stays unhandled.
        /// </summary>
        public static void Num1Keyup(TabViewModel tabViewModel, System.Windows.RoutedEventArgs args)
        {
            if (MainWindowHandler.InputBmlKey(BmlKeyCode.Key1, false, tabViewModel))
            {
                args.Handled = true;
            }
        }

        public static void Num2(TabViewModel tabViewModel, System.Windows.RoutedEventArgs args)
        {
            if (!MainWindowHandler.InputBmlKey(BmlKeyCode.Key2, true, tabViewModel))
            {
                tabViewModel.SelectOneTouchChannel(2);
            }
            args.Handled = true;
        }
        /// <summary>
        /// Each KeyUp twin sends the same BmlKeyCode with isKeyDown false, so BML sees the press
        /// and the release as two separate inputs.
        /// </summary>
        public static void Num2Keyup(TabViewModel tabViewModel, System.Windows.RoutedEventArgs args)
        {
            if (MainWindowHandler.InputBmlKey(BmlKeyCode.Key2, false, tabViewModel))
            {
                args.Handled = true;
            }
        }

        public static void Num3(TabViewModel tabViewModel, System.Windows.RoutedEventArgs args)
        {
            if (!MainWindowHandler.InputBmlKey(BmlKeyCode.Key3, true, tabViewModel))
            {
                tabViewModel.SelectOneTouchChannel(3);
            }
            args.Handled = true;
        }
        public static void Num3Keyup(TabViewModel tabViewModel, System.Windows.RoutedEventArgs args)
        {
            if (MainWindowHandler.InputBmlKey(BmlKeyCode.Key3, false, tabViewModel))
            {
                args.Handled = true;
            }
        }

        public static void Num4(TabViewModel tabViewModel, System.Windows.RoutedEventArgs args)
        {
            if (!MainWindowHandler.InputBmlKey(BmlKeyCode.Key4, true, tabViewModel))
            {
                tabViewModel.SelectOneTouchChannel(4);
            }
            args.Handled = true;
        }

        public static void Num4Keyup(TabViewModel tabViewModel, System.Windows.RoutedEventArgs args)
        {
            if (MainWindowHandler.InputBmlKey(BmlKeyCode.Key4, false, tabViewModel))
            {
                args.Handled = true;
            }
        }

        public static void Num5(TabViewModel tabViewModel, System.Windows.RoutedEventArgs args)
        {
            if (!MainWindowHandler.InputBmlKey(BmlKeyCode.Key5, true, tabViewModel))
            {
                tabViewModel.SelectOneTouchChannel(5);
            }
            args.Handled = true;
        }

        public static void Num5Keyup(TabViewModel tabViewModel, System.Windows.RoutedEventArgs args)
        {
            if (MainWindowHandler.InputBmlKey(BmlKeyCode.Key5, false, tabViewModel))
            {
                args.Handled = true;
            }
        }

        public static void Num6(TabViewModel tabViewModel, System.Windows.RoutedEventArgs args)
        {
            if (!MainWindowHandler.InputBmlKey(BmlKeyCode.Key6, true, tabViewModel))
            {
                tabViewModel.SelectOneTouchChannel(6);
            }
            args.Handled = true;
        }

        public static void Num6Keyup(TabViewModel tabViewModel, System.Windows.RoutedEventArgs args)
        {
            if (MainWindowHandler.InputBmlKey(BmlKeyCode.Key6, false, tabViewModel))
            {
                args.Handled = true;
            }
        }
        public static void Num7(TabViewModel tabViewModel, System.Windows.RoutedEventArgs args)
        {
            if (!MainWindowHandler.InputBmlKey(BmlKeyCode.Key7, true, tabViewModel))
            {
                tabViewModel.SelectOneTouchChannel(7);
            }
            args.Handled = true;
        }

        public static void Num7Keyup(TabViewModel tabViewModel, System.Windows.RoutedEventArgs args)
        {
            if (MainWindowHandler.InputBmlKey(BmlKeyCode.Key7, false, tabViewModel))
            {
                args.Handled = true;
            }
        }
        public static void Num8(TabViewModel tabViewModel, System.Windows.RoutedEventArgs args)
        {
            if (!MainWindowHandler.InputBmlKey(BmlKeyCode.Key8, true, tabViewModel))
            {
                tabViewModel.SelectOneTouchChannel(8);
            }
            args.Handled = true;
        }

        public static void Num8Keyup(TabViewModel tabViewModel, System.Windows.RoutedEventArgs args)
        {
            if (MainWindowHandler.InputBmlKey(BmlKeyCode.Key8, false, tabViewModel))
            {
                args.Handled = true;
            }
        }

        public static void Num9(TabViewModel tabViewModel, System.Windows.RoutedEventArgs args)
        {
            if (!MainWindowHandler.InputBmlKey(BmlKeyCode.Key9, true, tabViewModel))
            {
                tabViewModel.SelectOneTouchChannel(9);
            }
            args.Handled = true;
        }

        public static void Num9Keyup(TabViewModel tabViewModel, System.Windows.RoutedEventArgs args)
        {
            if (MainWindowHandler.InputBmlKey(BmlKeyCode.Key9, false, tabViewModel))
            {
                args.Handled = true;
            }
        }

        /// <summary>
        /// Keys 10 to 12 follow the same path, passing one-touch numbers 10, 11 and 12 to
        /// SelectOneTouchChannel.
        /// </summary>
        public static void Num10(TabViewModel tabViewModel, System.Windows.RoutedEventArgs args)
        {
            if (!MainWindowHandler.InputBmlKey(BmlKeyCode.Key10, true, tabViewModel))
            {
                tabViewModel.SelectOneTouchChannel(10);
            }
            args.Handled = true;
        }

        public static void Num10Keyup(TabViewModel tabViewModel, System.Windows.RoutedEventArgs args)
        {
            if (MainWindowHandler.InputBmlKey(BmlKeyCode.Key10, false, tabViewModel))
            {
                args.Handled = true;
            }
        }

        public static void Num11(TabViewModel tabViewModel, System.Windows.RoutedEventArgs args)
        {
            if (!MainWindowHandler.InputBmlKey(BmlKeyCode.Key11, true, tabViewModel))
            {
                tabViewModel.SelectOneTouchChannel(11);
            }
            args.Handled = true;
        }

        public static void Num11Keyup(TabViewModel tabViewModel, System.Windows.RoutedEventArgs args)
        {
            if (MainWindowHandler.InputBmlKey(BmlKeyCode.Key11, false, tabViewModel))
            {
                args.Handled = true;
            }
        }

        public static void Num12(TabViewModel tabViewModel, System.Windows.RoutedEventArgs args)
        {
            if (!MainWindowHandler.InputBmlKey(BmlKeyCode.Key12, true, tabViewModel))
            {
                tabViewModel.SelectOneTouchChannel(12);
            }
            args.Handled = true;
        }

        public static void Num12Keyup(TabViewModel tabViewModel, System.Windows.RoutedEventArgs args)
        {
            if (MainWindowHandler.InputBmlKey(BmlKeyCode.Key12, false, tabViewModel))
            {
                args.Handled = true;
            }
        }


        #endregion


        /// <summary>
        /// The playback handlers from here to NextChapter each run one tab command with no state
        /// check and always mark the event handled.
        /// </summary>
        public static void FastForward(TabViewModel tabViewModel, System.Windows.RoutedEventArgs args)
        {
            tabViewModel.FastFowardPlayCommand.Execute(null);
            args.Handled = true;
        }

        public static void Rewind(TabViewModel tabViewModel, System.Windows.RoutedEventArgs args)
        {
            tabViewModel.FastReversePlayCommand.Execute(null);
            args.Handled = true;
        }

        public static void SkipForward(TabViewModel tabViewModel, System.Windows.RoutedEventArgs args)
        {
            tabViewModel.ForwardTimeSkipCommand.Execute(null);
            args.Handled = true;
        }

        public static void SkipBackward(TabViewModel tabViewModel, System.Windows.RoutedEventArgs args)
        {
            tabViewModel.BackwardTimeSkipCommand.Execute(null);
            args.Handled = true;
        }

        public static void Head(TabViewModel tabViewModel, System.Windows.RoutedEventArgs args)
        {
            tabViewModel.GotoHeadPositionCommand.Execute(null);
            args.Handled = true;
        }

        public static void Tail(TabViewModel tabViewModel, System.Windows.RoutedEventArgs args)
        {
            tabViewModel.GotoTailPositionCommand.Execute(null);
            args.Handled = true;
        }
        /// <summary>
        /// Chapter skip handlers are also the targets that the adaptive skip methods below delegate
        /// to.
        /// </summary>
        public static void BackChapter(TabViewModel tabViewModel, System.Windows.RoutedEventArgs args)
        {
            tabViewModel.ChapterSkipBackCommand.Execute(null);
            args.Handled = true;
        }

        public static void NextChapter(TabViewModel tabViewModel, System.Windows.RoutedEventArgs args)
        {
            tabViewModel.ChapterSkipForwardCommand.Execute(null);
            args.Handled = true;
        }

        /// <summary>
        /// The skip direction follows the app setting. Any SkipType other than Time, not only a
        /// chapter value, falls through to chapter skip.
        /// </summary>
        public static void AdaptiveSkipForward(TabViewModel tabViewModel, System.Windows.RoutedEventArgs args)
        {
            // The setting is read on every press, so a SkipType change takes effect on the next
            // key press with nothing cached here.
            var setting = LayerManager.GetInstance().IAppSetting;
            if (SkipType.Time == setting.SkipType)
            {
                // The delegated handler sets Handled, so neither adaptive method touches args
                // itself.
                SkipForward(tabViewModel, args);
            }
            else
            {
                NextChapter(tabViewModel, args);
            }
        }
        /// <summary>
        /// Mirror of AdaptiveSkipForward. Time gives a time skip back, and every other setting
        /// gives a chapter skip back.
        /// </summary>
        public static void AdaptiveSkipBackward(TabViewModel tabViewModel, System.Windows.RoutedEventArgs args)
        {
            var setting = LayerManager.GetInstance().IAppSetting;
            if (SkipType.Time == setting.SkipType)
            {
                SkipBackward(tabViewModel, args);
            }
            else
            {
                BackChapter(tabViewModel, args);
            }
        }

        #region Pause
        /// <summary>
        /// No state check here: the command runs in every tab state and the event is always
        /// handled.
        /// </summary>
        public static void Pause(TabViewModel tabViewModel, System.Windows.RoutedEventArgs args)
        {
            tabViewModel.PausePlayCommand.Execute(null);
            args.Handled = true;
        }

        public static void Play(TabViewModel tabViewModel, System.Windows.RoutedEventArgs args)
        {
            tabViewModel.RePlayCommand.Execute(null);
            args.Handled = true;
        }

        #endregion

        #region CollaboPause

        /// <summary>
        /// Issues the same command as Pause, and CollaboPlay issues the same command as Play.
        /// </summary>
        public static void CollaboPause(TabViewModel tabViewModel, System.Windows.RoutedEventArgs args)
        {
            tabViewModel.PausePlayCommand.Execute(null);
            args.Handled = true;
        }
        public static void CollaboPlay(TabViewModel tabViewModel, System.Windows.RoutedEventArgs args)
        {
            tabViewModel.RePlayCommand.Execute(null);
            args.Handled = true;
        }

        #endregion

        #region Stop

        /// <summary>
        /// Picks the stop command by tab state: the three time-shift states stop playback, while
        /// preview and live-record states stop recording. States not listed fall out of the switch
        /// with Handled left false, so the event keeps routing.
        /// </summary>
        public static void Stop(TabViewModel tabViewModel, System.Windows.RoutedEventArgs args)
        {
            switch (tabViewModel.TabViewModelState)
            {
                case TabViewModel.State.TimeShiftPreviewState:
                case TabViewModel.State.TimeShiftPreviewStopState:
                case TabViewModel.State.TimeShiftRecordState:
                    tabViewModel.StopPlayCommand.Execute(null);
                    args.Handled = true;
                    break;
                case TabViewModel.State.PreviewState:
                case TabViewModel.State.LiveRecordState:
                case TabViewModel.State.LiveReserveRecordState:
                    tabViewModel.StopRecButtonCommand.Execute(null);
                    args.Handled = true;
                    break;
                case TabViewModel.State.BackgroundRecordState:
                    //前面録画をしないとき(地デジチューナ上限数を超えている（=最低一つ、地デジテレビ画面に切り替えられないチューナが存在する）ときふくむ)はTVの停止は許可しない、次見(前面リアルタイム視聴で空いているチューナが存在する)の停止はありとする
                    if (!AppConfig.CanRecordForeground && tabViewModel.CanStopRecord)
                    {
                        // This condition matches the BackgroundRecordState check in
                        // TrickPlayCommand, which returns without a popup for Stop in exactly this
                        // case, so the two handlers agree on when Stop is allowed.
                        tabViewModel.StopRecButtonCommand.Execute(null);
                        args.Handled = true;
                    }
                    break;
            }
        }

        #endregion

        #region Arrow

        /// <summary>
        /// Arrow keys reach only BML. Handled is set just when InputBmlKey succeeds; otherwise the
        /// event is left for other handlers.
        /// </summary>
        public static void Up(TabViewModel tabViewModel, System.Windows.RoutedEventArgs args)
        {
            if (MainWindowHandler.InputBmlKey(BmlKeyCode.Up, true, tabViewModel))
            {
                args.Handled = true;
            }
        }

        /// <summary>
        /// The release goes to BML as its own call, with isKeyDown false.
        /// </summary>
        public static void UpKeyup(TabViewModel tabViewModel, System.Windows.RoutedEventArgs args)
        {
            if (MainWindowHandler.InputBmlKey(BmlKeyCode.Up, false, tabViewModel))
            {
                args.Handled = true;
            }
        }

        public static void Down(TabViewModel tabViewModel, System.Windows.RoutedEventArgs args)
        {
            if (MainWindowHandler.InputBmlKey(BmlKeyCode.Down, true, tabViewModel))
            {
                args.Handled = true;
            }
        }

        public static void DownKeyup(TabViewModel tabViewModel, System.Windows.RoutedEventArgs args)
        {
            if (MainWindowHandler.InputBmlKey(BmlKeyCode.Down, false, tabViewModel))
            {
                args.Handled = true;
            }
        }

        public static void Left(TabViewModel tabViewModel, System.Windows.RoutedEventArgs args)
        {
            if (MainWindowHandler.InputBmlKey(BmlKeyCode.Left, true, tabViewModel))
            {
                args.Handled = true;
            }
        }
        public static void LeftKeyup(TabViewModel tabViewModel, System.Windows.RoutedEventArgs args)
        {
            if (MainWindowHandler.InputBmlKey(BmlKeyCode.Left, false, tabViewModel))
            {
                args.Handled = true;
            }
        }

        public static void Right(TabViewModel tabViewModel, System.Windows.RoutedEventArgs args)
        {
            if (MainWindowHandler.InputBmlKey(BmlKeyCode.Right, true, tabViewModel))
            {
                args.Handled = true;
            }
        }

        public static void RightKeyup(TabViewModel tabViewModel, System.Windows.RoutedEventArgs args)
        {
            if (MainWindowHandler.InputBmlKey(BmlKeyCode.Right, false, tabViewModel))
            {
                args.Handled = true;
            }
        }

        /// <summary>
        /// Enter and Back follow the arrow pattern, so a key BML does not accept is not swallowed.
        /// </summary>
        public static void Enter(TabViewModel tabViewModel, System.Windows.RoutedEventArgs args)
        {
            if (MainWindowHandler.InputBmlKey(BmlKeyCode.Enter, true, tabViewModel))
            {
                args.Handled = true;
            }
        }

        public static void EnterKeyup(TabViewModel tabViewModel, System.Windows.RoutedEventArgs args)
        {
            if (MainWindowHandler.InputBmlKey(BmlKeyCode.Enter, false, tabViewModel))
            {
                args.Handled = true;
            }
        }

        public static void Back(TabViewModel tabViewModel, System.Windows.RoutedEventArgs args)
        {
            if (MainWindowHandler.InputBmlKey(BmlKeyCode.Back, true, tabViewModel))
            {
                args.Handled = true;
            }
        }

        public static void BackKeyup(TabViewModel tabViewModel, System.Windows.RoutedEventArgs args)
        {
            if (MainWindowHandler.InputBmlKey(BmlKeyCode.Back, false, tabViewModel))
            {
                args.Handled = true;
            }
        }

        #endregion

        #region Blue

        /// <summary>
        /// Colour keys go only to BML, press and release separately, and each is handled only when
        /// accepted.
        /// </summary>
        public static void Blue(TabViewModel tabViewModel, System.Windows.RoutedEventArgs args)
        {
            if (MainWindowHandler.InputBmlKey(BmlKeyCode.Blue, true, tabViewModel))
            {
                args.Handled = true;
            }
        }

        public static void BlueKeyup(TabViewModel tabViewModel, System.Windows.RoutedEventArgs args)
        {
            if (MainWindowHandler.InputBmlKey(BmlKeyCode.Blue, false, tabViewModel))
            {
                args.Handled = true;
            }
        }

        #endregion

        #region Red

        public static void Red(TabViewModel tabViewModel, System.Windows.RoutedEventArgs args)
        {
            if (MainWindowHandler.InputBmlKey(BmlKeyCode.Red, true, tabViewModel))
            {
                args.Handled = true;
            }
        }

        public static void RedKeyup(TabViewModel tabViewModel, System.Windows.RoutedEventArgs args)
        {
            if (MainWindowHandler.InputBmlKey(BmlKeyCode.Red, false, tabViewModel))
            {
                args.Handled = true;
            }
        }

        #endregion

        #region Green

        public static void Green(TabViewModel tabViewModel, System.Windows.RoutedEventArgs args)
        {
            if (MainWindowHandler.InputBmlKey(BmlKeyCode.Green, true, tabViewModel))
            {
                args.Handled = true;
            }
        }

        public static void GreenKeyup(TabViewModel tabViewModel, System.Windows.RoutedEventArgs args)
        {
            if (MainWindowHandler.InputBmlKey(BmlKeyCode.Green, false, tabViewModel))
            {
                args.Handled = true;
            }
        }

        #endregion

        #region Yellow

        public static void Yellow(TabViewModel tabViewModel, System.Windows.RoutedEventArgs args)
        {
            if (MainWindowHandler.InputBmlKey(BmlKeyCode.Yellow, true, tabViewModel))
            {
                args.Handled = true;
            }
        }

        public static void YellowKeyup(TabViewModel tabViewModel, System.Windows.RoutedEventArgs args)
        {
            if (MainWindowHandler.InputBmlKey(BmlKeyCode.Yellow, false, tabViewModel))
            {
                args.Handled = true;
            }
        }

        #endregion

        #region Rec

        /// <summary>
        /// Tries three cases in order: start live recording if allowed, else step the off timer
        /// while recording, else run the record command in file playback with tunerless mode.
        /// </summary>
        public static void Record(TabViewModel tabViewModel, System.Windows.RoutedEventArgs args)
        {
            if (tabViewModel.CanStartLiveRecord)
            {
                tabViewModel.RecButtonCommand.Execute(null);
            }
            else if (tabViewModel.IsLiveRecording)
            {
                // Each press during live recording moves the off timer one step: UnLimited →
                // EndOfEvent → EndOfNextEvent → UnLimited.
                var curr = tabViewModel.RecOffTimerType;
                var next = NextType(curr);
                // The new type is applied at once; a current type NextType does not know resets to
                // UnLimited through its default branch.
                tabViewModel.SetRecordOffTimer(next);
            }
            else if (tabViewModel.TabViewModelState == TabViewModel.State.FilePlayState && tabViewModel.MainWindowViewModel.IsTunerlessMode)
            {
                // Tunerless file playback is the only other state in which Record does anything
                // once live recording cannot start.
                tabViewModel.RecButtonCommand.Execute(null);
            }

            // Handled is set even when no branch ran, so a Record press is never passed on.
            args.Handled = true;
        }

        #endregion

        #region SubAudio

        /// <summary>
        /// Steps the active audio track through AudioTypeInfos. A list entry matches the current
        /// track only when both AudioComponentTag and DualMono are equal.
        /// </summary>
        public static void SubAudio(TabViewModel tabViewModel, System.Windows.RoutedEventArgs args)
        {
            List<AudioTypeInfo> audioTypeInfos = tabViewModel.AudioTypeInfos;
            // 初期状態未に音声取得完了しておらず音声０件の状態でキーが押された場合処理しない
            if (audioTypeInfos.Count == 0) return;
            AudioTypeInfo info = tabViewModel.ActiveAudioTypeInfo;
            // FindIndex returns -1 when the active info is not in the list; -1 + 1 gives 0, so the
            // cycle restarts at the first entry.
            int index = audioTypeInfos.FindIndex(delegate (AudioTypeInfo cur)
            {
                return (cur.AudioComponentTag == info.AudioComponentTag
                    && cur.DualMono == info.DualMono);
            });
            // Example: three tracks with the active one at index 2 gives (2 + 1) % 3 = 0, wrapping
            // to the first. The empty check above keeps the modulus from being zero.
            index = (index + 1) % audioTypeInfos.Count;
            // The next press starts its search from this newly set value.
            tabViewModel.ActiveAudioTypeInfo = audioTypeInfos[index];
            args.Handled = true;
        }

        #endregion

        #region Display

        public static void Display(TabViewModel tabViewModel, System.Windows.RoutedEventArgs args)
        {
            // Video switching runs only in MPEG-2 mode and only with at least two tags. Both early
            // returns leave Handled false and only write a debug trace.
            if (!tabViewModel.IsMPEG2Mode)
            {
                AppTrace.Debug("Display : H.264ES映像のため映像切換できない", "[V:MainWindowHandler]");
                return;
            }

            List<byte> videoComponentTags = tabViewModel.VideoComponentTags;
            if (2 > videoComponentTags.Count)
            {
                AppTrace.Debug("Display : videoComponentTags.Count < 2", "[V:MainWindowHandler]");
                return;
            }

            // A missing active tag gives -1, so the next pick is index 0. Example: with two tags
            // and the second one active, (1 + 1) % 2 = 0 selects the first.
            int index = videoComponentTags.FindIndex(delegate (byte cur)
            {
                return cur == tabViewModel.ActiveVideoComponentTag;
            });
            index = (index + 1) % videoComponentTags.Count;
            tabViewModel.ActiveVideoComponentTag = videoComponentTags[index];
            args.Handled = true;
        }

        #endregion

        #region ClosedCaptioning

        public static void ClosedCaptioning(TabViewModel tabViewModel, System.Windows.RoutedEventArgs args)
        {
            // Same wrapping cycle for subtitles. An empty list returns unhandled, and an active
            // subtitle not in the list moves to the first entry.
            List<SubtitleType> subtitles = tabViewModel.Subtitles;
            if (subtitles.Count == 0) return;
            int index = subtitles.FindIndex(delegate (SubtitleType cur)
            {
                return cur == tabViewModel.ActiveSubtitle;
            });
            // Example: two subtitles with index 0 active gives (0 + 1) % 2 = 1.
            index = (index + 1) % subtitles.Count;
            tabViewModel.ActiveSubtitle = subtitles[index];
            args.Handled = true;
        }

        #endregion

        #region Wide

        /// <summary>
        /// Steps VideoWideModeType to the next enum value. Enum.GetValues returns the values
        /// ordered by their underlying value, so the cycle follows that order and wraps from the
        /// last value to the first.
        /// </summary>
        public static void Zoom(TabViewModel tabViewModel, System.Windows.RoutedEventArgs args)
        {
            VideoWideModeType[] arrayViewType = Enum.GetValues(typeof(VideoWideModeType)) as VideoWideModeType[];
            VideoWideModeType viewModelType = tabViewModel.VideoWideModeType;
            int currentNum = Array.IndexOf<VideoWideModeType>(arrayViewType, viewModelType);
            // A current value that is not a declared member, such as an integer cast to the enum,
            // is logged and the event is left unhandled, since this return is outside the try.
            if (currentNum == -1)
            {
                AppTrace.Warn("Zoom() Unknown VideoWideModeType: " + tabViewModel.VideoWideModeType.ToString(), "[V:RemoconKeyboard]");
                return;
            }

            // Any exception from the property setter is logged as an error and not rethrown.
            try
            {
                // Example: with four enum values and the current at index 3, (3 + 1) % 4 = 0 gives
                // the first value.
                VideoWideModeType type = arrayViewType[(currentNum + 1) % arrayViewType.Length];
                tabViewModel.VideoWideModeType = type;
            }
            catch (Exception ex)
            {
                AppTrace.Error(ex.ToString(), "[V:RemoconKeyboard]");
            }
            finally
            {
                // finally marks the event handled on both the success path and the exception path.
                args.Handled = true;
            }
        }


        #endregion

        #region not exec command handler

        /// <summary>
        /// Shows the invalid-key popup only during time shift and then swallows the event.
        /// Otherwise it returns without setting Handled, so routing continues.
        /// </summary>
        public static void PreviewCommand(TabViewModel tabViewModel, System.Windows.RoutedEventArgs args)
        {
            if (tabViewModel.IsTimeShift)
            {
                InvalidMessageController controller = new InvalidMessageController();
                // The popup text reads "Invalid key operation."
                controller.ShowMessagePopup("無効なキー操作です。", 2);
                args.Handled = true;
            }
        }

        /// <summary>
        /// Decides whether a trick-play key that reaches here is refused. A return inside the
        /// switch leaves the event unhandled with no popup. A break, or any state not listed, falls
        /// through to the popup and marks the event handled.
        /// </summary>
        public static void TrickPlayCommand(TabViewModel tabViewModel, System.Windows.RoutedEventArgs args)
        {
            switch (tabViewModel.TabViewModelState)
            {
                case TabViewModel.State.FilePlayState:
                    //次見の先頭位置でキャンセル
                    if (args.RoutedEvent == STVCommand.PauseCommandInput && tabViewModel.MainWindowViewModel.IsTunerlessMode)
                    {
                        // Pause in tunerless file playback returns quietly; any other key in
                        // FilePlayState breaks to the popup.
                        return;
                    }
                    break;

                // The three time-shift states accept every key quietly except a repeated Pause.
                case TabViewModel.State.TimeShiftPreviewState:
                case TabViewModel.State.TimeShiftPreviewStopState:
                case TabViewModel.State.TimeShiftRecordState:
                    //トリックプレイ一時停止中の一時停止のみ無効
                    if (args.RoutedEvent != STVCommand.PauseCommandInput || tabViewModel.TrickPlayMode != TrickPlayMode.Pause)
                    {
                        // Example: Pause while TrickPlayMode is already Pause skips this return
                        // and reaches the popup; Pause in any other mode, or any other key,
                        // returns quietly.
                        return;
                    }
                    break;
                //二番組タイムシフト
                case TabViewModel.State.BackgroundRecordState:
                    // Stop is refused quietly here under the same condition that lets the Stop
                    // handler stop the recording.
                    if (!AppConfig.CanRecordForeground && args.RoutedEvent == STVCommand.StopCommandInput && tabViewModel.CanStopRecord)
                    {
                        //通常録画中の停止をキャンセル（前録中で、かつ前面で録画できないとき＆前面の二番組目のタブで行う場合）
                        return;
                    }
                    // Pause returns quietly only when the content can start time shift and the tab
                    // is previewing; other keys and cases break to the popup.
                    if (args.RoutedEvent == STVCommand.PauseCommandInput
                     && tabViewModel.ContentMetadata.CanStartTimeShift && tabViewModel.IsPreview) //二番組タイムシフト問題(201409-2)
                    {
                        //停止されているならＯＫ
                        return;
                    }
                    break;
                //一番組タイムシフト
                case TabViewModel.State.PreviewState:
                case TabViewModel.State.LiveRecordState:
                    // In preview and live-record states Stop always returns quietly, and Pause
                    // does so when CanStartTimeShift is true; anything else reaches the popup.
                    if (args.RoutedEvent == STVCommand.StopCommandInput)
                    {
                        //停止はキャンセル
                        return;
                    }
                    if (args.RoutedEvent == STVCommand.PauseCommandInput
                        && tabViewModel.ContentMetadata.CanStartTimeShift)
                    {
                        //停止されているならＯＫ
                        return;
                    }
                    break;
                //共聴タイムシフト
                case TabViewModel.State.LiveReserveRecordState:
                    //停止はキャンセル
                    if (args.RoutedEvent == STVCommand.StopCommandInput)
                    {
                         return;
                    }

                    // In LiveReserveRecordState every key except Stop breaks out to the popup.
                    break;
            }
            {/// 無効なキー操作です。
                // Shared tail for all refused keys: a new popup controller is created on each
                // call.
                var invalidMessageCtrler = new InvalidMessageController();
                invalidMessageCtrler.ShowMessagePopup("無効なキー操作です。", 2);
            }
                // Set after the popup so no later handler acts on the refused key.
                args.Handled = true;
        }
        #endregion

        #region private method
        /// <summary>
        /// BmlKeyをDTVControllerに入力する
        /// </summary>
        /// <param name="code"></param>
        /// <param name="isKeyDown"></param>
        /// <param name="tabViewModel"></param>
        /// <returns></returns>
        private static bool InputBmlKey(BmlKeyCode code, bool isKeyDown, TabViewModel tabViewModel)
        {
            // A null tab gives false without calling anything, so callers treat it like a key that
            // BML did not accept.
            if (tabViewModel == null)
            {
                return false;
            }
            //固まっていた原因はここで！ ※タブ移動で固まらないようにサムネを消しているので、mainWindowVM.BMLViewModelのnullチェック不要となった
            int handle = tabViewModel.SetBmlKey(code, isKeyDown);
            // The value returned by SetBmlKey is judged by PixResult.IsSuccess; a true result is
            // what lets each key handler mark its event handled or skip the one-touch fallback.
            return PixResult.IsSuccess(handle);
        }

        /// <summary>
        /// 長押し対応
        /// </summary>
        private static RecOffTimerType NextType(RecOffTimerType curr)
        {
            // Advances the off-timer type by one step. The default branch logs the unexpected
            // value and resets to UnLimited instead of throwing.
            switch (curr)
            {
                case RecOffTimerType.UnLimited:
                    return RecOffTimerType.EndOfEvent;
                case RecOffTimerType.EndOfEvent:
                    return RecOffTimerType.EndOfNextEvent;
                case RecOffTimerType.EndOfNextEvent:
                    return RecOffTimerType.UnLimited;
                default:
                    AppTrace.Error("NextType() Invalid RecOffTimerType: " + curr.ToString(), "[V:RemoconKeyboard]");
                    return RecOffTimerType.UnLimited;
            }
        }
        #endregion

    }
}
