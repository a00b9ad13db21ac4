namespace Ixtevik.DTV_X.ViewModel
{
    /// <summary>
    /// 音声コンポーネントの component_type (ARIB STD-B10)
    /// </summary>
    public static class ComponentType
    {
        /// <summary>
        /// シングルモノ
        /// </summary>
        public const byte TYPE_MONO = 0x01;
    }
}
