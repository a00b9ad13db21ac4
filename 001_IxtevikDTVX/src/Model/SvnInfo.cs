namespace Ixtevik.DTV_X.Model
{
    /// <summary>
    /// リビジョン取る
    /// </summary>
    class SvnInfo
    {
        /// <summary>
        /// リビジョン取る変数
        /// </summary>
        public static readonly string WC_REVISION = "21312";
    }
}
