using System.ComponentModel;
using System.Threading.Tasks;

namespace Ixtevik.DTV_X.Model
{
    /// <summary>ライター機能インターフェース</summary>
    public interface IWriter : INotifyPropertyChanged
    {
        /// <summary>ライターが動作中であるかを判定する(API呼び出し)</summary>
        bool IsWriterActive();

        /// <summary>書き込み処理を開始する(API呼び出し)</summary>
        int StartWriter(uint[] contentIds);

        /// <summary>書き込み中かどうか (変化すると PropertyChanged("IsWriting"))</summary>
        bool IsWriting { get; }

        /// <summary>ライターを閉じる (force なら強制終了)</summary>
        void CloseWriter(bool force);

        /// <summary>ライターを閉じる (非同期)</summary>
        Task CloseWriterAsync(bool force);
    }
}
