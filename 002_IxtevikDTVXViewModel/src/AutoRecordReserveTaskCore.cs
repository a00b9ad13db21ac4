/*
 * Bundles the settings for one auto-record reservation task: a task type, a condition ID, an
 * execution mode, and a target parameter holding a target type and a trigger value. Each value is
 * set only by a constructor and is read through getters. TargetType and TargetValue are forwarded
 * from the held parameter object. Each of the three constructors fills a different subset of the
 * fields, so any field it skips keeps its default. Those defaults are condition ID 0, mode
 * External, and a parameter of Unknown and -1.
 */
using System;

namespace Ixtevik.DTV_X.ViewModel
{
    /// <summary>
    /// 関連情報予約関係の共通機能を保持するクラスです。
    /// </summary>
    [Serializable]
    public class AutoRecordReserveTaskCore
    {

        #region インスタンス変数
        /// <summary>
        /// 予約タスクのタイプ
        /// </summary>
        private ReserveTaskType m_reserveTaskType;

        /// <summary>
        /// 関連情報予約条件ID
        /// </summary>
        private int m_autoRecordReserveConditionId;

        /// <summary>
        /// アプリ動作モード
        /// </summary>
        private TaskExecutionMode m_taskExecutionMode = TaskExecutionMode.External;

        /// <summary>
        /// 予約タスクのタイプ
        /// </summary>
        public ReserveTaskType ReserveTaskType
        {
            get
            {
                return m_reserveTaskType;
            }
        }


        /// <summary>
        /// 関連情報予約条件ID
        /// </summary>
        public int AutoRecordReserveConditionId
        {
            get
            {
                // Stays 0 when the event-triggered constructor is used, because that overload
                // never assigns it.
                return m_autoRecordReserveConditionId;
            }
        }

        /// <summary>
        /// キーワードの検索対象
        /// </summary>
        public TargetType TargetType
        {
            get
            {
                // Forwarded from m_targetParameter. If a constructor was given null for it,
                // reading this throws NullReferenceException.
                return m_targetParameter.TargetType;
            }
        }


        /// <summary>
        /// 予約タスクの発生契機
        /// </summary>
        public int TargetValue
        {
            get
            {
                // Returns -1 when the app-triggered constructor left the default parameter in
                // place.
                return m_targetParameter.TargetValue;
            }
        }

        /// <summary>
        /// アプリ動作モード
        /// </summary>
        public TaskExecutionMode TaskExecutionMode
        {
            get
            {
                // Stays External unless a constructor that takes a mode overwrote the field
                // initializer.
                return m_taskExecutionMode;
            }
        }
        #endregion

        /// <summary>
        /// キーワード予約バックグラウンド処理用のパラメータクラスです。
        /// </summary>
        private AutoRecordReserveTaskTargetParameter m_targetParameter = new AutoRecordReserveTaskTargetParameter(TargetType.Unknown, -1);


        #region メソッド

        /// <summary>
        /// 初期化を行います。(タスクの発生契機 : app)
        /// </summary>
        /// <param name="reserveTaskType">予約タスクのタイプ</param>
        /// <param name="autoRecordReserveConditionId">関連情報予約条件ID</param>

        public AutoRecordReserveTaskCore(ReserveTaskType reserveTaskType, int autoRecordReserveConditionId, TaskExecutionMode mode)
        {
            // m_targetParameter keeps its initializer here, so TargetType reads Unknown and
            // TargetValue reads -1.
            m_reserveTaskType = reserveTaskType;
            m_autoRecordReserveConditionId = autoRecordReserveConditionId;
            m_taskExecutionMode = mode;
        }

        /// <summary>
        /// 初期化を行います。(タスクの発生契機 : event)
        /// </summary>
        /// <param name="reserveTaskType">予約タスクのタイプ</param>
        /// <param name="targetParameter">キーワード予約バックグラウンド処理用のパラメータクラス</param>
        public AutoRecordReserveTaskCore(ReserveTaskType reserveTaskType, AutoRecordReserveTaskTargetParameter targetParameter)
        {
            // The condition ID stays 0 and the mode stays External, because this overload sets
            // neither.
            m_reserveTaskType = reserveTaskType;
            m_targetParameter = targetParameter;
        }

        /// <summary>
        /// 初期化を行います。(タスクの発生契機 : app、event)
        /// </summary>
        /// <param name="reserveTaskType">予約タスクのタイプ</param>
        /// <param name="autoRecordReserveConditionId">関連情報予約条件ID</param>
        /// <param name="targetParameter">キーワード予約バックグラウンド処理用のパラメータクラス</param>

        public AutoRecordReserveTaskCore(ReserveTaskType reserveTaskType, int autoRecordReserveConditionId, TaskExecutionMode mode, AutoRecordReserveTaskTargetParameter targetParameter)
        {
            m_reserveTaskType = reserveTaskType;
            m_autoRecordReserveConditionId = autoRecordReserveConditionId;
            m_taskExecutionMode = mode;
            // The caller's parameter instance is held by reference, not copied. The shown class
            // exposes only getters for it.
            m_targetParameter = targetParameter;
        }
        #endregion

    }

}
