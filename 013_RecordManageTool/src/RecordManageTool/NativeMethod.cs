using System.Runtime.InteropServices;

namespace RecordManageTool
{
    /// <summary>
    /// キャプチャーデバイスのドライバー
    /// </summary>
    internal static class NativeMethod
    {
        /// <summary>
        /// 指定した名前のフィルタ(実在するデバイス)の数を取得する
        /// </summary>
        [DllImport("PxGdl.dll")]
        public static extern unsafe int pxgdl_GetNumOfActualFilter(char* filterName);
    }
}
