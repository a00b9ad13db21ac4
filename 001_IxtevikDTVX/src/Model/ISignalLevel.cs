using Ixtevik.DigitalTV;

namespace Ixtevik.DTV_X.Model
{
    /// <summary>シグナルレベル機能のインターフェース</summary>
    public interface ISignalLevel
    {
        /// <summary>
        /// シグナルレベル機能の起動準備をする
        /// </summary>
        /// <returns>成否判定</returns>
        int Ready();

        /// <summary>
        /// シグナルレベル機能を起動する
        /// </summary>
        /// <returns>成否判定</returns>
        int Start();

        /// <summary>
        /// シグナルレベル機能を起動する
        /// </summary>
        /// <param name="uniqueId">キャッシュの一意識別子</param>
        /// <returns>成否判定</returns>
        int Start(string uniqueId);

        /// <summary>指定した放送波を受信できるデバイスでシグナルレベル機能を起動する</summary>
        int Start(Ixtevik.DigitalTV.Type.BroadcastTypes broadcastTypes);

        /// <summary>指定したボードの、指定した放送波を受信できるデバイスでシグナルレベル機能を起動する</summary>
        int Start(string uniqueId, Ixtevik.DigitalTV.Type.BroadcastTypes broadcastTypes);

        /// <summary>シグナルレベル機能が起動しているか</summary>
        bool IsStart();

        /// <summary>選局済みか</summary>
        bool IsSelectChannel();

        /// <summary>
        /// シグナルレベル機能を停止する
        /// </summary>
        /// <returns>成否判定</returns>
        int Stop();

        /// <summary>チャンネルを選局する</summary>
        int SelectChannel(uint channelServiceId);

        /// <summary>チャンネルを選局する</summary>
        int SelectChannel(Ixtevik.DigitalTV.Type.BroadcastTypes broadcastTypes, uint physicalChannel);

        /// <summary>
        /// シグナルレベル機能の測定結果を得る
        /// </summary>
        /// <param name="signalParameter">測定データ</param>
        /// <returns>成否判定</returns>
        int GetSignalParameter(out SignalParameter signalParameter);
    }
}
