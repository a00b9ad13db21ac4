namespace Ixtevik.DTV_X.Types
{
    /// <summary>再生倍速率種別</summary>
    public enum PlayRateType
    {
        /// <summary>通常再生(倍速率1倍)</summary>
        Normal = 0,
        /// <summary>0.8倍速再生</summary>
        Comfortable,
        /// <summary>1.2倍速再生</summary>
        Rapid_12,
        /// <summary>1.5倍速再生</summary>
        Rapid_15,

        /// <summary>2倍速再生</summary>
        Rapid_20,

        /// <summary>2倍速巻き戻し</summary>
        Rewind_2,
        /// <summary>10倍速巻き戻し</summary>
        Rewind_10,
        /// <summary>60倍速巻き戻し</summary>
        Rewind_60,
        /// <summary>120倍速巻き戻し</summary>
        Rewind_120,

        /// <summary>2倍速早送り</summary>
        FastForward_2,
        /// <summary>10倍速早送り</summary>
        FastForward_10,
        /// <summary>60倍速早送り</summary>
        FastForward_60,
        /// <summary>120倍速早送り</summary>
        FastForward_120,
        /// <summary>無効な倍速率</summary>
        InvalidRate,

        /// <summary>3倍速再生</summary>
        Rapid_30,
        /// <summary>4倍速再生</summary>
        Rapid_40,
        /// <summary>8倍速早送り</summary>
        FastForward_8,
        /// <summary>12倍速早送り</summary>
        FastForward_12,
        /// <summary>13.3倍速早送り</summary>
        FastForward_13_3,
        /// <summary>16倍速早送り</summary>
        FastForward_16,
        /// <summary>0.5倍速巻き戻し</summary>
        Rewind_0_5,
        /// <summary>0.8倍速巻き戻し</summary>
        Rewind_0_8,
        /// <summary>1.5倍速巻き戻し</summary>
        Rewind_1_5,
    }
}
