namespace Ixtevik.DTV_X.ViewModel
{
    /// <summary>
    /// 字幕種別
    /// </summary>
    public enum SubtitleType
    {
        /// <summary>
        /// Off
        /// </summary>
        Off = 0,
        /// <summary>
        /// None
        /// </summary>
        None = 1,
        /// <summary>
        /// Jpn
        /// </summary>
        Jpn = 2,
        /// <summary>
        /// Eng
        /// </summary>
        Eng = 3,
        /// <summary>
        /// Deu
        /// </summary>
        Deu = 4,
        /// <summary>
        /// Fra
        /// </summary>
        Fra = 5,
        /// <summary>
        /// Ita
        /// </summary>
        Ita = 6,
        /// <summary>
        /// Rus
        /// </summary>
        Rus = 7,
        /// <summary>
        /// Zho
        /// </summary>
        Zho = 8,
        /// <summary>
        /// Kor
        /// </summary>
        Kor = 9,
        /// <summary>
        /// Spa
        /// </summary>
        Spa = 10,
        /// <summary>
        /// Etc
        /// </summary>
        Etc = 11
    }
}
