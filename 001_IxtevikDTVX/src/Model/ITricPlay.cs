using System;

namespace Ixtevik.DTV_X.Model
{
    using Ixtevik.DigitalTV;
    using Ixtevik.DTV_X.Types;

    /// <summary>TricPlay機能のインターフェース</summary>
    public interface ITricPlay
    {
		/// <summary>TricPlay再生を開始する(API呼び出し)</summary>
		int Play(uint contentID, bool resumePlay, IntervalsListModel intervalsListModel);

        /// <summary>TricPlay再生を継続する(API呼び出し)</summary>
        int Play();
        
        /// <summary>TricPlay再生を終了する(API呼び出し)</summary>
        int Stop();
        
        /// <summary>TricPlay再生を停止する(API呼び出し)</summary>
        int Pause();
        
        /// <summary>再生時刻情報の取得(API呼び出し)</summary>
        int GetPlaytimeInfo(out uint contentId, out uint currentPosition, out uint duration);
        
        /// <summary>再生位置を指定する(API呼び出し)</summary>
        int SetCurrentPosition(uint currentPosition);
        
        /// <summary>再生倍速率の取得(API呼び出し)</summary>
        PlayRateType PlayRate { get; set; }

        /// <summary>TricPlayから呼び出し可能なタイマ処理を実施する。</summary>
        void StopTimer();
        
        /// <summary>GOP先頭位置の取得(API呼び出し)</summary>
        int GetGopPosition(DigitalTV.Type.SearchDirection searchDirection, uint position, out uint gopPosition);

        /// <summary>チャプタの次へジャンプ(API呼び出し)</summary>
        int SetNextChapterPosition();

        /// <summary>チャプタの前へジャンプ(API呼び出し)</summary>
        int SetPreviousChapterPosition();
      }
}
