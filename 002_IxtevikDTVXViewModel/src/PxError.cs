using Ixtevik.DTV_X.Model;

namespace Ixtevik.DTV_X.ViewModel
{
    /// <summary>
    /// 検索条件の処理結果
    /// </summary>
    public enum PxError
    {
        Success = PixResult.EDTV_SUCCESS,
        /// <summary>
        /// 状態が正しくない (登録できる数を超えたなど)
        /// </summary>
        IncorrectStatus = 3501,
    }
}
