using Ixtevik.DTV_X.Model;

namespace Ixtevik.DTV_X.ViewModel
{
    /// <summary>
    /// ViewModel の処理結果 (成功と失敗はモデルの値、ほかは ViewModel 独自の値)
    /// </summary>
    public static class ResultCode
    {
        public const int SUCCESS = PixResult.EDTV_SUCCESS;
        public const int Fail = AppConst.kProcFailed;
        public const int InvalidParameter = 3401;
        /// <summary>
        /// 派生クラスが処理を持たない、または処理の前提 (SDK、プレーヤー) がない
        /// </summary>
        public const int ImplmentationError = 3402;
    }
}
