/*
 * Integer result codes for the remote-control layer: non-negative values count as success,
 * negative ones as errors.
 */
namespace Ixtevik.DTV_X.View.RemoconKeyboard
{
    /// <summary>
    /// リモコン のパブリック 戻り値
    /// </summary>
    public class RemoconResult
    {
        public static int S_OK = 0;
        public static int S_MESSAGE_IS_NOT_PROCESSED = 1;
        public static int E_INTERNAL_ERROR = -2;
        public static int E_INVALID_STATE = -3;
        public static int E_OUTOFMEMORY = -4;
        public static int E_INVALID_ARG = -5;

        public static bool Succeeded(int ret)
        {
            // So S_MESSAGE_IS_NOT_PROCESSED (1) also counts as success.
            return (ret >= 0);
        }

    }
}
