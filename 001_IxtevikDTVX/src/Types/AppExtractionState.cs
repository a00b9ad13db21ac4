namespace Ixtevik.DTV_X.Types
{
    /// <summary>TricPlay展開状態</summary>
    public enum AppExtractionState
    {
        /// <summary>未展開</summary>
        NotExtracted = 0,
        /// <summary>展開中</summary>
        Extracting,
        /// <summary>展開済み</summary>
        Extracted,
        /// <summary>展開失敗</summary>
        ExtractFailed,
        /// <summary>展開不可</summary>
        CanNotExtract,
        /// <summary>未定義</summary>
        Unknown = int.MaxValue
    }
}
