using System;
using System.Collections.ObjectModel;
using Ixtevik.DigitalTV.Type;

namespace Ixtevik.DigitalTV
{
    /// <summary>
    /// Channel selection and preview of a preview/record device
    /// </summary>
    public interface IChannelControl
    {
        /// <exception cref="ArgumentOutOfRangeException">unknown channel</exception>
        void SelectChannel(uint channelServiceId);

        /// <summary>
        /// Selected channel (0: none)
        /// </summary>
        uint CurrentChannelServiceId { get; }

        void StartPreview();

        void StopPreview();

        bool IsPreview { get; }

        SignalParameter GetSignalParameter();
    }

    /// <summary>
    /// Recording of a preview/record device
    /// </summary>
    public interface IRecordControl
    {
        /// <summary>
        /// Record the channel to the primary partition
        /// </summary>
        /// <param name="serviceType">type of the service recorded</param>
        /// <param name="dmsRecord">a recording for the media server</param>
        /// <returns>content ID</returns>
        uint StartRecord(uint channelServiceId, ServiceType serviceType, bool dmsRecord);

        void StopRecord();

        bool IsRecording { get; }
    }

    /// <summary>
    /// Play of recorded contents; positions are in milliseconds
    /// </summary>
    public interface IContentPlayControl
    {
        void Play(uint contentId, uint startPosition);

        /// <summary>
        /// Play only the enabled intervals
        /// </summary>
        void Play(uint contentId, uint startPosition, IntervalList intervalList);

        void Stop();

        void Pause();

        void Resume();

        uint CurrentPosition { get; set; }

        uint Duration { get; }

        /// <summary>
        /// Content being played (0: none)
        /// </summary>
        uint ContentId { get; }

        /// <summary>
        /// Rate in percent: 100 is normal, negative rewinds
        /// </summary>
        int PlayRate { get; set; }

        /// <summary>
        /// Get the GOP (0.5 second unit) boundary around the position
        /// </summary>
        uint GetGopPosition(SearchDirection direction, uint position);
    }

    /// <summary>
    /// Video and audio output of a device
    /// </summary>
    public interface IOutputControl
    {
        uint Volume { get; set; }

        bool IsMute { get; set; }

        DxvaMode DxvaMode { get; set; }

        VideoWideMode VideoWideMode { get; set; }

        DualMono DualMono { get; set; }

        AudioDecodeMode AudioDecodeMode { get; set; }

        bool EnableDownMix { get; set; }

        CaptionParameter Subtitle { get; set; }

        CaptionParameter TextSuper { get; set; }

        /// <summary>
        /// Component tag of the video shown
        /// </summary>
        byte VideoComponent { get; set; }

        /// <summary>
        /// Component tag of the audio played
        /// </summary>
        byte AudioComponent { get; set; }

        /// <summary>
        /// Channels of the audio component played
        /// </summary>
        AudioChannel SourceAudioChannel { get; }

        /// <summary>
        /// Subtitle languages of the programme
        /// </summary>
        ReadOnlyCollection<CaptionLanguage> GetSubtitleList();

        void EnableVideoDecode(bool enable);

        /// <summary>
        /// Let the programme play past its parental rating until the channel changes
        /// </summary>
        void SuspendParentalControl();

        /// <summary>
        /// Answer the confirmation the data broadcast asked for
        /// </summary>
        void SetBmlConfirmation(bool isOk);

        /// <summary>
        /// Give the text the data broadcast asked for
        /// </summary>
        void SetTextInput(string text, bool isCanceled);

        /// <summary>
        /// Press a remote-control key for the data broadcast
        /// </summary>
        void SetKeyDown(KeyCode keyCode);

        /// <summary>
        /// Release a remote-control key for the data broadcast
        /// </summary>
        void SetKeyUp(KeyCode keyCode);
    }
}
