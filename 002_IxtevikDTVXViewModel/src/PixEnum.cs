/*
 * Result codes shared by the viewing and recording view models; success and failure alias model
 * constants, and 3101–3107 form this layer's own range, apart from 3201 in PixConst and 3601 in
 * ModelError.
 */
using Ixtevik.DTV_X.Model;

namespace Ixtevik.DTV_X.ViewModel
{
    /// <summary>
    /// 視聴・録画 ViewModel の結果コード (成功と失敗はモデルの値、ほかは ViewModel 独自の値)
    /// </summary>
    public static class PixEnum
    {
        public const int APL_SUCCESS = PixResult.EDTV_SUCCESS;
        public const int APL_ERR = AppConst.kProcFailed;
        public const int APL_ERR_INVALID_STATE = 3101;
        public const int APL_ERR_PLAYER_INVALID_STATE = 3102;
        public const int APL_ERR_NO_WINDOW_HANDLE = 3103;
        public const int APL_ERR_NOT_FOUND = 3104;
        public const int APL_ERR_NO_AVAIL_TUNER = 3105;
        /// <summary>
        /// 空きチューナーがない (DMS 録画が使っている)
        /// </summary>
        public const int APL_ERR_NO_AVAIL_TUNER_DMS = 3106;
        public const int APL_ERR_STOPREVIEW = 3107;
    }
}
