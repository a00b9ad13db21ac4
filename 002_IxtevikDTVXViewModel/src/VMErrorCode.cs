/*
 * Result codes for file playback. Members after SDK_NOT_INITIALIZED count up by one, so
 * INVALID_TRANSITION is 3002 and AVCTRL_SCRAMBLED is 3014.
 */
using Ixtevik.DTV_X.Model;

namespace Ixtevik.DTV_X.ViewModel
{
    /// <summary>
    /// ファイル再生 ViewModel の結果コード (成功と失敗はモデルの値、ほかは ViewModel 独自の値)
    /// </summary>
    public enum VMErrorCode
    {
        SUCCESS = PixResult.EDTV_SUCCESS,
        OTHER = AppConst.kProcFailed,
        SDK_NOT_INITIALIZED = 3001,
        INVALID_TRANSITION,
        INVALID_STATE,
        INVALID_ARGUMENT,
        INVALID_POINTER,
        UNEXPECTED_ERROR,
        NG_OBTAIN_HANDLE,
        SET_VIDEO_WINDOW,
        OVER_SPEC,
        REC_ST_NOTFIND,
        COTS_READ_FAILED,
        SDK_VERSION_MISMATCH,
        VIDEO_PROTECTION_ERROR,
        AVCTRL_SCRAMBLED,
    }
}
