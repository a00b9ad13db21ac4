using Ixtevik.DigitalTV;

namespace Ixtevik.DTV_X.Model
{
    /// <summary>サービススキャン機能のインターフェース</summary>
    public interface IScan
    {
        /// <summary>選局スキャン実行可能か判断する(API呼び出し)</summary>
        int CanChannelScan();
        /// <summary>選局スキャンの実行を指示する(API呼び出し)</summary>
        int StartChannelScan(DigitalTV.Type.BroadcastTypes broadcastType, DigitalTV.Type.AreaCode areaCode, bool isNewScan);
        /// <summary>選局スキャンの停止を指示する(API呼び出し)</summary>
        int AbortCahnnelScan();
        /// <summary>選局スキャン中か判断する</summary>
        bool IsChannelScanning();
        /// <summary>番組スキャンを実行可能かを判断する</summary>
        bool CanProgramScan();
        /// <summary>番組スキャンの実行を指示する(API呼び出し)</summary>
        int StartProgramScan(DigitalTV.Type.BroadcastTypes broadcastType);
        /// <summary>番組スキャンの停止を指示する(API呼び出し)</summary>
        int AbortProgramScan();
    }
}
