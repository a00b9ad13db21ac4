/*
 * Holds the enumerations and the delegate shared across the tool: message keys, custom commands
 * for the linked service, and the signature of the progress callback.
 */
namespace RecordManageTool
{
    /// <summary>
    /// アプリの種類(設定ファイルのVersionの4番目の数字)
    /// </summary>
    public enum AppDestination
    {
        /// <summary>
        /// Invalid is 0, the default value, so an unset AppDestination reads as Invalid; the later
        /// members count up from 1, so Honpo is 4.
        /// </summary>
        Invalid,
        Sapporo,
        Nagoya,
        Fukuoka,
        Honpo,
        FOMA,
    }

    /// <summary>
    /// ツールが表示するメッセージ
    /// </summary>
    public enum APPLICATION_DEFINED_MESSAGE
    {
        /// <summary>
        /// Each member is a key passed to GetAppDefinedMessage to get the text shown.
        /// </summary>
        DEVICE_NO_START_UP,
        DEVICE_TOO_MUCH_START_UP,
        DEVICE_TOO_MUCH_START_UP_3,
        ALREADY_RUN_DIGITALTV,
        ALREADY_LAUNCH_PXTOOL,
        CONTENT_SHARING,
        REC_INFO_DEL_FAILD_SDKERROR,
        REC_INFO_DEL_FAILD_RUN_WIRELESSTUNERTOOL,
        REC_INFO_DEL_FAILD_DETACH_WIRELESSTUNER,
        REC_INFO_DEL_FAILD_ERROR,
        REC_INFO_DEL_START_CONFIRM,
        TOOL_END_MSG,
        TOOL_MOVE_CONFIRM_MSG,
        TOOL_MOVE_CANCELED_MSG,
        TOOL_MOVE_SAME_SRC_DST,
        TOOL_MOVE_CANCEL_FAILED_MSG,
        TOOL_CLEAR_BADTABLE_CONFIRM_MSG,
        REC_INFO_DEL_ALERT_RUN_DB_MANAGE_TOOL,
        STOPDMS_FAILD_AND_CLOSE_MEDIASERVERTOOL,
    }

    /// <summary>
    /// 連携サービスへのカスタムコマンド
    /// </summary>
    public enum COLLABOSERVICE_CUSTOM_COMMAND
    {
        /// <summary>
        /// The values are fixed explicitly, so adding or reordering members does not change the
        /// numbers sent.
        /// </summary>
        DEACTIVATE_SDK = 128,
        ACTIVATE_SDK = 129,
    }

    /// <summary>
    /// 経過表示の更新(別スレッドからの呼び出しをUIスレッドへ渡す)
    /// </summary>
    public delegate void SetProgressValueDelegate(int value, bool repaint, int numerator, int denominator);
}
