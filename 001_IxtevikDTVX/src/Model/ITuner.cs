using Ixtevik.DigitalTV;

namespace Ixtevik.DTV_X.Model
{
    /// <summary>チューナーのインターフェース</summary>
    public interface ITuner
    {
        /// <summary>番組視聴の開始を指示する(API呼び出し)</summary>
        int StartPreview();
        /// <summary>フルスクリーン(フルOSD)表示を伴った番組視聴の停止を指示する(API呼び出し)</summary>
        int StopPreview();    
        /// <summary>サービスIDで指定した番組の視聴を開始する(API呼び出し)</summary>
        int SelectDirectChannel(uint channelServiceID);
        /// <summary>サービスIDで指定した番組の視聴を開始する(API呼び出し、起動時の継続視聴指定)</summary>
        int SelectDirectChannelForResumingPlay(uint channelServiceID);
        /// <summary>指定された数だけ前後のサービスを選局したときのチャンネル情報を取得する(API呼び出し)</summary>
        int GetNextChannel(int count, out ChannelInfo channelInfo);
        /// <summary>指定された数だけ前後のサービスを選局する(API呼び出し)</summary>
        int SelectUpDownChannel(int count);
        /// <summary>ワンタッチ選局のリモコン番号を指定したときのチャンネル情報を取得する(API呼び出し)</summary>
        int GetOneTouchChannel(ushort remoteControlNumber, out ChannelInfo channelInfo);
        /// <summary>リモコン番号で指定したチャンネルを選局する(API呼び出し)</summary>
        int SelectOneTouchChannel(ushort remoteControlNumber);
        /// <summary>デジタル放送局番と副チャンネル番号からチャンネル情報を取得する(API呼び出し)</summary>
        int GetChannelFromDigitalNumber(uint digitalNumber, uint branchNumber, out ChannelInfo channelInfo);
        /// <summary>デジタル放送局番と副チャンネル番号で指定したチャンネルを選局する(API呼び出し)</summary>
        int SelectDigitalNumber(uint digitalNumber, uint branchNumber);
        /// <summary>最後に選局した放送種別のチャンネル情報を取得する(API呼び出し)</summary>
        int GetLastChannel(DigitalTV.Type.BroadcastTypes broadcastTypes, out ChannelInfo channelInfo);
        /// <summary>放送種別で指定したチャンネルを選局する(API呼び出し)</summary>
        int SelectBroadcastType(DigitalTV.Type.BroadcastTypes broadcastTypes);
        /// <summary>シグナルレベルを取得する(API呼び出し)</summary>
        int GetSignalLevel(out uint signalLevel);
        /// <summary>シグナルパラメータを取得する(API呼び出し)</summary>
        int GetSignalParameter(out SignalParameter signalParameter);
        /// <summary>番組視聴中かどうかを示す</summary>
        bool IsPreview { get; }
    }
}
