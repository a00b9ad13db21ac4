namespace Ixtevik.DTV_X.Model
{
    /// <summary>ライター機能インターフェース</summary>
    public interface IWriter
    {
        /// <summary>ライターが動作中であるかを判定する(API呼び出し)</summary>
        bool IsWriterActive();

        /// <summary>書き込み処理を開始する(API呼び出し)</summary>
        int StartWriter(uint[] contentIds);
    }
}
