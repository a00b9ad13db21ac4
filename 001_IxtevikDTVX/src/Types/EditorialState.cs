namespace Ixtevik.DTV_X.Types
{
    /// <summary>ダイジェスト生成状態</summary>
    public enum EditorialState
    {
        /// <summary>ダイジェスト未生成</summary>
        NotEdited = 0,
        /// <summary>ダイジェスト生成中</summary>
        Editing,
        /// <summary>ダイジェスト生成済み</summary>
        Edited,
        /// <summary>ダイジェスト失敗</summary>
        EditFailed,
        /// <summary>ダイジェスト編集不可</summary>
        CanNotEdit,
        /// <summary>ダイジェスト状態不明</summary>
        Unknown = int.MaxValue
    }
}
