/*
 * Exposes one media player's output controls to the main window and reacts to playback, browser
 * and parental-control events for that player. Property getters and setters translate between
 * view-model enums and the player's IOutput calls, mostly inside a lock on
 * MainWindowViewModel.s_syncModel after checking that the SDK layer is initialized. They report
 * changes to the UI through the owning TabViewModel's Notify methods. Audio and video component
 * lists read from the current program are cached, so UpdateAndSetDefalutAudioSetting and
 * UpdateAndSetDefalutVideoSetting can detect a changed lineup and pick a default track. Handlers
 * registered by RegistAppEventCommon take argument lists whose first item is a device ID, ignore
 * other players, and show dialogs whose callbacks send the user's answer back to the player.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Ixtevik.Tracer;
using Ixtevik.DTV_X.Config;
using Ixtevik.DigitalTV;
using Ixtevik.DigitalTV.Type;
using Ixtevik.DTV_X.Model;
using System.Threading;

using Ixtevik.DTV_X.Types;
using System.Collections.ObjectModel;
namespace Ixtevik.DTV_X.ViewModel
{
    /// <summary>
    /// CommonPlay(再生系)ビューモデルクラス
    /// </summary>
    public class CommonPlayViewModel : WorkspaceViewModel
    {

        #region "フィールド"

        /// <summary>
        /// アプリケーションモード
        /// </summary>
        protected ApplicationMode m_applicationMode;
        /// <summary>
        /// メディアプレーヤ
        /// </summary>
        protected MediaPlayer m_mediaPlayer;
        /// <summary>
        /// 音声モード変更が発生してから主音声をデフォルト設定するまでの最大許容時間
        /// </summary>
        /// <remarks>
        /// 音声モード変更が発生してから主音声をデフォルト設定するまでの時間が許容値を超えている場合は主音声のデフォルト設定を行わない
        /// </remarks>
        protected DateTime m_lowerLayerSwitchedEventOccuredTime = new DateTime(00);

        /// <summary>
        /// Owner tab; every dialog is created through its MainWindowViewModel, and every UI refresh
        /// goes through one of its Notify methods.
        /// </summary>
        protected TabViewModel m_tabViewModel;
        /// <summary>
        /// Created empty in the constructor; its IsPlaying and IsExistDsmcc flags decide which BML
        /// dialog SetBmlKeyCommon shows and whether the BML receive flag is updated.
        /// </summary>
        protected ContentMetadata m_contentMetadata;

        /// <summary>
        /// While true, a successful ActiveAudioTypeInfo set first copies the old selection into
        /// m_preActiveAudioTypeInfo. UpdateAndSetDefalutAudioSetting clears it around its own set,
        /// so an automatic default does not replace the remembered user choice.
        /// </summary>
        private bool m_overwritePreActiveAudioTypeInfo = true;
        //--------------
        private AudioTypeInfo m_activeAudioTypeInfo = null;
        /// <summary>
        /// Selection that was active before the latest user-driven change; after a program update
        /// it is restored if the new audio list still holds an entry with the same tag and
        /// DualMono.
        /// </summary>
        private AudioTypeInfo m_preActiveAudioTypeInfo = null;
        /// <summary>
        /// List last built by the AudioTypeInfos getter. UpdateAndSetDefalutAudioSetting uses it as
        /// the "previous" lineup when it checks whether the audio lineup changed.
        /// </summary>
        private List<AudioTypeInfo> m_audioTypeInfos = new List<AudioTypeInfo>();
        //--------------
        private byte m_activeVideoComponentTag = byte.MaxValue;
        /// <summary>
        /// Last list built by VideoComponentTags, used in the same way for video. The active tag
        /// field above starts at byte.MaxValue, so the first set of any lower tag is never skipped
        /// as unchanged.
        /// </summary>
        private List<byte> m_videoComponentTags = new List<byte>();
        //--------------

        /// <summary>
        /// アンリンクかどうかを示す値
        /// </summary>
        private bool m_isUnlink = false;
        /// <summary>
        /// Backing field of IsIgnoreVideoProtectionError; it is protected, so derived play view
        /// models can read it directly.
        /// </summary>
        protected bool m_isIgnoreVideoProtectionError = false;
        /// <summary>
        /// Set once the "connection prohibited" dialog (MSG06_15) has been created, so that dialog
        /// appears at most once; nothing in this class resets it.
        /// </summary>
        protected bool m_browserConnectProhibitedMessageWasShown = false;

        /// <summary>
        /// Event BrowserDataReceivedを処理を抑止するためのイベント
        /// </summary>
        private AutoResetEvent m_permitProcessBrowserDataReceivedEvent = new AutoResetEvent(false);

       

        /// <summary>
        /// Worker thread running HideParentalLevelUnsettingDialog. While it is non-null,
        /// EventDispatcher_ParentalControlSetComplete does not start another one; the thread method
        /// clears it when it finishes.
        /// </summary>
        private Thread m_parentalDialogThread;

        /// <summary>
        /// Passcode remembered after a successful manual entry in edit mode; uint.MaxValue means
        /// none is stored, and EventDispatcher_ParentalControl only tries automatic suspension when
        /// it differs.
        /// </summary>
        private uint m_pass = uint.MaxValue;

        /// <summary>
        /// Set by OnDispose on its first run only; later calls see it already true.
        /// </summary>
        private bool isDisposed;

        #endregion // "フィールド"

        #region "プロパティ"
        #region "MainWindowをバインド元とするプロパティ"
        /// <summary>
        /// IOutputインターフェイスを取得
        /// </summary>
        public IOutput IOutput
        {
            // Returns null when the SDK is not initialized or no player is attached, so callers
            // must null-check the result before calling into it.
            get
            {

                // C# lock is re-entrant on the same thread, so members that already hold
                // s_syncModel (for example EnableVideoDecode) can read this property without
                // deadlocking.
                lock (MainWindowViewModel.s_syncModel)
                {
                    if (!LayerManager.GetInstance().IsSdkInitialized)
                    {
                        return null;
                    }

                    if (this.m_mediaPlayer != null)
                    {
                        return this.m_mediaPlayer.IOutput;
                    }
                    else
                    {
                        return null;
                    }
                }
            }
        }

        /// <summary>
        /// DeviceIDを取得
        /// </summary>
        public uint DeviceId
        {
            // Returns uint.MaxValue as a "no device" value when the SDK is not ready or no player
            // is attached; DebugInfo appends it to every log line it builds.
            get
            {
                lock (MainWindowViewModel.s_syncModel)
                {
                    if (!LayerManager.GetInstance().IsSdkInitialized)
                    {
                        return uint.MaxValue;
                    }

                    if (this.m_mediaPlayer != null)
                    {
                        return this.m_mediaPlayer.DeviceID;
                    }
                    else
                    {
                        return uint.MaxValue;
                    }
                }
            }
        }

        /// <summary>
        /// ボリューム
        /// </summary>
        /// <value>
        /// 整数値。(エラー時:-1)
        /// </value>
        public int Volume
        {
            // Unlike most members, the getter takes no lock. It yields -1 when the SDK is not
            // ready, the player or its output is missing, the SDK call fails, or an exception is
            // thrown.
            get
            {
                int volume = -1;

                try
                {
                    if (LayerManager.GetInstance().IsSdkInitialized &&
                    this.m_mediaPlayer != null && this.m_mediaPlayer.IOutput != null)
                    {
                        AppTrace.Debug("Volume: GetVolume, deviceID=" + this.m_mediaPlayer.DeviceID, "[VM:CommonPlay]");
                        // GetVolume fills the out value even on failure, so the following check
                        // resets it to -1; a caller therefore never sees a partial value.
                        int errGetVolume = this.m_mediaPlayer.IOutput.GetVolume(out volume);

                        if (errGetVolume != PixResult.EDTV_SUCCESS)
                        {
                            volume = -1;
                        }
                    }
                }
                catch (Exception e)
                {
                    volume = -1;
                    AppTrace.Debug("[EXCEPTION] Volume: GetVolume: " + e.ToString(), "[VM:CommonPlay]");
                }

                return volume;
            }
            // Passes the value to SetVolume unchanged, with no range check. An SDK error or
            // exception is only logged, so the caller cannot tell whether the change took effect.
            set
            {
                int volumeValue = value;

                if (this.m_mediaPlayer != null)
                {
                    try
                    {
                        AppTrace.Debug("Volume: SetVolume, deviceID=" + this.m_mediaPlayer.DeviceID, "[VM:CommonPlay]");
                        int errSetVolume = this.m_mediaPlayer.IOutput.SetVolume(volumeValue);

                        if (errSetVolume != PixResult.EDTV_SUCCESS)
                        {
                            return;
                        }
                    }
                    catch (Exception e)
                    {
                        AppTrace.Debug("[EXCEPTION] Volume: GetVolume: " + e.ToString(), "[VM:CommonPlay]");
                    }
                }

            }
        }

        /// <summary>
        /// ミュートの状態を取得
        /// </summary>
        [OriginalImplementation(Type = OriginalImplementationType.AppModifide, Message = "IxtevikTeX_DTV_X_O-1855_SP_TB_グループ3-1_状態異常_03-03-05 参照")]
        public bool IsMute
        {
            // Reads the general mute state (the GetMute overload without a volume type). False
            // comes back when the SDK is not ready or no player is attached; after an SDK error,
            // whatever GetMute wrote into ret is returned.
            get
            {

                lock (MainWindowViewModel.s_syncModel)
                {
                    if (!LayerManager.GetInstance().IsSdkInitialized)
                    {
                        return false;
                    }

                    bool ret = false;

                    if (this.m_mediaPlayer != null)
                    {
                        AppTrace.Debug("IsMute: GetMute, deviceID=" + this.m_mediaPlayer.DeviceID, "[VM:CommonPlay]");
                        int errGetMute = this.m_mediaPlayer.IOutput.GetMute(out ret);
                        if (errGetMute != PixResult.EDTV_SUCCESS)
                        {
                            return ret;
                        }
                    }
                    return ret;
                }
            }
            // Writes mute through the same overload the getter reads; an SDK error is silently
            // ignored.
            set
            {
                lock (MainWindowViewModel.s_syncModel)
                {
                    if (!LayerManager.GetInstance().IsSdkInitialized)
                    {
                        return;
                    }


                    bool isMute = value;

                    if (this.m_mediaPlayer != null)
                    {
                        AppTrace.Debug("IsMute: SetMute, deviceID=" + this.m_mediaPlayer.DeviceID, "[VM:CommonPlay]");
                        int errSetMute = this.m_mediaPlayer.IOutput.SetMute(isMute);
                        if (errSetMute != PixResult.EDTV_SUCCESS)
                        {
                            return;
                        }
                    }
                }

            }
        }

        [OriginalImplementation(Type = OriginalImplementationType.AppModifide, Message = "IxtevikTeX_DTV_X_O-1855_SP_TB_グループ3-1_状態異常_03-03-05 参照")]
        public bool IsAppMute
        {
            // Same pattern as IsMute, but both accessors pass VolumeType.VOLUME_TYPE_SELECTED, so
            // this property reads and writes mute through that volume type rather than through the
            // plain overload.
            get
            {
                lock (MainWindowViewModel.s_syncModel)
                {
                    if (!LayerManager.GetInstance().IsSdkInitialized)
                    {
                        return false;
                    }

                    bool ret = false;

                    if (this.m_mediaPlayer != null)
                    {
                        AppTrace.Debug("IsAppMute: GetMute, deviceID=" + this.m_mediaPlayer.DeviceID, "[VM:CommonPlay]");
                        int errGetMute = this.m_mediaPlayer.IOutput.GetMute(out ret, Ixtevik.DTV_X.Model.Utility.Volume.VolumeType.VOLUME_TYPE_SELECTED);
                        if (errGetMute != PixResult.EDTV_SUCCESS)
                        {
                            return ret;
                        }
                    }
                    return ret;
                }
            }
            set
            {
                lock (MainWindowViewModel.s_syncModel)
                {
                    if (!LayerManager.GetInstance().IsSdkInitialized)
                    {
                        return;
                    }
                    bool isMute = value;

                    if (this.m_mediaPlayer != null)
                    {
                        AppTrace.Debug("IsAppMute: SetMute, deviceID=" + this.m_mediaPlayer.DeviceID, "[VM:CommonPlay]");
                        int errSetMute = this.m_mediaPlayer.IOutput.SetMute(isMute, Ixtevik.DTV_X.Model.Utility.Volume.VolumeType.VOLUME_TYPE_SELECTED);
                        if (errSetMute != PixResult.EDTV_SUCCESS)
                        {
                            return;
                        }
                    }
                }

            }
        }

        /// <summary>
        /// 字幕表示情報を取得
        /// </summary>
        public TextSuperType TextSuper
        {
            // Folds the two CaptionParameter fields into one enum. For example, EnableCaption =
            // true with LanguageTag.Second gives OnSecond, and false with First gives OffFirst.
            // Any other tag, an SDK error, or a missing player leaves Unknown.
            get
            {
                lock (MainWindowViewModel.s_syncModel)
                {
                    if (!LayerManager.GetInstance().IsSdkInitialized)
                    {
                        return TextSuperType.Unknown;
                    }

                    // This instance is only a placeholder; GetTextSuper replaces it through the
                    // out parameter.
                    CaptionParameter captionParameter = new CaptionParameter();

                    TextSuperType textSuper = TextSuperType.Unknown;

                    if (this.m_mediaPlayer != null)
                    {
                        AppTrace.Debug("TextSuper: GetTextSuper, deviceID=" + this.m_mediaPlayer.DeviceID, "[VM:CommonPlay]");
                        int errGetCaptionSetting = this.m_mediaPlayer.IOutput.GetTextSuper(out captionParameter);

                        if (errGetCaptionSetting != PixResult.EDTV_SUCCESS)
                        {
                            return textSuper;
                        }

                        bool captionEnabled = captionParameter.EnableCaption;

                        // A switch on a bool covers both branches; each branch maps only the First
                        // and Second tags.
                        switch (captionEnabled)
                        {
                            case false:
                                {
                                    switch (captionParameter.LanguageTag)
                                    {
                                        case LanguageTag.First:
                                            textSuper = TextSuperType.OffFirst;
                                            break;
                                        case LanguageTag.Second:
                                            textSuper = TextSuperType.OffSecond;
                                            break;
                                    }
                                }
                                break;

                            case true:
                                {
                                    switch (captionParameter.LanguageTag)
                                    {
                                        case LanguageTag.First:
                                            textSuper = TextSuperType.OnFirst;
                                            break;
                                        case LanguageTag.Second:
                                            textSuper = TextSuperType.OnSecond;
                                            break;
                                    }
                                }
                                break;
                        }
                    }
                    return textSuper;
                }
            }
            // Reverses the getter's mapping before calling SetTextSuper.
            set
            {

                lock (MainWindowViewModel.s_syncModel)
                {
                    if (!LayerManager.GetInstance().IsSdkInitialized)
                    {
                        return;
                    }

                    //字幕設定を行う
                    CaptionParameter captionParameter = new CaptionParameter();

                    TextSuperType textSuper = value;

                    // Unknown or any unlisted value leaves the parameter as the CaptionParameter
                    // constructor made it, and that default is still sent to SetTextSuper.
                    switch (textSuper)
                    {
                        case TextSuperType.OffFirst:
                            {
                                captionParameter.EnableCaption = false;
                                captionParameter.LanguageTag = LanguageTag.First;
                            }
                            break;

                        case TextSuperType.OffSecond:
                            {
                                captionParameter.EnableCaption = false;
                                captionParameter.LanguageTag = LanguageTag.Second;
                            }
                            break;

                        case TextSuperType.OnFirst:
                            {
                                captionParameter.EnableCaption = true;
                                captionParameter.LanguageTag = LanguageTag.First;
                            }
                            break;

                        case TextSuperType.OnSecond:
                            {
                                captionParameter.EnableCaption = true;
                                captionParameter.LanguageTag = LanguageTag.Second;
                            }
                            break;
                    }

                    if (this.m_mediaPlayer != null)
                    {
                        AppTrace.Debug("TextSuper: SetTextSuper, deviceID=" + this.m_mediaPlayer.DeviceID, "[VM:CommonPlay]");
                        int errSetCaptionSetting = this.m_mediaPlayer.IOutput.SetTextSuper(captionParameter);

                        if (errSetCaptionSetting != PixResult.EDTV_SUCCESS)
                        {
                            return;
                        }
                    }
                }

            }
        }

        /// <summary>
        /// 音声出力情報
        /// </summary>
        public Ixtevik.DTV_X.ViewModel.AudioDecodeModeType AudioDecodeModeType
        {
            // Maps the SDK AudioDecodeMode to the view-model enum: None becomes Unknown, while AAC
            // and PCM map by name. An SDK error or a missing player also yields Unknown.
            get
            {
                lock (MainWindowViewModel.s_syncModel)
                {
                    if (!LayerManager.GetInstance().IsSdkInitialized)
                    {
                        return Ixtevik.DTV_X.ViewModel.AudioDecodeModeType.Unknown;
                    }

                    AudioDecodeMode audioDecodeMode = AudioDecodeMode.None;

                    Ixtevik.DTV_X.ViewModel.AudioDecodeModeType audioDecodeModeType = Ixtevik.DTV_X.ViewModel.AudioDecodeModeType.Unknown;

                    if (this.m_mediaPlayer != null)
                    {
                        AppTrace.Debug("AudioDecodeModeType: GetAudioDecodeMode, deviceID=" + this.m_mediaPlayer.DeviceID, "[VM:CommonPlay]");
                        int errGetAudioDecodeMode = this.m_mediaPlayer.IOutput.GetAudioDecodeMode(out audioDecodeMode);
                        if (errGetAudioDecodeMode != PixResult.EDTV_SUCCESS)
                        {
                            return audioDecodeModeType;
                        }

                        switch (audioDecodeMode)
                        {
                            case AudioDecodeMode.None:
                                {
                                    audioDecodeModeType = Ixtevik.DTV_X.ViewModel.AudioDecodeModeType.Unknown;
                                }
                                break;

                            case AudioDecodeMode.AAC:
                                {
                                    audioDecodeModeType = Ixtevik.DTV_X.ViewModel.AudioDecodeModeType.AAC;
                                }
                                break;

                            case AudioDecodeMode.PCM:
                                {
                                    audioDecodeModeType = Ixtevik.DTV_X.ViewModel.AudioDecodeModeType.PCM;
                                }
                                break;
                        }
                    }
                    return audioDecodeModeType;
                }
            }
            set
            {
                lock (MainWindowViewModel.s_syncModel)
                {
                    if (!LayerManager.GetInstance().IsSdkInitialized)
                    {
                        return;
                    }

                    // Starts at the numeric value 0, so a view-model value outside the three
                    // handled cases sends that raw value to SetAudioDecodeMode.
                    Ixtevik.DigitalTV.Type.AudioDecodeMode audioDecodeMode = 0;

                    Ixtevik.DTV_X.ViewModel.AudioDecodeModeType audioDecodeModeType = value;

                    switch (audioDecodeModeType)
                    {
                        case Ixtevik.DTV_X.ViewModel.AudioDecodeModeType.Unknown:
                            {
                                audioDecodeMode = Ixtevik.DigitalTV.Type.AudioDecodeMode.None;
                            }
                            break;

                        case Ixtevik.DTV_X.ViewModel.AudioDecodeModeType.AAC:
                            {
                                audioDecodeMode = Ixtevik.DigitalTV.Type.AudioDecodeMode.AAC;
                            }
                            break;

                        case Ixtevik.DTV_X.ViewModel.AudioDecodeModeType.PCM:
                            {
                                audioDecodeMode = Ixtevik.DigitalTV.Type.AudioDecodeMode.PCM;
                            }
                            break;
                    }

                    if (this.m_mediaPlayer != null)
                    {
                        AppTrace.Debug("AudioDecodeModeType: SetAudioDecodeMode, deviceID=" + this.m_mediaPlayer.DeviceID + "AudioDecodeModeType : " + audioDecodeMode, "[VM:CommonPlay]");
                        int errSetAudioDecodeMode = this.m_mediaPlayer.IOutput.SetAudioDecodeMode(audioDecodeMode);

                        if (errSetAudioDecodeMode != PixResult.EDTV_SUCCESS)
                        {
                            return;
                        }
                    }
                }

            }
        }

        /// <summary>
        /// ダウンミックスの状態を取得
        /// </summary>
        [OriginalImplementation(Type = OriginalImplementationType.AppModifide, Message = "IxtevikTeX_DTV_X_O-1855_SP_TB_グループ3-1_状態異常_03-03-05 参照")]
        public bool IsDownMix
        {
            // Reads the downmix flag. It returns false when the SDK is not ready or no player is
            // attached; after an SDK error it returns whatever GetDownmix wrote into ret.
            get
            {
                lock (MainWindowViewModel.s_syncModel)
                {
                    if (!LayerManager.GetInstance().IsSdkInitialized)
                    {
                        return false;
                    }

                    bool ret = false;

                    if (this.m_mediaPlayer != null)
                    {
                        AppTrace.Debug("IsDownMix: GetDownmix, deviceID=" + this.m_mediaPlayer.DeviceID, "[VM:CommonPlay]");
                        int errGetDownmix = this.m_mediaPlayer.IOutput.GetDownmix(out ret);
                        if (errGetDownmix != PixResult.EDTV_SUCCESS)
                        {
                            return ret;
                        }
                    }
                    return ret;
                }
            }
            set
            {
                lock (MainWindowViewModel.s_syncModel)
                {
                    if (!LayerManager.GetInstance().IsSdkInitialized)
                    {
                        return;
                    }

                    bool downMix = value;

                    if (this.m_mediaPlayer != null)
                    {
                        AppTrace.Debug("IsDownMix: SetDownmix, deviceID=" + this.m_mediaPlayer.DeviceID, "[VM:CommonPlay]");
                        // The raw result code is logged before it is checked, so a failed downmix
                        // change shows up only in the trace.
                        int errSetDownmix = this.m_mediaPlayer.IOutput.SetDownmix(downMix);
                        AppTrace.Debug("SetDownmix_result = " + errSetDownmix, "[VM:CommonPlay]");
                        if (errSetDownmix != PixResult.EDTV_SUCCESS)
                        {
                            return;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// ビデオワイドモードを取得
        /// </summary>
        public VideoWideModeType VideoWideModeType
        {
            // Normal is returned both for a real Normal mode and for every error path (SDK not
            // ready, no player, failed call, unlisted mode), so callers cannot tell these cases
            // apart.
            get
            {
                lock (MainWindowViewModel.s_syncModel)
                {
                    if (!LayerManager.GetInstance().IsSdkInitialized)
                    {
                        return VideoWideModeType.Normal;
                    }


                    VideoWideMode videoWideMode = VideoWideMode.Normal;

                    VideoWideModeType videoWideModeType = Ixtevik.DTV_X.ViewModel.VideoWideModeType.Normal;

                    if (this.m_mediaPlayer != null)
                    {
                        AppTrace.Debug("VideoWideModeType: GetVideoWideMode, deviceID=" + this.m_mediaPlayer.DeviceID, "[VM:CommonPlay]");
                        int errGetVideoWideMode = this.m_mediaPlayer.IOutput.GetVideoWideMode(out videoWideMode);
                        if (errGetVideoWideMode != PixResult.EDTV_SUCCESS)
                        {
                            return videoWideModeType;
                        }

                        switch (videoWideMode)
                        {
                            case VideoWideMode.Normal:
                                {
                                    videoWideModeType = Ixtevik.DTV_X.ViewModel.VideoWideModeType.Normal;
                                }
                                break;

                            case VideoWideMode.WideZoom:
                                {
                                    videoWideModeType = Ixtevik.DTV_X.ViewModel.VideoWideModeType.WideZoom;
                                }
                                break;

                            case VideoWideMode.Fit:
                                {
                                    videoWideModeType = Ixtevik.DTV_X.ViewModel.VideoWideModeType.Fit;
                                }
                                break;
                        }
                    }
                    return videoWideModeType;
                }
            }

            set
            {
                lock (MainWindowViewModel.s_syncModel)
                {
                    if (!LayerManager.GetInstance().IsSdkInitialized)
                    {
                        return;
                    }


                    VideoWideMode videoWideMode;

                    VideoWideModeType videoWideModeType = value;

                    // Any unlisted enum value falls to the default branch and sets Normal, so the
                    // SDK always receives one of the three known modes.
                    switch (videoWideModeType)
                    {
                        case VideoWideModeType.Normal:
                            {
                                videoWideMode = VideoWideMode.Normal;
                            }
                            break;

                        case VideoWideModeType.WideZoom:
                            {
                                videoWideMode = VideoWideMode.WideZoom;
                            }
                            break;

                        case VideoWideModeType.Fit:
                            {
                                videoWideMode = VideoWideMode.Fit;
                            }
                            break;

                        default:
                            {
                                videoWideMode = VideoWideMode.Normal;
                            }
                            break;
                    }

                    if (this.m_mediaPlayer != null)
                    {
                        AppTrace.Debug("VideoWideModeType: SetVideoWideMode, deviceID=" + this.m_mediaPlayer.DeviceID, "[VM:CommonPlay]");
                        int errSetVideoWideMode = this.m_mediaPlayer.IOutput.SetVideoWideMode(videoWideMode);

                        if (errSetVideoWideMode != PixResult.EDTV_SUCCESS)
                        {
                            return;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// 表示する字幕一覧
        /// </summary>
        public List<SubtitleComponentInfo> SubtitleComponentInfos
        {
            // One entry per caption language the SDK reports, in SDK order and including both
            // language tags. An empty list means the SDK is not ready, no player is attached, the
            // call failed, or there are no subtitles.
            get
            {
                lock (MainWindowViewModel.s_syncModel)
                {
                    List<SubtitleComponentInfo> subtitleComponentInfos = new List<SubtitleComponentInfo>();

                    if (!LayerManager.GetInstance().IsSdkInitialized)
                    {
                        return subtitleComponentInfos;
                    }

                    if (this.m_mediaPlayer == null)
                    {
                        AppTrace.Debug("SubtitleComponentInfos: this.m_mediaPlayer == null", "[VM:CommonPlay]");
                        return subtitleComponentInfos;
                    }

                    List<CaptionLanguage> subtitles = null;
                    AppTrace.Debug("Subtitles: GetSubtitleList, deviceID=" + this.m_mediaPlayer.DeviceID, "[VM:CommonPlay]");
                    int errGetSubtitleList = this.m_mediaPlayer.IOutput.GetSubtitleList(out subtitles);

                    if (errGetSubtitleList != PixResult.EDTV_SUCCESS || subtitles == null || subtitles.Count == 0)
                    {
                        AppTrace.Debug("Subtitles:errGetSubtitleList=" + errGetSubtitleList + ", deviceID=" + this.m_mediaPlayer.DeviceID, "[VM:CommonPlay]");
                        return subtitleComponentInfos;
                    }

                    foreach (var subtitle in subtitles)
                    {
                        subtitleComponentInfos.Add(new SubtitleComponentInfo(subtitle.LanguageTag, subtitle.LanguageCode));
                    }

                    return subtitleComponentInfos;
                }
            }
        }




        /// <summary>
        /// 表示する字幕一覧
        /// </summary>
        public List<SubtitleType> Subtitles
        {
            // Builds the positional list that ActiveSubtitle and ApplyActiveSubtitleFromAppSetting
            // rely on: index 0 is Off, then every First-tag language, then every Second-tag
            // language. For example, SDK entries [{Second, ENG}, {First, JPN}] give [Off, Jpn,
            // Eng].
            get
            {
                lock (MainWindowViewModel.s_syncModel)
                {
                    List<SubtitleType> subtitles = new List<SubtitleType>();

                    if (!LayerManager.GetInstance().IsSdkInitialized)
                    {
                        return subtitles;
                    }

                    if (this.m_mediaPlayer == null)
                    {
                        AppTrace.Debug("Subtitles: this.m_mediaPlayer == null", "[VM:CommonPlay]");
                        return subtitles;
                    }

                    List<CaptionLanguage> captionLanguages = null;
                    AppTrace.Debug("Subtitles: GetSubtitleList, deviceID=" + this.m_mediaPlayer.DeviceID, "[VM:CommonPlay]");
                    int errGetSubtitleList = this.m_mediaPlayer.IOutput.GetSubtitleList(out captionLanguages);

                    if (errGetSubtitleList != PixResult.EDTV_SUCCESS || captionLanguages == null || captionLanguages.Count == 0)
                    {
                        AppTrace.Debug("Subtitles:errGetSubtitleList=" + errGetSubtitleList + ", deviceID=" + this.m_mediaPlayer.DeviceID, "[VM:CommonPlay]");
                        return subtitles;
                    }

                    // Off is added only after the SDK returned at least one language, so an empty
                    // result means captions are unavailable, not merely switched off.
                    subtitles.Add(SubtitleType.Off);
                    foreach (var item in captionLanguages)
                    {
                        if (item.LanguageTag == LanguageTag.First)
                        {
                            LanguageCode languageCode = item.LanguageCode;
                            SubtitleType subtitleType = this.ConvertLanguageCodeToSubtitleType(languageCode);
                            subtitles.Add(subtitleType);
                        }
                    }

                    // When there is no First-tag entry, the list stops at [Off] even if a
                    // Second-tag entry exists, so index 2 can only ever hold a second-language
                    // caption.
                    if (subtitles.Count == 1)
                    {
                        return subtitles;
                    }

                    foreach (var item in captionLanguages)
                    {
                        if (item.LanguageTag == LanguageTag.Second)
                        {
                            LanguageCode languageCode = item.LanguageCode;
                            SubtitleType subtitleType = this.ConvertLanguageCodeToSubtitleType(languageCode);
                            subtitles.Add(subtitleType);
                        }
                    }

                    return subtitles;
                }
            }
        }

        /// <summary>
        /// 現在の表示字幕
        /// </summary>
        public SubtitleType ActiveSubtitle
        {
            get
            {
                lock (MainWindowViewModel.s_syncModel)
                {
                    SubtitleType activeSubtitle = SubtitleType.Off;

                    if (!LayerManager.GetInstance().IsSdkInitialized)
                    {
                        return activeSubtitle;
                    }

                    if (this.m_mediaPlayer == null)
                    {
                        AppTrace.Debug("ActiveSubtitle get: this.m_mediaPlayer == null", "[VM:CommonPlay]");
                        return activeSubtitle;
                    }

                    CaptionParameter captionParameter = null;
                    AppTrace.Debug("ActiveSubtitle get: GetSubtitle, deviceID=" + this.m_mediaPlayer.DeviceID, "[VM:CommonPlay]");
                    int errGetSubtitle = this.m_mediaPlayer.IOutput.GetSubtitle(out captionParameter);

                    if (errGetSubtitle != PixResult.EDTV_SUCCESS || captionParameter == null)
                    {
                        AppTrace.Debug("ActiveSubtitle get:errGetSubtitle=" + errGetSubtitle + ", deviceID=" + this.m_mediaPlayer.DeviceID, "[VM:CommonPlay]");
                        return activeSubtitle;
                    }

                    // With captions enabled, the SDK's tag is turned back into a position in the
                    // Subtitles list. Calling Subtitles here re-enters the already held lock.
                    if (captionParameter.EnableCaption)
                    {
                        List<SubtitleType> subtitles = this.Subtitles;
                        if (captionParameter.LanguageTag == LanguageTag.First)
                        {
                            if (subtitles.Count > 1)
                            {
                                activeSubtitle = subtitles[1];
                            }
                        }
                        else
                        {
                            // For the Second tag, index 2 is used when present; when the list has
                            // only two entries, index 1 is returned instead. For example, [Off,
                            // Jpn] with the Second tag gives Jpn.
                            if (subtitles.Count > 2)
                            {
                                activeSubtitle = subtitles[2];
                            }
                            else if(subtitles.Count == 2)
                            {
                                activeSubtitle = subtitles[1];
                            }
                        }
                    }
                    else
                    {
                        activeSubtitle = SubtitleType.Off;
                    }

                    return activeSubtitle;
                }
            }
            // Chooses the caption change by list position, not by language. The old and new values
            // are located with IndexOf in a freshly read Subtitles list, so a value not in the
            // list gives -1 and ends in the final return.
            set
            {
                lock (MainWindowViewModel.s_syncModel)
                {
                    if (!LayerManager.GetInstance().IsSdkInitialized)
                    {
                        return;
                    }

                    if (this.m_mediaPlayer == null)
                    {
                        AppTrace.Debug("ActiveSubtitle set: this.m_mediaPlayer == null", "[VM:CommonPlay]");
                        return;
                    }

                    List<SubtitleType> subtitles = this.Subtitles;

                    SubtitleType oldSubtitle = this.ActiveSubtitle;
                    // IndexOf returns the first match, so when both tags convert to the same
                    // SubtitleType the position found is always 1.
                    int oldSubtitleIndex = subtitles.IndexOf(oldSubtitle);

                    CaptionParameter setting = new CaptionParameter();
                    setting.LanguageTag = LanguageTag.First;
                    setting.EnableCaption = false;

                    SubtitleType newSubtitle = value;
                    int newSubtitleIndex = subtitles.IndexOf(newSubtitle);

                    // Choosing the current position again makes no SDK call and sends no
                    // notification.
                    if (newSubtitleIndex == oldSubtitleIndex)
                    {
                        return;
                    }
                    else if (newSubtitleIndex == 1)
                    {
                        setting.LanguageTag = LanguageTag.First;
                        setting.EnableCaption = true;
                    }
                    else if (newSubtitleIndex == 2)
                    {
                        setting.LanguageTag = LanguageTag.Second;
                        setting.EnableCaption = true;
                    }
                    else if (newSubtitleIndex == 0)
                    {
                        // Switching to Off keeps the tag of the caption being turned off. If the
                        // old position was neither 1 nor 2, the First-tag default set above is
                        // sent.
                        if (oldSubtitleIndex == 1)
                        {
                            setting.LanguageTag = LanguageTag.First;
                            setting.EnableCaption = false;
                        }
                        else if (oldSubtitleIndex == 2)
                        {
                            setting.LanguageTag = LanguageTag.Second;
                            setting.EnableCaption = false;
                        }
                    }
                    else
                    {
                        return;
                    }


                    AppTrace.Debug("Subtitles: SetSubtitle set(" + newSubtitleIndex + ") deviceID=" + this.m_mediaPlayer.DeviceID, "[VM:CommonPlay]");
                    // Every early return above sits inside the lock and leaves the setter, so the
                    // notification below runs only after SetSubtitle succeeded.
                    int ret = this.m_mediaPlayer.IOutput.SetSubtitle(setting);
                    if (ret != PixResult.EDTV_SUCCESS)
                    {
                        AppTrace.Debug("ActiveSubtitle set:errSetSubtitle=" + ret + ", deviceID=" + this.m_mediaPlayer.DeviceID, "[VM:CommonPlay]");
                        return;
                    }
                }


                // Runs after the lock is released; the UI re-reads the getters, which query the
                // SDK again.
                this.m_tabViewModel.NotifyActiveSubtitleChanged();
            }
        }

        #region "音声提示1/2対応"

        /// <summary>
        /// Shared program-info fetch for AudioComponentInfos. It returns two fixed non-zero codes
        /// for "SDK not ready" and "no player", the SDK's own code when the call fails or current
        /// is null, and 0 otherwise.
        /// </summary>
        private int GetOutputProgramInfo(out ProgramInfo current, out ProgramInfo next)
        {

            lock (MainWindowViewModel.s_syncModel)
            {
                current = null;
                next = null;
                if (!LayerManager.GetInstance().IsSdkInitialized)
                {
                    return 54;
                }

                if (this.m_mediaPlayer == null)
                {
                    AppTrace.Debug("AudioComponentInfos: this.m_mediaPlayer == null", "[VM:CommonPlay]");
                    return 49;
                }

                AppTrace.Debug("AudioTypeInfos: GetProgramInfo, deviceID=" + this.m_mediaPlayer.DeviceID, "[VM:CommonPlay]");
                int errGetProgramInfo = this.m_mediaPlayer.IOutput.GetProgramInfo(out current, out next);


                // If the SDK reports success but current is null, the success code is still
                // returned, which is why the caller checks current for null on its own.
                if (errGetProgramInfo != PixResult.EDTV_SUCCESS || current == null)
                {
                    AppTrace.Debug("[ERROR] GetOutputProgramInfo:errGetProgramInfo=" + errGetProgramInfo + ", deviceID=" + this.m_mediaPlayer.DeviceID, "[VM:CommonPlay]");

                    return errGetProgramInfo;
                }


            }
            return 0;
        }
        /// <summary>
        /// video/audio/subtitle 単位時間内PID候補一覧
        /// </summary>
        public List<AudioComponentInfo> AudioComponentInfos
        {
            // Takes no lock itself and relies on GetOutputProgramInfo to hold it during the SDK
            // call. Builds one AudioComponentInfo per component of the current program and logs
            // them all on one trace line.
            get
            {
                List<AudioComponentInfo> audioComponentInfos = new List<AudioComponentInfo>();

                ProgramInfo currentProgramInfo = null;
                ProgramInfo nextProgramInfo = null;

                int result = GetOutputProgramInfo(out currentProgramInfo, out nextProgramInfo);
                if (!PixResult.IsSuccess(result) || currentProgramInfo == null)
                {
                    AppTrace.Debug("[ERROR] AudioComponentInfos: GetOutputProgramInfo returned " + result.ToString(), "[VM:CommonPlay]");
                    return audioComponentInfos;
                }

                if (currentProgramInfo == null || currentProgramInfo.AudioComponents == null)
                {
                    AppTrace.Debug("[ERROR] AudioComponentInfos: Can't found audio component info.", "[VM:CommonPlay]");
                    return audioComponentInfos;
                }
                int cnt = 0;
                StringBuilder buf = new StringBuilder();
                foreach (AudioComponent audioComponent in currentProgramInfo.AudioComponents)
                {
                    // The running index in the log (cnt) matches the entry's position in the
                    // returned list.
                    audioComponentInfos.Add(new AudioComponentInfo(audioComponent.ComponentTag, audioComponent.LanguageCode1, audioComponent.LanguageCode2));
                    buf.Append(string.Format("Index:{0}, Tag:{1}, LCode1:{2}, LCode2:{3}", cnt++, audioComponent.ComponentTag, audioComponent.LanguageCode1, audioComponent.LanguageCode2));
                }
                AppTrace.Debug("[INFO] AudioComponentInfos returned " + buf.ToString(), "[VM:CommonPlay]");
                return audioComponentInfos;
            }
        }

        /// <summary>
        /// video/audio/subtitle 単位時間内PID候補一覧
        /// </summary>
        public List<AudioTypeInfo> AudioTypeInfos
        {
            // Expands each audio component into selectable entries: a dual-mono component gives
            // three (MainSub, Main, Sub) and any other gives one (MainSub). For example, a stereo
            // tag 0x10 followed by a mono tag 0x11 gives [(0x10,MainSub), (0x11,MainSub),
            // (0x11,Main), (0x11,Sub)].
            get
            {
                lock (MainWindowViewModel.s_syncModel)
                {
                    AppTrace.Debug("[Enter] AudioTypeInfos", "[VM:CommonPlay]");

                    List<AudioTypeInfo> audioTypeInfos = new List<AudioTypeInfo>();

                    if (!LayerManager.GetInstance().IsSdkInitialized)
                    {
                        AppTrace.Debug("[ERROR] AudioTypeInfos: SDK not initialized.", "[VM:CommonPlay]");
                        return audioTypeInfos;
                    }

                    if (this.m_mediaPlayer == null)
                    {
                        AppTrace.Debug("[ERROR] AudioTypeInfos: this.m_mediaPlayer == null", "[VM:CommonPlay]");
                        return audioTypeInfos;
                    }

                    ProgramInfo currentProgramInfo = null;
                    ProgramInfo nextProgramInfo = null;

                    AppTrace.Debug("AudioTypeInfos: GetProgramInfo, deviceID=" + this.m_mediaPlayer.DeviceID, "[VM:CommonPlay]");
                    int errGetProgramInfo = this.m_mediaPlayer.IOutput.GetProgramInfo(out currentProgramInfo, out nextProgramInfo);
                    if (errGetProgramInfo != PixResult.EDTV_SUCCESS || currentProgramInfo == null)
                    {
                        AppTrace.Debug("[ERROR] AudioTypeInfos:errGetProgramInfo=" + errGetProgramInfo + ", deviceID=" + this.m_mediaPlayer.DeviceID, "[VM:CommonPlay]");
                        return audioTypeInfos;
                    }

                    // A null component collection gives an empty list, and the cache in
                    // m_audioTypeInfos is left untouched.
                    ReadOnlyCollection<AudioComponent> audioComponents = currentProgramInfo.AudioComponents;
                    if (audioComponents == null)
                    {
                        AppTrace.Debug("[ERROR] AudioTypeInfos: currentProgramInfo.AudioComponents == null", "[VM:CommonPlay]");
                        return audioTypeInfos;
                    }

                    foreach (AudioComponent audioComponent in audioComponents)
                    {
                        AppTrace.Debug(string.Format("[INFO] Tag:{0}, Type:{1}, LCode1:{2}, LCode2:{3}",
                           audioComponent.ComponentTag, audioComponent.ComponentType, audioComponent.LanguageCode1, audioComponent.LanguageCode2), "[VM:CommonPlay]");

                        bool isMono = false;
                        //==========(変化検知用のリスト作成->返值用のリスト作成に共用するため、ここで判定すること(MSG13_02))
                        if (audioComponent.ComponentType == ComponentType.TYPE_MONO)
                        {
                            isMono = true;
                        }
                        //==========

                        // RECのときに音声が固定されてしまうときがあるため、実装を追加
                        if (this.ActiveAudioTypeInfo != null && this.ActiveAudioTypeInfo.AudioComponentTag == audioComponent.ComponentTag)
                        {
                            // Only for the currently selected component, the decoder's actual
                            // channel layout overrides the broadcast component type: DualMonoral
                            // forces three entries and any other known layout forces one. When the
                            // call fails or the layout is Unknown, the component-type decision
                            // stands.
                            AudioChannel audioChannel = AudioChannel.Unknown;
                            int errorResult = this.m_mediaPlayer.IOutput.GetSourceAudioInfo(out audioChannel);
                            if (!PixResult.IsSuccess(errorResult) || audioChannel == AudioChannel.Unknown)
                            {
                                AppTrace.Debug("[ERROR] AudioTypeInfos:errGetSourceAudioInfo=" + errorResult + ", deviceID=" + this.m_mediaPlayer.DeviceID, "[VM:CommonPlay]");
                            }
                            else if (audioChannel == AudioChannel.DualMonoral)
                            {
                                isMono = true;
                            }
                            else
                            {
                                isMono = false;
                            }
                        }

                        if (isMono)
                        {
                            // DualMono.MainSub：二ヶ国語-主+副
                            AudioTypeInfo audioTypeInfo1 = new AudioTypeInfo(audioComponent.ComponentTag, DualMono.MainSub);
                            audioTypeInfos.Add(audioTypeInfo1);

                            // DualMono.Main：二ヶ国語-主
                            AudioTypeInfo audioTypeInfo2 = new AudioTypeInfo(audioComponent.ComponentTag, DualMono.Main);
                            audioTypeInfos.Add(audioTypeInfo2);

                            // DualMono.Sub：二ヶ国語-副
                            AudioTypeInfo audioTypeInfo3 = new AudioTypeInfo(audioComponent.ComponentTag, DualMono.Sub);
                            audioTypeInfos.Add(audioTypeInfo3);
                        }
                        else
                        {
                            // DualMono.MainSub：ステレオ等
                            AudioTypeInfo audioTypeInfo1 = new AudioTypeInfo(audioComponent.ComponentTag, DualMono.MainSub);
                            audioTypeInfos.Add(audioTypeInfo1);
                        }
                    }
                    // The whole list is logged once, with positions, before it is cached.
                    PrintAudioTypeInfoList("AudioTypeInfos", audioTypeInfos);

                    // The cache gets a new list object. A reference to the old list that
                    // UpdateAndSetDefalutAudioSetting took earlier therefore keeps the previous
                    // contents for comparison. Every read of this property moves the baseline
                    // forward.
                    m_audioTypeInfos = audioTypeInfos;

                    AppTrace.Debug("[Leave] AudioTypeInfos", "[VM:CommonPlay]");
                    return audioTypeInfos;
                }
            }
        }

        /// <summary>
        /// Writes one trace line for a list. Null or empty input gives "is Empty.", and null items
        /// are skipped without using up an index.
        /// </summary>
        private void PrintAudioTypeInfoList(string name, IEnumerable<AudioTypeInfo> list)
        {
            StringBuilder buf = new StringBuilder();
            int idx = 0;
            buf.Append("[INFO] ");
            buf.Append(name);
            buf.Append(" ");

            // Count() on an IEnumerable may enumerate the sequence once before the foreach
            // enumerates it again.
            if (list == null || list.Count() == 0)
            {
                buf.Append("is Empty.");
            }
            else
            {
                foreach (var item in list)
                {
                    if (item != null)
                    {
                        buf.Append("Index:");
                        buf.Append((idx++).ToString());
                        buf.Append("(Tag:");
                        buf.Append(item.AudioComponentTag.ToString());
                        buf.Append(", DualMono:");
                        buf.Append(item.DualMono.ToString());
                        buf.Append("), ");
                    }
                }
            }

            AppTrace.Debug(buf.ToString(), "[VM:CommonPlay]");
        }

        /// <summary>
        /// video/audio/subtitle PID、単位時間内PID
        /// </summary>
        public AudioTypeInfo ActiveAudioTypeInfo
        {
            // Returns the cached selection without asking the SDK and takes no lock; each read
            // also writes a trace line.
            get
            {
                PrintAudioTypeInfoList("ActiveAudioTypeInfo", (m_activeAudioTypeInfo != null ? new List<AudioTypeInfo>() { m_activeAudioTypeInfo } : null));
                return m_activeAudioTypeInfo;
            }
            set
            {
                lock (MainWindowViewModel.s_syncModel)
                {
                    if (!LayerManager.GetInstance().IsSdkInitialized)
                    {
                        return;
                    }

                    if (this.m_mediaPlayer == null)
                    {
                        AppTrace.Debug("[ERROR] ActiveAudioTypeInfo: this.m_mediaPlayer == null", "[VM:CommonPlay]");
                        return;
                    }

                    AudioTypeInfo audioTypeInfo = value;

                    // A value equal to the current one by == is ignored with a log, so no SDK call
                    // or notification happens.
                    if (audioTypeInfo == this.m_activeAudioTypeInfo)
                    {
                        AppTrace.Debug( String.Format( "[ERROR] AudioTypeInfos: Not changed value, deviceId:{0}", this.m_mediaPlayer.DeviceID ), "[VM:CommonPlay]" );
                        return;
                    }

                    AppTrace.Debug(String.Format( "[INFO] ActiveAudioTypeInfo: SetAudioComponent(tag:{0}), deviceId:{1}", audioTypeInfo.AudioComponentTag, this.m_mediaPlayer.DeviceID ), "[VM:CommonPlay]" );
                    // The component is switched first and the dual-mono channel second. A failure
                    // at either step returns before the cached selection and the notifications are
                    // updated.
                    int errSetAudioComponent = this.m_mediaPlayer.IOutput.SetAudioComponent(audioTypeInfo.AudioComponentTag);
                    if (errSetAudioComponent != PixResult.EDTV_SUCCESS)
                    {
                        AppTrace.Debug("[ERROR] AudioTypeInfos:errSetAudioComponent=" + errSetAudioComponent + ", deviceID=" + this.m_mediaPlayer.DeviceID, "[VM:CommonPlay]");
                        return;
                    }

                    AppTrace.Debug(String.Format( "[INFO] ActiveAudioTypeInfo: SetDualMono({0}), deviceId:{1}", audioTypeInfo.DualMono, this.m_mediaPlayer.DeviceID), "[VM:CommonPlay]" );
                    int errSetDualMono = this.m_mediaPlayer.IOutput.SetDualMono(audioTypeInfo.DualMono);
                    if (errSetDualMono != PixResult.EDTV_SUCCESS)
                    {
                        AppTrace.Debug("[ERROR] AudioTypeInfos:errSetDualMono=" + errSetDualMono + ", deviceID=" + this.m_mediaPlayer.DeviceID, "[VM:CommonPlay]");
                        return;
                    }
                    // 以下は副音声設定を正しく動作させるためのもの
                    if (m_overwritePreActiveAudioTypeInfo)
                    {
                        // The previous active selection is remembered only when the change is not
                        // an automatic default; see m_overwritePreActiveAudioTypeInfo.
                        m_preActiveAudioTypeInfo = m_activeAudioTypeInfo;
                        PrintAudioTypeInfoList("m_preActiveAudioTypeInfo", (m_preActiveAudioTypeInfo != null ? new List<AudioTypeInfo>() { m_preActiveAudioTypeInfo } : null));
                    }
                    m_activeAudioTypeInfo = audioTypeInfo;
                    PrintAudioTypeInfoList("m_activeAudioTypeInfo", (m_activeAudioTypeInfo != null ? new List<AudioTypeInfo>() { m_activeAudioTypeInfo } : null));
                }

                #region "TabViewModelを経由してMainWindowViewModel.AudioTypeInfos更新をトリガーする"
                // Both notifications run outside the lock and only on the success path, because
                // every failure above returns from the setter.
                this.m_tabViewModel.NotifyActiveAudioTypeInfoChanged();
                this.m_tabViewModel.NotifyAudioTypeInfosChanged();
                #endregion
            }
        }

        //--------------------------
        /// <summary>
        /// 表示する映像単独コンポーネントタグ一覧
        /// </summary>
        public List<byte> VideoComponentTags
        {
            // Returns the video component tags of the current program in SDK order and caches the
            // list for UpdateAndSetDefalutVideoSetting; failure paths return an empty list and
            // leave the cache unchanged.
            get
            {
                lock (MainWindowViewModel.s_syncModel)
                {
                    List<byte> videoComponentTags = new List<byte>();

                    if (!LayerManager.GetInstance().IsSdkInitialized)
                    {
                        return videoComponentTags;
                    }

                    if (this.m_mediaPlayer == null)
                    {
                        AppTrace.Debug("VideoComponentTags: this.m_mediaPlayer == null", "[VM:CommonPlay]");
                        return videoComponentTags;
                    }

                    ProgramInfo currentProgramInfo = null;
                    ProgramInfo nextProgramInfo = null;

                    AppTrace.Debug("VideoComponentTags: GetProgramInfo, deviceID=" + this.m_mediaPlayer.DeviceID, "[VM:CommonPlay]");
                    int errGetProgramInfo = this.m_mediaPlayer.IOutput.GetProgramInfo(out currentProgramInfo, out nextProgramInfo);
                    if (errGetProgramInfo != PixResult.EDTV_SUCCESS || currentProgramInfo == null)
                    {
                        AppTrace.Debug("VideoComponentTags:errGetProgramInfo=" + errGetProgramInfo + ", deviceID=" + this.m_mediaPlayer.DeviceID, "[VM:CommonPlay]");
                        return videoComponentTags;
                    }

                    ReadOnlyCollection<VideoComponent> videoComponents = currentProgramInfo.VideoComponents;
                    // If the program info has no video components, callers get an empty list.
                    if (videoComponents == null)
                    {
                        AppTrace.Debug("VideoComponentTags: currentProgramInfo.VideoComponents == null", "[VM:CommonPlay]");
                        return videoComponentTags;
                    }
                    foreach (VideoComponent videoComponent in videoComponents)
                    {
                        videoComponentTags.Add(videoComponent.ComponentTag);
                    }

                    // As with audio, a new list object replaces the cache, so a caller holding the
                    // old reference can still compare against it.
                    this.m_videoComponentTags = videoComponentTags;

                    return videoComponentTags;
                }
            }
        }



        /// <summary>
        /// 現在の表示映像単独コンポーネントタグ
        /// </summary>
        public byte ActiveVideoComponentTag
        {
            // Returns the cached tag, byte.MaxValue until the first successful set; the SDK is not
            // queried.
            get
            {
                return this.m_activeVideoComponentTag;
            }
            set
            {
                lock (MainWindowViewModel.s_syncModel)
                {
                    if (!LayerManager.GetInstance().IsSdkInitialized)
                    {
                        return;
                    }

                    if (this.m_mediaPlayer == null)
                    {
                        AppTrace.Debug("ActiveVideoComponentTag: this.m_mediaPlayer == null", "[VM:CommonPlay]");
                        return;
                    }

                    byte videoComponentTag = value;

                    // Setting the tag that is already active does nothing, not even a
                    // notification.
                    if (videoComponentTag == this.m_activeVideoComponentTag)
                    {
                        return;
                    }

                    AppTrace.Debug("ActiveVideoComponentTag: SetVideoComponent, deviceID=" + this.m_mediaPlayer.DeviceID, "[VM:CommonPlay]");
                    // The cached tag changes only after the SDK accepts the new component.
                    int errSetVideoComponent = this.m_mediaPlayer.IOutput.SetVideoComponent(videoComponentTag);
                    if (errSetVideoComponent != PixResult.EDTV_SUCCESS)
                    {
                        AppTrace.Debug("ActiveVideoComponentTag:errSetVideoComponent=" + errSetVideoComponent + ", deviceID=" + this.m_mediaPlayer.DeviceID, "[VM:CommonPlay]");
                        return;
                    }

                    this.m_activeVideoComponentTag = videoComponentTag;
                }

                #region "TabViewModelを経由してMainWindowViewModel.VideoComponentType更新をトリガーする"
                // Reached only after a successful change, since every earlier exit returns from
                // the setter.
                this.m_tabViewModel.NotifyActiveVideoComponentChanged();
                #endregion
            }
        }
        //--------------------------
        #endregion "音声提示1/2対応"


        /// <summary>
        /// BML受信フラグ
        /// </summary>
        public bool IsReceivingBmlData { get; set; }

        /// <summary>
        /// アンリンクかどうかを示す値を取得
        /// </summary>
        public bool IsUnlink
        {
            // Becomes true on a BrowserStateUnlink event for this device, or takes the first
            // UserInfo item after a confirmed BML dialog in SetBmlConfirmation.
            get
            {
                return m_isUnlink;
            }
        }

      
        #endregion "MainWindowをバインド元とするプロパティ"

        #region "MainWindow以外をバインド元とするプロパティ"

        /// <summary>
        /// Plain flag backed by m_isIgnoreVideoProtectionError; nothing here acts on it.
        /// </summary>
        public bool IsIgnoreVideoProtectionError
        {
            get { return this.m_isIgnoreVideoProtectionError; }
            set { this.m_isIgnoreVideoProtectionError = value; }
        }

       
        #endregion "MainWindow以外をバインド元とするプロパティ"

        #region "BrowserAPIのBrowserControl制御によるブラウザ接続許可フラグ変更設定用" 
        /// <summary>
        /// Starts as true; EventDispatcher_BrowserConnectRequest sends this value as the automatic
        /// answer to a browser connect request.
        /// </summary>
        protected bool m_isPermitBrowserConnect = true;
        /// <summary>
        /// Write-only; derived classes read the protected field directly.
        /// </summary>
        public bool IsPermitBrowserConnect
        {
            set { m_isPermitBrowserConnect = value; }
        }
        #endregion
        #endregion // "プロパティ"

        /// <summary>
        /// コンストラクタ
        /// </summary>
        /// <param name="tabViewModel">TabViewModelクラスインスタンス</param>
        /// <param name="applicationMode">アプリケーションモード</param>
        public CommonPlayViewModel(TabViewModel tabViewModel, ApplicationMode applicationMode)
        {
            // The media player is not assigned here, so until a derived class sets m_mediaPlayer
            // most members take their "no player" early return.
            this.m_tabViewModel = tabViewModel;

            this.m_applicationMode = applicationMode;

            this.m_contentMetadata = new ContentMetadata();

            this.IsReceivingBmlData = false;
        }
        /// <summary>
        /// Calls the base disposal on every call, even repeated ones; only the local flag is
        /// guarded against running twice.
        /// </summary>
        protected override void OnDispose( bool disposing )
        {
            base.OnDispose( disposing );
            if( isDisposed )
            {
                return;
            }
            isDisposed = true;
        }
        #region メソッド
        #region "PXCoreAPIのEnableVideoDecode制御による映像表示有効/無効切替"
        /// <summary>
        /// Turns video decoding on or off through IOutput under the shared lock. Nothing is done
        /// when the SDK is not ready or no player exists, and the SDK result is not checked.
        /// </summary>
        public void EnableVideoDecode(bool enable)
        {
            AppTrace.Debug("EnableVideoDecode Enter", "[VM:CommonPlay]");
            lock (MainWindowViewModel.s_syncModel)
            {
                if (!LayerManager.GetInstance().IsSdkInitialized)
                {
                    return;
                }

                // IOutput is null when no player exists, and then nothing is done.
                IOutput output = this.IOutput;
                if (output != null)
                {
                    output.EnableVideoDecode(enable);
                }
            }
            AppTrace.Debug("EnableVideoDecode Exit", "[VM:CommonPlay]");
        }
        #endregion
        #region "映像/音声保護Error発生時に起動する共通処理"
        /// <summary>
        /// Base version only logs and returns ImplmentationError; derived view models override it
        /// to handle the protection error with the given message.
        /// </summary>
        internal virtual int AudioVideoProtectionError(MessageID messageId)
        {
            AppTrace.Debug(DebugInfo("Enter AudioVideoProtectionError(CommonPlayViewModel)"), "[VM:CommonPlay]");
            AppTrace.Debug(DebugInfo("Exit AudioVideoProtectionError(CommonPlayViewModel)"), "[VM:CommonPlay]");
            return ResultCode.ImplmentationError;
        }
        #endregion

        #region "AppEVENT操作"
        /// <summary>
        /// AppEVENT登録
        /// </summary>
        protected void RegistAppEventCommon()
        {
            // The EventDispatcher events are static, so after registering, this instance stays
            // referenced until UnregistAppEventCommon runs. Calling this twice subscribes every
            // handler twice.
            EventDispatcher.SubtitleLanguageUpdate += new EventDispatcherHandler(EventDispatcher_SubtitleLanguageUpdate);
            EventDispatcher.AudioInfoUpdate += new EventDispatcherHandler(EventDispatcher_AudioInfoUpdate);
            EventDispatcher.AudioDecodeModeChanged += new EventDispatcherHandler(EventDispatcher_AudioDecodeModeChanged);
            EventDispatcher.BrowserChangeChannel += new EventDispatcherHandler(EventDispatcher_BrowserChangeChannel);
            EventDispatcher.BrowserDataReceiving += new EventDispatcherHandler(EventDispatcher_BrowserDataReceiving);
            EventDispatcher.BrowserDataReceived += new EventDispatcherHandler(EventDispatcher_BrowserDataReceived);
            EventDispatcher.BrowserStateUnlink += new EventDispatcherHandler(EventDispatcher_BrowserStateUnlink);
            EventDispatcher.BrowserTlsRequest += new EventDispatcherHandler(EventDispatcher_BrowserTlsRequest);
            EventDispatcher.BrowserConnectRequest += new EventDispatcherHandler(EventDispatcher_BrowserConnectRequest);
            EventDispatcher.BrowserTransmitRequest += new EventDispatcherHandler(EventDispatcher_BrowserTransmitRequest);
            EventDispatcher.BrowserError += new EventDispatcherHandler(EventDispatcher_BrowserError);
            EventDispatcher.BrowserOpenInputText += new EventDispatcherHandler(EventDispatcher_BrowserOpenInputText);
            EventDispatcher.BrowserCloseInputText += new EventDispatcherHandler(EventDispatcher_BrowserCloseInputText);
            EventDispatcher.BrowserAbortChangeChannel += new EventDispatcherHandler(EventDispatcher_BrowserAbortChangeChannel);
            EventDispatcher.ParentalControl += new EventDispatcherHandler(EventDispatcher_ParentalControl);
            EventDispatcher.ParentalLevelUnsetting += new EventDispatcherHandler(EventDispatcher_ParentalLevelUnsetting);
            EventDispatcher.ParentalLevelSetComplete += new EventDispatcherHandler(EventDispatcher_ParentalControlSetComplete);
        }
        /// <summary>
        /// AppEVENT登録解除
        /// </summary>
        protected void UnregistAppEventCommon()
        {
            // Removing with a new delegate works because C# delegates compare equal when their
            // target and method match, so each -= undoes one matching += above.
            EventDispatcher.SubtitleLanguageUpdate -= new EventDispatcherHandler(EventDispatcher_SubtitleLanguageUpdate);
            EventDispatcher.AudioInfoUpdate -= new EventDispatcherHandler(EventDispatcher_AudioInfoUpdate);
            EventDispatcher.AudioDecodeModeChanged -= new EventDispatcherHandler(EventDispatcher_AudioDecodeModeChanged);
            EventDispatcher.BrowserChangeChannel -= new EventDispatcherHandler(EventDispatcher_BrowserChangeChannel);
            EventDispatcher.BrowserDataReceiving -= new EventDispatcherHandler(EventDispatcher_BrowserDataReceiving);
            EventDispatcher.BrowserDataReceived -= new EventDispatcherHandler(EventDispatcher_BrowserDataReceived);
            EventDispatcher.BrowserStateUnlink -= new EventDispatcherHandler(EventDispatcher_BrowserStateUnlink);
            EventDispatcher.BrowserTlsRequest -= new EventDispatcherHandler(EventDispatcher_BrowserTlsRequest);
            EventDispatcher.BrowserConnectRequest -= new EventDispatcherHandler(EventDispatcher_BrowserConnectRequest);
            EventDispatcher.BrowserTransmitRequest -= new EventDispatcherHandler(EventDispatcher_BrowserTransmitRequest);
            EventDispatcher.BrowserError -= new EventDispatcherHandler(EventDispatcher_BrowserError);
            EventDispatcher.BrowserOpenInputText -= new EventDispatcherHandler(EventDispatcher_BrowserOpenInputText);
            EventDispatcher.BrowserCloseInputText -= new EventDispatcherHandler(EventDispatcher_BrowserCloseInputText);
            EventDispatcher.BrowserAbortChangeChannel -= new EventDispatcherHandler(EventDispatcher_BrowserAbortChangeChannel);
            EventDispatcher.ParentalControl -= new EventDispatcherHandler(EventDispatcher_ParentalControl);
            EventDispatcher.ParentalLevelUnsetting -= new EventDispatcherHandler(EventDispatcher_ParentalLevelUnsetting);
            EventDispatcher.ParentalLevelSetComplete -= new EventDispatcherHandler(EventDispatcher_ParentalControlSetComplete);
        }
        /// <summary>
        /// 映像保護Error発生時に起動する共通処理
        /// </summary>
        /// <param name="args"> イベント引数</param>
        /// <returns><see cref="Ixtevik.DTV_X.Model.ResultCode"/>を参照してください。</returns>
        [OriginalImplementation(Type = OriginalImplementationType.MessageIdRemedy, Message = "不要なダイアログメッセージ表示を適正化(pelvitia対応)")]
        protected int VideoProtectionError(ReadOnlyCollection<object> args)
        {
            MessageID messageId = MessageID.MSG01_08;
            // For pelvitia destinations, only the "instructions" class of protection error keeps
            // MSG01_08. Any other class in args[1] passes NONE, which suppresses the dialog.
            // Without args[1], the default message is kept.
            if (AppConfig.IsPelvitiaDest && args != null)
            {
                if (args.Count >= 2 && args[1] is VideoProtectionErrorClass)
                {
                    VideoProtectionErrorClass errorClass = (VideoProtectionErrorClass)args[1];
                    if (errorClass != VideoProtectionErrorClass.HdcpControlFail)
                        messageId = MessageID.NONE;
                }
            }

            // Exceptions thrown by an override are caught below and turned into
            // ImplmentationError, so the event dispatcher never sees them.
            int result = ResultCode.SUCCESS;

            try
            {
                result = this.AudioVideoProtectionError(messageId);
            }
            catch (Exception ex)
            {
                result = ResultCode.ImplmentationError;
                AppTrace.Error("[EXCEPTION] VideoProtectionError, AudioVideoProtectionError throw " + ex.ToString(), "[VM:CommonPlay]");
            }

            return result;
        }

        /// <summary>
        /// BML操作共通
        /// </summary>
        /// <param name="bmlKeyCode">ボタン情報</param>
        /// <param name="iskeyDown">押下状態情報</param>
        /// <returns><see cref="Ixtevik.DTV_X.Model.ResultCode"/>を参照してください。</returns>
        protected int SetBmlKeyCommon(BmlKeyCode bmlKeyCode, bool iskeyDown)
        {
            // Sends a BML remote key press or release to the player and returns the SDK result
            // unchanged. On a key press it may also show a five-second notice, chosen from the
            // result code and the content state.
            lock (MainWindowViewModel.s_syncModel)
            {
                if (!LayerManager.GetInstance().IsSdkInitialized)
                {
                    return ResultCode.ImplmentationError;
                }

                if (this.m_mediaPlayer == null)
                {
                    return ResultCode.ImplmentationError;
                }

                // A BmlKeyCode without a mapping becomes KeyCode.None, and that value is still
                // sent to the SDK.
                KeyCode keyCode = this.ConvertBmlKeyCode(bmlKeyCode);

                IOutput output = this.m_mediaPlayer.IOutput;

                int result = ResultCode.SUCCESS;

                if (iskeyDown)
                {
                    AppTrace.Debug("SetBmlKeyCommon: SetKeyDown, deviceID=" + this.m_mediaPlayer.DeviceID, "[VM:CommonPlay]");
                    result = output.SetKeyDown(keyCode);

                    #region "SetKeyDown返り値対応テーブル"
                    /*
                     * | リソース取得済 | TunerのPlayOrRecord| BMLページ読み込み | 返り値                                   | 意味表示                     |
                     * |:--------------:+:------------------:+:-----------------:+:----------------------------------------:+:-----------------------------|
                     * |    取得済      |   現在Play         | 読み込み済み      | PixResult.IsSuccess(result) == true       | なし                         |
                     * |    未取得      |   ...              | ...               | ErrorCode.KeyCodeIsUndefined              | "通信回線エラー メッセージ"  |
                     * |    取得済      |   現在Play         | 読み込み無し      | ErrorCode.BmlPageNotFound                 | "選局中 メッセージ"          |
                     * ------------------------------------
                     */
                    #endregion

                    DialogViewModel bmlDialog = null;

                    switch (result)
                    {
                        // When the content is not playing, or a DSMCC carousel exists, MSG06_01 is
                        // shown; otherwise MSG06_02 is shown.
                        case ErrorCode.KeyCodeIsUndefined:
                            {
                                if (!(this.m_contentMetadata.IsPlaying) || this.m_contentMetadata.IsExistDsmcc)
                                {
                                    bmlDialog = this.m_tabViewModel.MainWindowViewModel.CreateDialog(MessageID.MSG06_01, DialogType.None);
                                }
                                else
                                {
                                    bmlDialog = this.m_tabViewModel.MainWindowViewModel.CreateDialog(MessageID.MSG06_02, DialogType.None);
                                }
                            }
                            break;

                        case ErrorCode.BmlPageNotFound:
                            {
                                bmlDialog = this.m_tabViewModel.MainWindowViewModel.CreateDialog(MessageID.MSG06_02, DialogType.None);
                            }
                            break;

                        // On success, MSG06_01 appears only while BML data is still being
                        // received. Content that is playing without DSMCC shows MSG06_02 even
                        // though the key was accepted.
                        case ResultCode.SUCCESS:
                            {
                                if (!(this.m_contentMetadata.IsPlaying) || this.m_contentMetadata.IsExistDsmcc)
                                {
                                    if (this.IsReceivingBmlData)
                                    {
                                        bmlDialog = this.m_tabViewModel.MainWindowViewModel.CreateDialog(MessageID.MSG06_01, DialogType.None);
                                    }
                                }
                                else
                                {
                                    bmlDialog = this.m_tabViewModel.MainWindowViewModel.CreateDialog(MessageID.MSG06_02, DialogType.None);
                                }
                            }
                            break;
                    }

                    // Result codes not listed in the switch show no dialog.
                    if (bmlDialog != null)
                    {
                        bmlDialog.SetTimer(new TimeSpan(0, 0, 5));
                        bmlDialog.ShowMessageAsync(null);
                    }
                }
                else
                {
                    // Key releases show no dialogs; the SDK result is simply passed back.
                    result = output.SetKeyUp(keyCode);
                }
                return result;
            }
        }
        /// <summary>
        /// Re-reads the audio lineup and, when it changed (or always, when
        /// checkAudioTypeInfosChanged is false), selects a default entry and notifies the UI. It
        /// returns ImplmentationError only when there is no player, and SUCCESS otherwise.
        /// </summary>
        protected int UpdateAndSetDefalutAudioSetting(bool checkAudioTypeInfosChanged)
        {
            if (this.m_mediaPlayer == null)
            {
                AppTrace.Debug("[ERROR] UpdateAndSetDefalutAudioSetting: this.m_mediaPlayer == null", "[VM:CommonPlay]");
                return ResultCode.ImplmentationError;
            }

            AppTrace.Debug("[Enter] UpdateAndSetDefalutAudioSetting was called, deviceID=" + this.m_mediaPlayer.DeviceID
                + ", checkAudioTypeInfosChanged=" + checkAudioTypeInfosChanged, "[VM:CommonPlay]");

            // The old cache must be captured before reading AudioTypeInfos, because that getter
            // replaces m_audioTypeInfos with the new list.
            List<AudioTypeInfo> previousAudioTypeInfos = this.m_audioTypeInfos;
            this.PrintAudioTypeInfoList("previousAudioTypeInfos", previousAudioTypeInfos);
            List<AudioTypeInfo> currentAudioTypeInfos = this.AudioTypeInfos;

            bool isAudioTypeInfosChanged = false;

            // Lists are compared position by position on tag and DualMono. For example, a previous
            // [(0x10,MainSub)] against a current [(0x10,MainSub),(0x10,Main),(0x10,Sub)] differs
            // in count, so it counts as changed.
            if (checkAudioTypeInfosChanged)
            {
                if (previousAudioTypeInfos.Count != currentAudioTypeInfos.Count)
                {
                    isAudioTypeInfosChanged = true;
                }
                else
                {
                    for (int i = 0; i < previousAudioTypeInfos.Count; i++)
                    {
                        if (previousAudioTypeInfos[i].AudioComponentTag != currentAudioTypeInfos[i].AudioComponentTag ||
                            previousAudioTypeInfos[i].DualMono != currentAudioTypeInfos[i].DualMono)
                        {
                            isAudioTypeInfosChanged = true;
                            break;
                        }
                    }
                }
            }
            else
            {
                isAudioTypeInfosChanged = true;
            }


            if (isAudioTypeInfosChanged)
            {
                AppTrace.Debug("[Change!] UpdateAndSetDefalutAudioSetting: isAudioTypeInfosChanged == true", "[VM:CommonPlay]");

                if (currentAudioTypeInfos.Count > 0)
                {
                    // The default is the first entry; during a change check, the remembered
                    // previous selection wins if the new list still contains an entry with the
                    // same tag and DualMono.
                    var audioTypeInfo = currentAudioTypeInfos[0];

                    // 音声モードの設定だけはプログラム更新後の先頭を選択する必要がある
                    if (checkAudioTypeInfosChanged && m_preActiveAudioTypeInfo != null)
                    {
                        PrintAudioTypeInfoList("m_preActiveAudioTypeInfo", (m_preActiveAudioTypeInfo != null ? new List<AudioTypeInfo>() { m_preActiveAudioTypeInfo } : null));
                        foreach (var item in currentAudioTypeInfos)
                        {
                            if (item.AudioComponentTag == m_preActiveAudioTypeInfo.AudioComponentTag &&
                            item.DualMono == m_preActiveAudioTypeInfo.DualMono)
                            {
                                audioTypeInfo = m_preActiveAudioTypeInfo;
                                break;
                            }
                        }
                    }

                    // The flag is cleared so this automatic set does not overwrite
                    // m_preActiveAudioTypeInfo. The finally block restores it even if the setter
                    // throws, and the setter's own lock on the same object re-enters.
                    lock (MainWindowViewModel.s_syncModel)
                    {
                        try
                        {
                            this.m_overwritePreActiveAudioTypeInfo = false;
                            this.ActiveAudioTypeInfo = audioTypeInfo;
                        }
                        finally
                        {
                            this.m_overwritePreActiveAudioTypeInfo = true;
                        }
                    }
                }
                else
                {
                    AppTrace.Debug("[Skip!] UpdateAndSetDefalutAudioSetting: currentAudioTypeInfos.Count == 0", "[VM:CommonPlay]");
                }

                // The tab is notified even when the new list is empty and nothing was selected.
                this.m_tabViewModel.NotifyAudioTypeInfosChanged();
            }
            else
            {
                AppTrace.Debug("[Skip!] UpdateAndSetDefalutAudioSetting: isAudioTypeInfosChanged == false", "[VM:CommonPlay]");
            }

            AppTrace.Debug("[Leave] UpdateAndSetDefalutAudioSetting", "[VM:CommonPlay]");
            return ResultCode.SUCCESS;
        }

        /// <summary>
        /// Video counterpart of UpdateAndSetDefalutAudioSetting. It compares tag lists by position
        /// and, when they changed, always selects the first tag; it does not restore a previous
        /// selection.
        /// </summary>
        protected int UpdateAndSetDefalutVideoSetting(bool checkVideoComponentTagsChanged)
        {
            if (this.m_mediaPlayer == null)
            {
                AppTrace.Debug("UpdateAndSetDefalutVideoSetting: this.m_mediaPlayer == null", "[VM:CommonPlay]");
                return ResultCode.ImplmentationError;
            }

            AppTrace.Debug("UpdateAndSetDefalutVideoSetting was called, deviceID=" + this.m_mediaPlayer.DeviceID
                + ", checkVideoComponentTagsChanged=" + checkVideoComponentTagsChanged, "[VM:CommonPlay]");

            // Captured before the VideoComponentTags getter replaces the cache with the new list.
            List<byte> previousVideoComponentTags = this.m_videoComponentTags;
            List<byte> currentVideoComponentTags = this.VideoComponentTags;

            bool isVideoComponentTagsChanged = false;

            if (checkVideoComponentTagsChanged)
            {
                if (previousVideoComponentTags.Count != currentVideoComponentTags.Count)
                {
                    isVideoComponentTagsChanged = true;
                }
                else
                {
                    for (int i = 0; i < previousVideoComponentTags.Count; i++)
                    {
                        if (previousVideoComponentTags[i] != currentVideoComponentTags[i])
                        {
                            isVideoComponentTagsChanged = true;
                            break;
                        }
                    }
                }
            }
            else
            {
                isVideoComponentTagsChanged = true;
            }

            if (isVideoComponentTagsChanged)
            {
                if (currentVideoComponentTags.Count > 0)
                {
                    // The ActiveVideoComponentTag setter skips the SDK call if this tag is already
                    // active.
                    this.ActiveVideoComponentTag = currentVideoComponentTags[0];
                }
                else
                {
                    AppTrace.Debug("UpdateAndSetDefalutVideoSetting: currentVideoComponentTags.Count == 0", "[VM:CommonPlay]");
                }

                this.m_tabViewModel.NotifyVideoComponentTagsChanged();
            }
            else
            {
                AppTrace.Debug("UpdateAndSetDefalutVideoSetting: isVideoComponentTagsChanged == false", "[VM:CommonPlay]");
            }

            return ResultCode.SUCCESS;
        }

        /// <summary>
        /// Applies the stored subtitle preference by position in Subtitles: disabled or an unknown
        /// tag gives 0 (Off), Enable plus First gives 1, and Enable plus Second gives 2. For
        /// example, Enable plus Second with a list [Off, Jpn] gives index 2, which is not below the
        /// count of 2, so nothing changes and only a log line is written.
        /// </summary>
        protected void ApplyActiveSubtitleFromAppSetting()
        {
            CaptionMode captionMode = CaptionMode.Disable;
            LanguageTag subtitleLanguageTag = LanguageTag.First;

            lock (MainWindowViewModel.s_syncModel)
            {
                if (!LayerManager.GetInstance().IsSdkInitialized)
                {
                    return;
                }
                // アプリ設定ファイルから、字幕表示に関する情報を取得
                IAppSetting m_appSetting = LayerManager.GetInstance().IAppSetting;
                // Only the settings read happens under the lock; the Subtitles read and the
                // ActiveSubtitle set below take the lock again on their own.
                captionMode = m_appSetting.SubtitleMode;
                subtitleLanguageTag = m_appSetting.SubtitleLanguageTag;
            }

            int index = 0;
            if (captionMode == CaptionMode.Enable)
            {
                switch (subtitleLanguageTag)
                {
                    case LanguageTag.First: index = 1; break;
                    case LanguageTag.Second: index = 2; break;
                    default: AppTrace.Debug("ApplyCurrentSubtitle: Unknown LanguageTag:" + subtitleLanguageTag, "[VM:Event]"); break;
                }
            }

            List<SubtitleType> subtitleList = this.Subtitles;
            if (index < subtitleList.Count)
            {
                // The ActiveSubtitle setter compares positions, so choosing the already active
                // entry sends nothing to the SDK.
                this.ActiveSubtitle = subtitleList[index];
            }
            else
            {
                AppTrace.Info("ApplyCurrentSubtitle: index =" + index + ", count = " + subtitleList.Count, "[VM:Event]");
            }
        }

        /// <summary>
        /// Appends ", DeviceID=" and the DeviceId property to the given text. Null or empty content
        /// gives just the suffix, and with no player the ID shown is 4294967295 (uint.MaxValue).
        /// </summary>
        protected virtual string DebugInfo(string content)
        {
            StringBuilder stringBuilder = new StringBuilder();

            if (String.IsNullOrEmpty(content))
            {
                stringBuilder.Append("");
            }
            else
            {
                stringBuilder.Append(content);
            }

            stringBuilder.Append(", ");

            stringBuilder.Append("DeviceID=");

            stringBuilder.Append(this.DeviceId);

            return stringBuilder.ToString();
        }

        /// <summary>
        /// One-to-one mapping from broadcast language code to subtitle type; None and any unlisted
        /// code both give SubtitleType.None.
        /// </summary>
        private SubtitleType ConvertLanguageCodeToSubtitleType(LanguageCode languageCode)
        {
            SubtitleType subtitleType = SubtitleType.None;

            switch (languageCode)
            {
                case LanguageCode.None:
                    subtitleType = SubtitleType.None;
                    break;
                case LanguageCode.JPN:
                    subtitleType = SubtitleType.Jpn;
                    break;
                case LanguageCode.ENG:
                    subtitleType = SubtitleType.Eng;
                    break;
                case LanguageCode.DEU:
                    subtitleType = SubtitleType.Deu;
                    break;
                case LanguageCode.FRA:
                    subtitleType = SubtitleType.Fra;
                    break;
                case LanguageCode.ITA:
                    subtitleType = SubtitleType.Ita;
                    break;
                case LanguageCode.RUS:
                    subtitleType = SubtitleType.Rus;
                    break;
                case LanguageCode.ZHO:
                    subtitleType = SubtitleType.Zho;
                    break;
                case LanguageCode.KOR:
                    subtitleType = SubtitleType.Kor;
                    break;
                case LanguageCode.SPA:
                    subtitleType = SubtitleType.Spa;
                    break;
                case LanguageCode.Etc:
                    subtitleType = SubtitleType.Etc;
                    break;
                default:
                    subtitleType = SubtitleType.None;
                    break;
            }

            return subtitleType;
        }

        /// <summary>
        /// One-to-one mapping from BML key to SDK key code; unlisted keys become KeyCode.None.
        /// </summary>
        private KeyCode ConvertBmlKeyCode(BmlKeyCode bmlKeyCode)
        {
            KeyCode keyCode = KeyCode.None;

            switch (bmlKeyCode)
            {
                case BmlKeyCode.None:
                    keyCode = KeyCode.None;
                    break;
                case BmlKeyCode.Up:
                    keyCode = KeyCode.Up;
                    break;
                case BmlKeyCode.Down:
                    keyCode = KeyCode.Down;
                    break;
                case BmlKeyCode.Left:
                    keyCode = KeyCode.Left;
                    break;
                case BmlKeyCode.Right:
                    keyCode = KeyCode.Right;
                    break;
                case BmlKeyCode.Key0:
                    keyCode = KeyCode.Key0;
                    break;
                case BmlKeyCode.Key1:
                    keyCode = KeyCode.Key1;
                    break;
                case BmlKeyCode.Key2:
                    keyCode = KeyCode.Key2;
                    break;
                case BmlKeyCode.Key3:
                    keyCode = KeyCode.Key3;
                    break;
                case BmlKeyCode.Key4:
                    keyCode = KeyCode.Key4;
                    break;
                case BmlKeyCode.Key5:
                    keyCode = KeyCode.Key5;
                    break;
                case BmlKeyCode.Key6:
                    keyCode = KeyCode.Key6;
                    break;
                case BmlKeyCode.Key7:
                    keyCode = KeyCode.Key7;
                    break;
                case BmlKeyCode.Key8:
                    keyCode = KeyCode.Key8;
                    break;
                case BmlKeyCode.Key9:
                    keyCode = KeyCode.Key9;
                    break;
                case BmlKeyCode.Key10:
                    keyCode = KeyCode.Key10;
                    break;
                case BmlKeyCode.Key11:
                    keyCode = KeyCode.Key11;
                    break;
                case BmlKeyCode.Key12:
                    keyCode = KeyCode.Key12;
                    break;
                case BmlKeyCode.Enter:
                    keyCode = KeyCode.Enter;
                    break;
                case BmlKeyCode.Back:
                    keyCode = KeyCode.Back;
                    break;
                case BmlKeyCode.Data:
                    keyCode = KeyCode.Data;
                    break;
                case BmlKeyCode.Blue:
                    keyCode = KeyCode.Blue;
                    break;
                case BmlKeyCode.Red:
                    keyCode = KeyCode.Red;
                    break;
                case BmlKeyCode.Green:
                    keyCode = KeyCode.Green;
                    break;
                case BmlKeyCode.Yellow:
                    keyCode = KeyCode.Yellow;
                    break;
                case BmlKeyCode.Bookmark:
                    keyCode = KeyCode.Bookmark;
                    break;
                default:
                    keyCode = KeyCode.None;
                    break;
            }

            return keyCode;
        }
        #endregion "AppEVENT操作"

        #region "ブラウザスレッドからのダイアログ表示対応(AppBrowserAPIListenerクラスから呼び出す用)"
        /// <summary>
        /// 文字列入力ダイアログのOKCancel制御を行う
        /// </summary>
        /// <param name="sender">イベント発生オブジェクト</param>
        /// <param name="e">EventArgs型引数またはDialogEventArgs型引数</param>
        private void SetBrowserStringInput(object sender, EventArgs e)
        {
            // Callback of the text-input dialog. The second SetTextInput argument is the negation
            // of IsOKCancel: OK sends the typed text with false, Cancel sends it with true.
            lock (MainWindowViewModel.s_syncModel)
            {
                if (!LayerManager.GetInstance().IsSdkInitialized)
                {
                    return;
                }

                AppTrace.Debug("Enter SetBrowserStringInput", "[VM:Event]");

                int result = 0;

                // A null or empty event argument is answered as a cancel with empty text, and the
                // method returns before the exit log.
                if ((e == null) || (e == EventArgs.Empty))
                {
                    result = this.m_mediaPlayer.IOutput.SetTextInput("", true);
                    return;
                }
                else
                {
                    // A direct cast, so any other EventArgs subtype throws InvalidCastException
                    // here.
                    DialogEventArgs args = (DialogEventArgs)e;

                    if (args.InputString == null)
                    {
                        // OKCancel時にInputStringがnullだとブラウザが固まってしまうため、""を設定を念のためする
                        args.InputString = string.Empty;
                    }

                    AppTrace.Debug("SetBrowserStringInput parameter : args.IsOKCancel = "
                        + args.IsOKCancel + "args.InputString = " + args.InputString, "[VM:Event]");
                    result = this.m_mediaPlayer.IOutput.SetTextInput(args.InputString, !args.IsOKCancel);
                }

                AppTrace.Debug("Exit SetBrowserStringInput result = " + result, "[VM:Event]");
            }
        }

        /// <summary>
        /// 確認ダイアログのOKCancel制御を行う
        /// </summary>
        /// <param name="sender">イベント発生オブジェクト</param>
        /// <param name="e">EventArgs型引数またはDialogEventArgs型引数</param>
        private void SetBmlConfirmation(object sender, EventArgs e)
        {
            // Forwards the user's OK/Cancel answer to the SDK as the BML confirmation.
            // EventDispatcher_BrowserConnectRequest also calls it directly with a constructed
            // argument instead of a dialog result.
            lock (MainWindowViewModel.s_syncModel)
            {
                if (!LayerManager.GetInstance().IsSdkInitialized)
                {
                    return;
                }

                AppTrace.Debug("Enter SetBmlConfirmation", "[VM:Event]");

                if ((e == null) || (e == EventArgs.Empty))
                {
                    return;
                }

                DialogEventArgs args = (DialogEventArgs)e;

                AppTrace.Debug("SetBmlConfirmation parameter : args.IsOKCancel = " + args.IsOKCancel, "[VM:Event]");
                int result = this.m_mediaPlayer.IOutput.SetBmlConfirmation(args.IsOKCancel);
                if (result != PixResult.EDTV_SUCCESS)
                {
                    AppTrace.Debug("SetBmlConfirmation : result = " + result, "[VM:Event]");
                    return;
                }

                // After a confirmed answer that carries UserInfo, its first item must be a boxed
                // bool; it becomes the unlink state and the tab is told the link state changed.
                if (args.IsOKCancel && args.UserInfo != null)
                {
                    this.m_isUnlink = (bool)args.UserInfo[0];

                    this.m_tabViewModel.NotifyLinkStateChanged();
                }


                AppTrace.Debug("Exit SetBmlConfirmation", "[VM:Event]");
            }
        }
        #endregion

        #region "ブラウザスレッドから起動するイベント処理メソッド"

        /// <summary>
        /// Browserチャンネル変更不可イベントを受信する
        /// </summary>
        /// <param name="sender">イベント発生オブジェクト</param>
        /// <param name="args">イベント引数</param>
        private void EventDispatcher_BrowserAbortChangeChannel(object sender, ReadOnlyCollection<object> args)
        {
            // Argument layout: [deviceId (uint), serviceId (ushort), BroadcastTypes,
            // BmlAbortReason]. Unboxing needs these exact types, or an InvalidCastException is
            // thrown.
            AppTrace.Debug("Enter EventDispatcher_BrowserAbortChangeChannel", "[VM:Event]");
            lock (MainWindowViewModel.s_syncModel)
            {
                if (this.m_mediaPlayer == null)
                {
                    AppTrace.Debug("Enter EventDispatcher_BrowserAbortChangeChannel : m_mediaPlayer == null", "[VM:Event]");
                    return;
                }

                // Events are broadcast to every play view model, so each instance handles only
                // those whose first argument matches its own device.
                if (this.m_mediaPlayer.DeviceID != (uint)args[0])
                {
                    AppTrace.Debug(this.DebugInfo("EventDispatcher_BrowserAbortChangeChannel : this.m_mediaPlayer.DeviceID != (uint)args[0]"), "[VM:Event]");
                    return;
                }

                uint deviceId = (uint)args[0];
                ushort serviceId = (ushort)args[1];
                BroadcastTypes broadcast = (BroadcastTypes)args[2];
                BmlAbortReason reason = (BmlAbortReason)args[3];

                AppTrace.Debug("EventDispatcher_BrowserAbortChangeChannel : deviceId = " + deviceId + ", serviceId = " + serviceId
                    + ", broadcast = " + broadcast + ", reason = " + reason, "[VM:Event]");

                // 理由(reason)ごとに、表示するダイアログを選別する
                MessageID messageId = MessageID.NONE;
                // Aborted maps to MSG03_07, DownloadFailure to MSG03_22, and both timeout reasons
                // to MSG03_19; any other reason leaves NONE, so no dialog is shown.
                switch (reason)
                {
                    case BmlAbortReason.Aborted:
                        {
                            messageId = MessageID.MSG03_07;
                        }
                        break;

                    case BmlAbortReason.DownloadFailure:
                        {
                            messageId = MessageID.MSG03_22;
                        }
                        break;
                    case BmlAbortReason.Timeout:
                    case BmlAbortReason.TimeoutCasual:
                        {
                            messageId = MessageID.MSG03_19;
                        }
                        break;
                }

                // チャンネルの切替に失敗したことをダイアログで表示する
                if (messageId != MessageID.NONE)
                {
                    // The failure dialog uses a Close button and a five-second timer.
                    DialogViewModel bmlDialog = this.m_tabViewModel.MainWindowViewModel.CreateDialog(messageId, DialogType.Close);

                    if (bmlDialog != null)
                    {
                        bmlDialog.SetTimer(new TimeSpan(0, 0, 5));

                        bmlDialog.ShowMessageAsync(null);
                    }
                }

            }
            AppTrace.Debug("Exit EventDispatcher_BrowserAbortChangeChannel", "[VM:Event]");
        }

        /// <summary>
        /// 音声情報更新イベントを受信する
        /// </summary>
        /// <param name="sender">イベント発生オブジェクト</param>
        /// <param name="args">イベント引数</param>
        private void EventDispatcher_AudioInfoUpdate(object sender, ReadOnlyCollection<object> args)
        {
            // No lock is taken here; UpdateAndSetDefalutAudioSetting(true) switches tracks only
            // when the lineup really changed, and then keeps the previous selection if it still
            // exists.
            AppTrace.Debug("Enter EventDispatcher_AudioInfoUpdate", "[VM:Event]");

            if (this.m_mediaPlayer == null)
            {
                AppTrace.Debug("EventDispatcher_AudioInfoUpdate:m_mediaPlayer == null", "[VM:Event]");
                return;
            }

            if (this.m_mediaPlayer.DeviceID != (uint)args[0])
            {
                AppTrace.Debug("EventDispatcher_AudioInfoUpdate:異なるデバイスでの録画イベントの場合は処理しない", "[VM:Event]");
                return;
            }

            this.UpdateAndSetDefalutAudioSetting(true);

            AppTrace.Debug("Exit EventDispatcher_AudioInfoUpdate", "[VM:Event]");
        }

        /// <summary>
        /// AudioDecodeMode変更通知イベントを受信する
        /// </summary>
        /// <param name="sender">イベント発生オブジェクト</param>
        /// <param name="args">イベント引数</param>
        private void EventDispatcher_AudioDecodeModeChanged(object sender, ReadOnlyCollection<object> args)
        {
            AppTrace.Debug("Enter EventDispatcher_AudioDecodeModeChanged", "[VM:Event]");

            // The lock covers only the player and device checks; the dialog and the settings write
            // happen after it is released.
            lock (MainWindowViewModel.s_syncModel)
            {
                if (this.m_mediaPlayer == null)
                {
                    AppTrace.Debug("Exit EventDispatcher_AudioDecodeModeChanged NoMediaPlayer", "[VM:Event]");
                    return;
                }

                if (this.m_mediaPlayer.DeviceID != (uint)args[0])
                {
                    return;
                }
            }

            AudioDecodeMode audioDecodeMode = (AudioDecodeMode)args[1];
            AppTrace.Debug("AudioDecodeMode : " + audioDecodeMode, "[VM:Event]");

            // Only a switch to PCM is handled: a Yes-only notice is shown and PCM is saved in the
            // application settings. Other modes are ignored.
            if (audioDecodeMode == AudioDecodeMode.PCM)
            {
                DialogViewModel bmlDialog = this.m_tabViewModel.MainWindowViewModel.CreateDialog(MessageID.MSG13_06, DialogType.Yes);
                if (bmlDialog != null)
                {
                    bmlDialog.ShowMessageAsync(null);
                }

                LayerManager.GetInstance().IAppSetting.AudioDecodeMode = AudioDecodeMode.PCM;
            }

            AppTrace.Debug("Exit EventDispatcher_AudioDecodeModeChanged", "[VM:Event]");
        }

        /// <summary>
        /// 字幕言語タグ変更通知を受信する
        /// </summary>
        /// <param name="sender">イベント発生オブジェクト</param>
        /// <param name="args">イベント引数</param>
        private void EventDispatcher_SubtitleLanguageUpdate(object sender, ReadOnlyCollection<object> args)
        {
            AppTrace.Debug("Enter EventDispatcher_SubtitleLanguageUpdate", "[VM:Event]");

            if (this.m_mediaPlayer == null)
            {
                return;
            }

            if (this.m_mediaPlayer.DeviceID != (uint)args[0])
            {
                return;
            }
            AppTrace.Debug("EventDispatcher_SubtitleLanguageUpdate: deviceID=" + this.m_mediaPlayer.DeviceID, "[VM:Event]");

            // UI更新
            this.m_tabViewModel.NotifySubtitlesChanged();
            // Only notifications are sent; the UI re-reads Subtitles and ActiveSubtitle, which
            // query the SDK again.
            this.m_tabViewModel.NotifyActiveSubtitleChanged();

            AppTrace.Debug("Exit EventDispatcher_SubtitleLanguageUpdate", "[VM:Event]");
        }

        /// <summary>
        /// チャンネル切り替え通知を受信する
        /// </summary>
        /// <param name="sender">イベント発生オブジェクト</param>
        /// <param name="args">イベント引数</param>
        private void EventDispatcher_BrowserChangeChannel(object sender, ReadOnlyCollection<object> args)
        {
            // 録画再生時とかは処理を抜ける
            if (this.m_mediaPlayer == null)
            {
                return;
            }

            if (this.m_mediaPlayer.DeviceID != (uint)args[0])
            {
                return;
            }
            // For a matching device the event is only logged; no state changes.
            AppTrace.Debug("EventDispatcher_BrowserChangeChannel: deviceID=" + this.m_mediaPlayer.DeviceID, "[VM:Event]");
        }

        /// <summary>
        /// BML受信開始通知を受信する
        /// </summary>
        /// <param name="sender">イベント発生オブジェクト</param>
        /// <param name="args">イベント引数</param>
        private void EventDispatcher_BrowserDataReceiving(object sender, ReadOnlyCollection<object> args)
        {
            // メディアプレイヤ無し
            if (this.m_mediaPlayer == null)
            {
                return;
            }

            if (this.m_mediaPlayer.DeviceID != (uint)args[0])
            {
                return;
            }
            AppTrace.Debug("EventDispatcher_BrowserDataReceiving: deviceID=" + this.m_mediaPlayer.DeviceID, "[VM:Event]");

            // Content that is playing without DSMCC keeps IsReceivingBmlData unchanged; the same
            // condition in EventDispatcher_BrowserDataReceived keeps the two handlers symmetric.
            if (this.m_contentMetadata.IsPlaying && !this.m_contentMetadata.IsExistDsmcc)
            {
                // RECの場合のEODについて、BML受信開始して即EODの場合にリソース取得中ダイアログが表示されるため抑止
                // テストアプリの場合は再生中はリソース取得中ダイアログを表示しない
                // 理由：再生と録画再生は外形的には同じのためIsPlayingでチェックをしている
            }
            else
            {
                this.IsReceivingBmlData = true;

                this.m_tabViewModel.NotifyReceivingBmlDataFlagChanged();
            }

            // Event BrowserDataReceivedを処理を抑止するためのイベントを発行する
            if (this.m_permitProcessBrowserDataReceivedEvent.Set())
            {
                // Set on the AutoResetEvent leaves it signaled until one WaitOne consumes it, so
                // one receive-start releases exactly one receive-end. Set returns true on success.
                AppTrace.Debug("EventDispatcher_BrowserDataReceiving: BrowserDataReceivedイベントを処理する許可を出す", "[VM:Event]");
            }
            else
            {
                AppTrace.Debug("EventDispatcher_BrowserDataReceiving: イベント発行失敗", "[VM:Event]");
            }
        }

        /// <summary>
        /// BML受信終了通知を受信する
        /// </summary>
        /// <param name="sender">イベント発生オブジェクト</param>
        /// <param name="args">イベント引数</param>
        private void EventDispatcher_BrowserDataReceived(object sender, ReadOnlyCollection<object> args)
        {
            // メディアプレイヤ無し
            if (this.m_mediaPlayer == null)
            {
                return;
            }

            if (this.m_mediaPlayer.DeviceID != (uint)args[0])
            {
                return;
            }
            AppTrace.Debug("EventDispatcher_BrowserDataReceived: deviceID=" + this.m_mediaPlayer.DeviceID, "[VM:Event]");

            // WaitOne has no timeout, so a receive-end arriving before its receive-start blocks
            // this handler until the next Set in EventDispatcher_BrowserDataReceiving.
            try
            {
                // Event BrowserDataReceiving発生前に、本メソッドが呼び出されたときは待機
                if (this.m_permitProcessBrowserDataReceivedEvent.WaitOne())
                {
                    AppTrace.Debug("EventDispatcher_BrowserDataReceived: 待機終了", "[VM:Event]");
                }
            }
            catch (Exception e)
            {
                AppTrace.Debug("EventDispatcher_BrowserDataReceived: 待機失敗, " + e.Message, "[VM:Event]");
            }

            if (this.m_contentMetadata.IsPlaying && !this.m_contentMetadata.IsExistDsmcc)
            {
                // EventDispatcher_BrowserDataReceivingが発行されていないときは状態更新を抑止する
            }
            else
            {
                // The flag is cleared only in the case where EventDispatcher_BrowserDataReceiving
                // set it.
                this.IsReceivingBmlData = false;

                this.m_tabViewModel.NotifyReceivingBmlDataFlagChanged();
            }
        }

        /// <summary>
        /// ブラウザ起動と同時にチャンネルアンリンク状態を通知を受信する
        /// </summary>
        /// <param name="sender">イベント発生オブジェクト</param>
        /// <param name="args">イベント引数</param>
        private void EventDispatcher_BrowserStateUnlink(object sender, ReadOnlyCollection<object> args)
        {
            // メディアプレイヤ無し
            if (this.m_mediaPlayer == null)
            {
                return;
            }

            if (this.m_mediaPlayer.DeviceID != (uint)args[0])
            {
                return;
            }
            AppTrace.Debug("EventDispatcher_BrowserStateUnlink: deviceID=" + this.m_mediaPlayer.DeviceID, "[VM:Event]");

            // Unlink is only ever set to true here; it can return to false only through a
            // confirmed SetBmlConfirmation answer.
            this.m_isUnlink = true;

            this.m_tabViewModel.NotifyLinkStateChanged();
        }

        /// <summary>
        /// TLS処理説明要求の通知を受信する
        /// </summary>
        /// <param name="sender">イベント発生オブジェクト</param>
        /// <param name="args">イベント引数</param>
        private void EventDispatcher_BrowserTlsRequest(object sender, ReadOnlyCollection<object> args)
        {
            AppTrace.Debug("Enter EventDispatcher_BrowserTlsRequest", "[VM:Event]");

            // メディアプレイヤ無し
            if (this.m_mediaPlayer == null)
            {
                return;
            }

            if (this.m_mediaPlayer.DeviceID != (uint)args[0])
            {
                return;
            }

            DialogViewModel bmlDialog = null;

            // args[1] is a boxed bool: true asks the user with a Yes/No dialog whose answer goes
            // to SetBmlConfirmation, and false closes an open MSG06_04 dialog.
            bool ShowDialog = (bool)args[1];
            AppTrace.Debug("EventDispatcher_BrowserTlsRequest: deviceID=" + this.m_mediaPlayer.DeviceID + ", showDialog" + ShowDialog, "[VM:Event]");

            if (ShowDialog)
            {
                bmlDialog = this.m_tabViewModel.MainWindowViewModel.CreateDialog(MessageID.MSG06_04, DialogType.YesNo);
                if (bmlDialog != null)
                {
                    bmlDialog.SetDefaultButton(DefaultButton.Yes);
                    bmlDialog.ShowMessageAsync(new EventHandler(this.SetBmlConfirmation));
                }
            }
            else
            {
                if (this.m_tabViewModel.MainWindowViewModel.CheckSameDialogCreated(MessageID.MSG06_04))
                {
                    bmlDialog = this.m_tabViewModel.MainWindowViewModel.GetDialogViewModelInstance(MessageID.MSG06_04);
                    bmlDialog.CloseDialog();
                }
            }

            AppTrace.Debug("Exit EventDispatcher_BrowserTlsRequest", "[VM:Event]");
        }

        /// <summary>
        /// ブラウザ接続許可処理説明要求の通知を受信する
        /// </summary>
        /// <param name="sender">イベント発生オブジェクト</param>
        /// <param name="args">イベント引数</param>
        private void EventDispatcher_BrowserConnectRequest(object sender, ReadOnlyCollection<object> args)
        {
            AppTrace.Debug("Enter  EventDispatcher_BrowserConnectRequest", "[VM:Event]");

            // メディアプレイヤ無し
            if (this.m_mediaPlayer == null)
            {
                return;
            }

            if (this.m_mediaPlayer.DeviceID != (uint)args[0])
            {
                return;
            }

            DialogViewModel bmlDialog = null;

            // Same argument layout as the TLS request, but a true request is answered without
            // asking the user.
            bool showDialog = (bool)args[1];
            AppTrace.Debug("EventDispatcher_BrowserConnectRequest: deviceID=" + this.m_mediaPlayer.DeviceID + ", showDialog" + showDialog, "[VM:Event]");

            if (showDialog)
            {
                //m_isPermitBrowserConnect変数はBrowserAPIのBrowserControl で編集者画面を制御するための分岐変数
                DialogEventArgs DialogArgs = new DialogEventArgs(m_isPermitBrowserConnect);
                // The permit flag becomes the OK/Cancel answer, and it is sent before any notice
                // is shown.
                SetBmlConfirmation(this, DialogArgs);
                // When connecting is not permitted, the five-second MSG06_15 notice is created
                // only if it has never been shown.
                if (!m_isPermitBrowserConnect && !m_browserConnectProhibitedMessageWasShown)
                {
                    bmlDialog = this.m_tabViewModel.MainWindowViewModel.CreateDialog(MessageID.MSG06_15, DialogType.Close);
                    if (bmlDialog != null)
                    {
                        bmlDialog.SetTimer(new TimeSpan(0, 0, 5));
                        bmlDialog.ShowMessageAsync(null);
                        // The flag is set only when the dialog was actually created, so a failed
                        // creation allows another attempt.
                        m_browserConnectProhibitedMessageWasShown = true;                        
                    }
                }

               
            }
            else
            {
                // A false request closes an open MSG06_15 notice.
                if (this.m_tabViewModel.MainWindowViewModel.CheckSameDialogCreated(MessageID.MSG06_15))
                {
                    bmlDialog = this.m_tabViewModel.MainWindowViewModel.GetDialogViewModelInstance(MessageID.MSG06_15);
                    bmlDialog.CloseDialog();
                }
            }

            AppTrace.Debug("Exit EventDispatcher_BrowserConnectRequest", "[VM:Event]");
        }

        /// <summary>
        /// ブラウザ接続許可処理説明要求の通知を受信する
        /// </summary>
        /// <param name="sender">イベント発生オブジェクト</param>
        /// <param name="args">イベント引数</param>
        private void EventDispatcher_BrowserTransmitRequest(object sender, ReadOnlyCollection<object> args)
        {
            AppTrace.Debug("Enter EventDispatcher_BrowserTransmitRequest", "[VM:Event]");

            // メディアプレイヤ無し
            if (this.m_mediaPlayer == null)
            {
                return;
            }

            if (this.m_mediaPlayer.DeviceID != (uint)args[0])
            {
                return;
            }

            DialogViewModel bmlDialog = null;

            bool ShowDialog = (bool)args[1];
            AppTrace.Debug("EventDispatcher_BrowserTransmitRequest: deviceID=" + this.m_mediaPlayer.DeviceID + ", showDialog" + ShowDialog, "[VM:Event]");

            // Same flow as the TLS request, but for MSG06_05; its answer also goes to
            // SetBmlConfirmation.
            if (ShowDialog)
            {
                bmlDialog = this.m_tabViewModel.MainWindowViewModel.CreateDialog(MessageID.MSG06_05, DialogType.YesNo, null, false);
                if (bmlDialog != null)
                {
                    bmlDialog.SetDefaultButton(DefaultButton.Yes);
                    bmlDialog.ShowMessageAsync(new EventHandler(this.SetBmlConfirmation));
                }
            }
            else
            {
                if (this.m_tabViewModel.MainWindowViewModel.CheckSameDialogCreated(MessageID.MSG06_05))
                {
                    bmlDialog = this.m_tabViewModel.MainWindowViewModel.GetDialogViewModelInstance(MessageID.MSG06_05);
                    bmlDialog.CloseDialog();
                }
            }

            AppTrace.Debug("Exit EventDispatcher_BrowserTransmitRequest", "[VM:Event]");
        }

        /// <summary>
        /// ブラウザエラーの通知を受信する
        /// </summary>
        /// <param name="sender">イベント発生オブジェクト</param>
        /// <param name="args">イベント引数</param>
        private void EventDispatcher_BrowserError(object sender, ReadOnlyCollection<object> args)
        {
            AppTrace.Debug("Enter EventDispatcher_BrowserError", "[VM:Event]");

            // メディアプレイヤ無し
            if (this.m_mediaPlayer == null)
            {
                return;
            }

            if (this.m_mediaPlayer.DeviceID != (uint)args[0])
            {
                return;
            }

            DialogViewModel bmlDialog = null;

            BrowserErrorCode browserErrorCode = (BrowserErrorCode)args[1];
            AppTrace.Debug("EventDispatcher_BrowserError: deviceID=" + this.m_mediaPlayer.DeviceID
                + ", browserErrorCode" + browserErrorCode, "[VM:Event]");

            // Each listed browser error code shows its own five-second Close dialog. NotConfirm
            // and unlisted codes return early, skipping the exit log.
            switch (browserErrorCode)
            {
                case BrowserErrorCode.Other:
                    {
                        bmlDialog = this.m_tabViewModel.MainWindowViewModel.CreateDialog(MessageID.MSG06_06, DialogType.Close);
                    }
                    break;

                case BrowserErrorCode.ResourceAcquireFirst:
                    {
                        bmlDialog = this.m_tabViewModel.MainWindowViewModel.CreateDialog(MessageID.MSG06_07, DialogType.Close);
                    }
                    break;

                case BrowserErrorCode.ResourceAcquire:
                    {
                        bmlDialog = this.m_tabViewModel.MainWindowViewModel.CreateDialog(MessageID.MSG06_08, DialogType.Close);
                    }
                    break;

                case BrowserErrorCode.ResourceFileNotFound:
                    {
                        bmlDialog = this.m_tabViewModel.MainWindowViewModel.CreateDialog(MessageID.MSG06_09, DialogType.Close);
                    }
                    break;

                case BrowserErrorCode.PlayError:
                    {
                        bmlDialog = this.m_tabViewModel.MainWindowViewModel.CreateDialog(MessageID.MSG06_10, DialogType.Close);
                    }
                    break;

                case BrowserErrorCode.RecNotEnoughFunds:
                    {
                        bmlDialog = this.m_tabViewModel.MainWindowViewModel.CreateDialog(MessageID.MSG06_11, DialogType.Close);
                    }
                    break;

                case BrowserErrorCode.ChannelChangeError:
                    {
                        bmlDialog = this.m_tabViewModel.MainWindowViewModel.CreateDialog(MessageID.MSG06_12, DialogType.Close);
                    }
                    break;

                case BrowserErrorCode.ChannelChangeReservation:
                    {
                        bmlDialog = this.m_tabViewModel.MainWindowViewModel.CreateDialog(MessageID.MSG06_13, DialogType.Close);
                    }
                    break;

                case BrowserErrorCode.NotConfirm:
                    {
                        return;
                    }

                case BrowserErrorCode.BrowserRestart:
                    {
                        bmlDialog = this.m_tabViewModel.MainWindowViewModel.CreateDialog(MessageID.MSG06_16, DialogType.Close);
                    }
                    break;

                default:
                    {
                        return;
                    }
            }

            if (bmlDialog != null)
            {
                bmlDialog.SetTimer(new TimeSpan(0, 0, 5));
                bmlDialog.ShowMessageAsync(null);
            }

            AppTrace.Debug("Exit EventDispatcher_BrowserError", "[VM:Event]");
        }

        /// <summary>
        /// 文字列入力の通知を受信する
        /// </summary>
        /// <param name="sender">イベント発生オブジェクト</param>
        /// <param name="args">イベント引数</param>
        private void EventDispatcher_BrowserOpenInputText(object sender, ReadOnlyCollection<object> args)
        {
            // Opens the text-input dialog. args layout: [deviceId, CharacterType, isPassword
            // (bool), maxCharacters (uint), defaultString (string)]. The result is delivered to
            // SetBrowserStringInput.
            AppTrace.Debug("Enter EventDispatcher_BrowserOpenInputText", "[VM:Event]");

            // メディアプレイヤ無し
            if (this.m_mediaPlayer == null)
            {
                return;
            }

            if (this.m_mediaPlayer.DeviceID != (uint)args[0])
            {
                return;
            }
            AppTrace.Debug("EventDispatcher_BrowserOpenInputText: deviceID=" + this.m_mediaPlayer.DeviceID, "[VM:Event]");

            DialogViewModel bmlDialog = null;

            bmlDialog = this.m_tabViewModel.MainWindowViewModel.CreateDialog(MessageID.MSG06_03, DialogType.YesNo_Text);
            BrowserInputText browserInputText = new BrowserInputText();
            browserInputText.CharacterType = (CharacterType)args[1];
            browserInputText.IsPassword = (bool)args[2];
            browserInputText.MaxCharacters = (uint)args[3];
            browserInputText.DefaultString = (string)args[4];
            bmlDialog.SetBrowserInputText(browserInputText);

            bmlDialog.SetDefaultButton(DefaultButton.Yes);
            bmlDialog.ShowMessageAsync(new EventHandler(this.SetBrowserStringInput));

            AppTrace.Debug("Exit EventDispatcher_BrowserOpenInputText", "[VM:Event]");
        }

        /// <summary>
        /// 文字列入力キャンセルの通知を受信する
        /// </summary>
        /// <param name="sender">イベント発生オブジェクト</param>
        /// <param name="args">イベント引数</param>
        private void EventDispatcher_BrowserCloseInputText(object sender, ReadOnlyCollection<object> args)
        {
            AppTrace.Debug("Enter EventDispatcher_BrowserCloseInputText", "[VM:Event]");

            // メディアプレイヤ無し
            if (this.m_mediaPlayer == null)
            {
                return;
            }

            if (this.m_mediaPlayer.DeviceID != (uint)args[0])
            {
                return;
            }
            AppTrace.Debug("EventDispatcher_BrowserCloseInputText: deviceID=" + this.m_mediaPlayer.DeviceID, "[VM:Event]");

            DialogViewModel bmlDialog = null;

            // Only an existing MSG06_03 dialog is closed; nothing is sent to the SDK here.
            if (this.m_tabViewModel.MainWindowViewModel.CheckSameDialogCreated(MessageID.MSG06_03))
            {
                bmlDialog = this.m_tabViewModel.MainWindowViewModel.GetDialogViewModelInstance(MessageID.MSG06_03);
                bmlDialog.CloseDialog();
            }

            AppTrace.Debug("Exit EventDispatcher_BrowserCloseInputText", "[VM:Event]");
        }

        /// <summary>
        /// 視聴制限発生の通知を受信する
        /// </summary>
        /// <param name="sender">イベント発生オブジェクト</param>
        /// <param name="args">イベント引数</param>
        private void EventDispatcher_ParentalControl(object sender, ReadOnlyCollection<object> args)
        {
            // メディアプレイヤ無し
            if (this.m_mediaPlayer == null)
            {
                return;
            }

            if (this.m_mediaPlayer.DeviceID != (uint)args[0])
            {
                return;
            }

            // In edit mode with a stored passcode, suspension is tried without asking the user. On
            // success, playback restarts and the handler returns before pausing or showing any
            // dialog.
            lock (MainWindowViewModel.s_syncModel)
            {
                if (this.m_tabViewModel.MainWindowViewModel.ApplicationMode == ApplicationMode.EditApplicationMode
                    && this.m_pass != uint.MaxValue)
                {
                    if (!LayerManager.GetInstance().IsSdkInitialized)
                    {
                        AppTrace.Debug("EventDispatcher_ParentalControl : SDK is not initialized", "[VM:Event]");
                        return;
                    }
                    int result = this.m_mediaPlayer.IOutput.SuspendParentalControl(this.m_pass);
                    if (PixResult.IsSuccess(result))
                    {
                        AppTrace.Debug("パスワード自動入力成功", "[VM:Event]");
                        this.RestartPlay();
                        return;
                    }
                    else
                    {
                        AppTrace.Error("パスワードを自動入力失敗 : result = " + result, "[VM:Event]");
                    }
                }
            }

            // 自動入力失敗時は、一時停止する
            this.Pause();

            AppTrace.Debug("EventDispatcher_ParentalControl: deviceID=" + this.m_mediaPlayer.DeviceID, "[VM:Event]");

            // When there is no stored passcode or auto-entry failed, playback has been paused and
            // a passcode dialog limited to 4 characters is shown; its answer goes to
            // DialogHandler_ParentalControl.
            DialogViewModel bmlDialog = this.m_tabViewModel.MainWindowViewModel.CreateDialog(MessageID.MSG05_18, DialogType.YesNo_Pass);

            if (bmlDialog != null)
            {
                bmlDialog.SetDefaultButton(DefaultButton.Yes);

                bmlDialog.SetInputStringLength(4);

                bmlDialog.ShowMessageAsync(new EventHandler(this.DialogHandler_ParentalControl));
            }
        }

        /// <summary>
        /// Pauses file playback and shows the MSG05_16 notice, which has no buttons;
        /// HideParentalLevelUnsettingDialog closes it later.
        /// </summary>
        private void EventDispatcher_ParentalLevelUnsetting(object sender, ReadOnlyCollection<object> args)
        {
            // メディアプレイヤ無し
            if (this.m_mediaPlayer == null)
            {
                return;
            }

            if (this.m_mediaPlayer.DeviceID != (uint)args[0])
            {
                return;
            }

            // 一時停止する
            this.Pause();

            AppTrace.Debug("EventDispatcher_ParentalLevelUnsetting: deviceID=" + this.m_mediaPlayer.DeviceID, "[VM:Event]");

            DialogViewModel bmlDialog = this.m_tabViewModel.MainWindowViewModel.CreateDialog(MessageID.MSG05_16, DialogType.None);

            if (bmlDialog != null)
            {
                bmlDialog.ShowMessageAsync(null);
            }
        }

        /// <summary>
        /// Handles the first passcode entry. An empty argument, a non-DialogEventArgs argument, or
        /// a cancel does nothing, and so does input that does not parse as a uint.
        /// </summary>
        private void DialogHandler_ParentalControl(object sender, EventArgs e)
        {
            if (e == EventArgs.Empty)
            {
                return;
            }

            DialogEventArgs args = e as DialogEventArgs;

            if (args == null)
            {
                return;
            }

            if (!args.IsOKCancel)
            {
                return;
            }

            lock (MainWindowViewModel.s_syncModel)
            {
                if (!LayerManager.GetInstance().IsSdkInitialized)
                {
                    return;
                }

                if (args.InputString != null)
                {
                    uint pass = uint.MaxValue;

                    int result = 0;

                    // uint.TryParse drops leading zeros, so the input "0123" reaches the SDK as
                    // 123, while "12a4" fails to parse and is ignored.
                    if (uint.TryParse(args.InputString, out pass))
                    {
                        result = this.m_mediaPlayer.IOutput.SuspendParentalControl(pass);
                        AppTrace.Debug("SuspendParentalControl : result = " + result, "[VM:Event]");
                        // Result codes 24 and 1 lead to a beep and a retry dialog that shakes when
                        // it opens. A success stores the passcode (edit mode only) and restarts;
                        // any other code does nothing.
                        if (result == 24 || result == 1)
                        {
                            System.Media.SystemSounds.Beep.Play();

                            DialogViewModel bmlDialog = this.m_tabViewModel.MainWindowViewModel.CreateDialog(MessageID.MSG05_01, DialogType.YesNo_Pass); ;

                            if (bmlDialog != null)
                            {
                                bmlDialog.SetDefaultButton(DefaultButton.Yes);

                                // The retry dialog is created with
                                // SetCloseCommandThrowFlag(false); its answers go to
                                // DialogHandler_ParentalControl_Again.
                                bmlDialog.SetCloseCommandThrowFlag(false);

                                bmlDialog.SetInputStringLength(4);

                                bmlDialog.ShakeOnInitialized = true;

                                bmlDialog.ShowMessageAsync(new EventHandler(this.DialogHandler_ParentalControl_Again));
                            }
                        }
                        else if (PixResult.IsSuccess(result))
                        {
                            if (this.m_tabViewModel.MainWindowViewModel.ApplicationMode == ApplicationMode.EditApplicationMode)
                            {
                                this.m_pass = pass;
                            }
                            this.RestartPlay();
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Handles retries. Cancel closes MSG05_01. Success or code 16 closes it, but playback
        /// restarts only when PixResult.IsSuccess accepts the code. Any other code beeps and shakes
        /// the open dialog so the user can retry.
        /// </summary>
        private void DialogHandler_ParentalControl_Again(object sender, EventArgs e)
        {
            if (e == EventArgs.Empty)
            {
                return;
            }

            DialogEventArgs args = e as DialogEventArgs;

            if (args == null)
            {
                return;
            }

            if (!args.IsOKCancel)
            {
                if (this.m_tabViewModel.MainWindowViewModel.CheckSameDialogCreated(MessageID.MSG05_01))
                {
                    DialogViewModel bmlDialog = this.m_tabViewModel.MainWindowViewModel.GetDialogViewModelInstance(MessageID.MSG05_01);
                    bmlDialog.CloseDialog();
                }
                return;
            }

            lock (MainWindowViewModel.s_syncModel)
            {
                if (!LayerManager.GetInstance().IsSdkInitialized)
                {
                    return;
                }

                if (args.InputString != null)
                {
                    uint pass = uint.MaxValue;

                    int result = 0;

                    if (uint.TryParse(args.InputString, out pass))
                    {
                        result = this.m_mediaPlayer.IOutput.SuspendParentalControl(pass);
                        AppTrace.Debug("SuspendParentalControl : result = " + result, "[VM:Event]");
                        if (result == PixResult.EDTV_SUCCESS || result == 16)
                        {
                            if (this.m_tabViewModel.MainWindowViewModel.CheckSameDialogCreated(MessageID.MSG05_01))
                            {
                                DialogViewModel bmlDialog = this.m_tabViewModel.MainWindowViewModel.GetDialogViewModelInstance(MessageID.MSG05_01);
                                bmlDialog.CloseDialog();
                            }

                            if (PixResult.IsSuccess(result))
                            {
                                if (this.m_tabViewModel.MainWindowViewModel.ApplicationMode == ApplicationMode.EditApplicationMode)
                                {
                                    this.m_pass = pass;
                                }

                                this.RestartPlay();
                            }
                        }
                        else
                        {
                            System.Media.SystemSounds.Beep.Play();
                            if (this.m_tabViewModel.MainWindowViewModel.CheckSameDialogCreated(MessageID.MSG05_01))
                            {
                                DialogViewModel bmlDialog = this.m_tabViewModel.MainWindowViewModel.GetDialogViewModelInstance(MessageID.MSG05_01);
                                bmlDialog.OnShakeViewRequest(new EventArgs());
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Runs on the worker thread started by EventDispatcher_ParentalControlSetComplete. It
        /// closes MSG05_16 if one was created, restarts playback, and then clears the thread field
        /// so a later event can start a new thread.
        /// </summary>
        private void HideParentalLevelUnsettingDialog()
        {
            AppTrace.Debug("HideParentalLevelUnsettingDialog Enter", "[VM:CommonPlay]");

            if (this.m_tabViewModel.MainWindowViewModel.CheckSameDialogCreated(MessageID.MSG05_16))
            {
                DialogViewModel bmlDialog = this.m_tabViewModel.MainWindowViewModel.GetDialogViewModelInstance(MessageID.MSG05_16);
                if (bmlDialog != null)
                {
                    bmlDialog.CloseDialog();
                }
                else
                {
                    AppTrace.Debug("MSG05_16 は表示されていない", "[VM:CommonPlay]");
                }
            }

            this.RestartPlay();

            this.m_parentalDialogThread = null;

            AppTrace.Debug("HideParentalLevelUnsettingDialog Exit", "[VM:CommonPlay]");
        }

        /// <summary>
        /// Reacts only while the tab is previewing or playing through a recording or file player.
        /// An already running hide thread makes repeated events no-ops.
        /// </summary>
        private void EventDispatcher_ParentalControlSetComplete(object sender, ReadOnlyCollection<object> args)
        {
            bool isViewRecPlayViewModel = this.IsViewRecPlayViewModel();
            bool isFilePlayViewModel = this.IsFilePlayViewModel();
            AppTrace.Debug(string.Format("EventDispatcher_ParentalControlSetComplete Enter isViewRecPlayViewModel:{0} isFilePlayViewModel:{1}", isViewRecPlayViewModel, isFilePlayViewModel), "[VM:CommonPlay]");

            if (isViewRecPlayViewModel || isFilePlayViewModel)
            {
                if (this.m_parentalDialogThread == null)
                {
                    this.m_parentalDialogThread = new Thread(new ThreadStart(HideParentalLevelUnsettingDialog));
                    this.m_parentalDialogThread.Start();
                }
            }

            AppTrace.Debug("EventDispatcher_ParentalControlSetComplete Exit", "[VM:CommonPlay]");
        }
        /// <summary>
        /// Resumes only file playback that Pause stopped for a parental limit. The flag is cleared
        /// first; outside the main application mode no play call follows.
        /// </summary>
        private void RestartPlay()
        {
            if (this.IsFilePlayViewModel())
            {
                MainWindowViewModel mainWindowViewModel = this.m_tabViewModel.MainWindowViewModel;
                if (mainWindowViewModel != null && mainWindowViewModel.IsPausedbyLimitOfParental)
                {
                    mainWindowViewModel.IsPausedbyLimitOfParental = false;
                    if (mainWindowViewModel.ApplicationMode.Equals(ApplicationMode.MainApplicationMode))
                    {
                        TabViewModel viewModel = mainWindowViewModel.TabViewModel;
                        if (viewModel != null)
                        {
                            viewModel.FilePlayViewModel.Normalplay();
                        }
                    }
                }
            }
        }
        /// <summary>
        /// Pauses only file playback in the main application mode, and marks
        /// IsPausedbyLimitOfParental only after running the pause command, so RestartPlay resumes
        /// just this pause.
        /// </summary>
        private void Pause()
        {
            if (this.IsFilePlayViewModel())
            {
                MainWindowViewModel mainWindowViewModel = this.m_tabViewModel.MainWindowViewModel;
                if (mainWindowViewModel != null && mainWindowViewModel.ApplicationMode.Equals(ApplicationMode.MainApplicationMode))
                {
                    TabViewModel viewModel = mainWindowViewModel.TabViewModel;
                    if (viewModel != null && viewModel.PausePlayCommand != null)
                    {
                        viewModel.PausePlayCommand.Execute( null );
                        mainWindowViewModel.IsPausedbyLimitOfParental = true;
                    }
                }
            }
        }

        /// <summary>
        /// True only when the tab reports previewing or playing and has a recording-play view
        /// model; any exception thrown by those reads gives false.
        /// </summary>
        private bool IsViewRecPlayViewModel()
        {
            bool isViewRecPlayViewModel = false;
            try
            {
                if (this.m_tabViewModel.IsPreviewingOrPlaying
                    && this.m_tabViewModel.ViewRecPlayViewModel != null)
                {
                    isViewRecPlayViewModel = true;
                }
            }
            catch (Exception ex)
            {
                //録画再生以外の時はTabViewModel.IsPreviewingOr Playingが例外を返すので握り潰す
            }

            return isViewRecPlayViewModel;
        }

        /// <summary>
        /// Same test for the file-play view model; both checks can be true at the same moment if
        /// the tab holds both view models.
        /// </summary>
        private bool IsFilePlayViewModel()
        {
            bool isFilePlayViewModel = false;
            try
            {
                if (this.m_tabViewModel.IsPreviewingOrPlaying
                    && this.m_tabViewModel.FilePlayViewModel != null)
                {
                    isFilePlayViewModel = true;
                }
            }
            catch (Exception ex)
            {
                //録画再生以外の時はTabViewModel.IsPreviewingOr Playingが例外を返すので握り潰す
            }

            return isFilePlayViewModel;
        }
        #endregion

}
        #endregion メソッド
    }
