/*
 * Result codes for the recording view models: success and generic failure reuse the model's values
 * so they compare directly with model results, and 3201–3204 are this layer's own codes.
 */
using Ixtevik.DTV_X.Model;

namespace Ixtevik.DTV_X.ViewModel
{
    /// <summary>
    /// 録画 ViewModel の結果コード (成功と失敗はモデルの値、ほかは ViewModel 独自の値)
    /// </summary>
    public static class PixConst
    {
        public const int ERR_SUCCESS = PixResult.EDTV_SUCCESS;
        public const int ERR_GENERIC = AppConst.kProcFailed;
        public const int SDK_NOT_INITIALIZE = 3201;
        public const int ERR_INVALID_STATE = 3202;
        public const int ERR_TOO_MANY_RESOURCES = 3203;
        public const int ERR_ENTRY_NO_EXIST = 3204;
    }
}
