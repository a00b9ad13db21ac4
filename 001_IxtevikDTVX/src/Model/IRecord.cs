using Ixtevik.DigitalTV;
using Ixtevik.DTV_X.Types;

namespace Ixtevik.DTV_X.Model
{
    /// <summary>録画機能のインターフェース</summary>
    public interface IRecord
    {
        /// <summary>録画開始を指示する(API呼び出し)</summary>
        int StartRecord(uint channelsServiceID, DigitalTV.Type.ServiceType serviceType, bool dmsRecord);
        /// <summary>録画停止を指示する(API呼び出し)</summary>
        int StopRecord();
        /// <summary>録画タイマーの設定を行う(API呼び出し)</summary>
        int SetRecordTimer(RecordTimerType recordTimerType);
        /// <summary>チャンネル情報を取得する(API呼び出し)</summary>
        int GetChannelInfo(out ChannelInfo channelInfo);
        /// <summary>コンテンツIDを取得する(API呼び出し)</summary>
        int GetContentId(out uint contentId);
        /// <summary>録画モードを取得する</summary>
        RecordMode RecordMode { get; }
    }
}
