/*
 * Holds a fixed pair of a search target type and an int trigger value, set once by the constructor
 * and read through getters. The class is Serializable, which lets AutoRecordReserveTaskCore, also
 * Serializable, carry it as a field when it is serialized.
 */
using System;

namespace Ixtevik.DTV_X.ViewModel
{
    /// <summary>
    /// 関連情報予約バックグラウンド処理用のパラメータを保持するクラスです。
    /// </summary>
    [Serializable]
    public class AutoRecordReserveTaskTargetParameter
    {

        #region インスタンス変数

        /// <summary>
        /// 関連情報予約の検索対象を表すTargetType型インスタンス変数
        /// </summary>
        private TargetType m_targetType;

        /// <summary>
        /// 関連情報予約の検索対象を表すTargetType型インスタンス変数
        /// </summary>
        public TargetType TargetType
        {
            get
            {
                // There is no setter, so this value never changes after construction.
                return m_targetType;
            }
        }

        /// <summary>
        /// 関連情報予約のタスクの発生契機を表すint値
        /// </summary>
        public int TargetValue
        {
            get
            {
                // The -1 initializer never survives construction, because the only constructor
                // always overwrites it.
                return m_targetValue;
            }
        }

        /// <summary>
        /// 関連情報予約のタスクの発生契機を表すint値
        /// </summary>
        private int m_targetValue = -1;

        #endregion

        #region コンストラクタ

        /// <summary>
        /// インスタンス変数初期化処理
        /// </summary>
        /// <param name="targetType">関連情報予約の検索対象を表すTargetType型インスタンス変数</param>
        /// <param name="targetValue">関連情報予約のタスクの発生契機を表すint値</param>
        public AutoRecordReserveTaskTargetParameter(TargetType targetType, int targetValue)
        {
            m_targetType = targetType;
            m_targetValue = targetValue;
        }

        #endregion

    }
}
