using System.Windows;
using System.Windows.Shell;
using Ixtevik.DTV_X.Model;

namespace Ixtevik.DTV_X.View.Dialog
{
    /// <summary>
    /// ユーザーがリスト項目を選択した際に呼び出されるデリゲートです。
    /// </summary>
    /// <param name="digitNumber">デジット番号</param>
    /// <param name="brunchNumber">枝番</param>
    /// <returns>結果ステータス</returns>
    public delegate int SelectChannelDele(uint digitNumber, uint brunchNumber);
}
