namespace Ixtevik.DTV_X.ViewModel
{
    /// <summary>
    /// 時間の定数 (ミリ秒)
    /// </summary>
    public static class DTVConst
    {
        public const int ONE_MINUTES = 60 * 1000;
    }
}
