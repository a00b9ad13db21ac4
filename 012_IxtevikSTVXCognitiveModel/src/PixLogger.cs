/*
 * Implements IPixLogger by sending each message to the AppTrace tracer and, when a LogListModel
 * was supplied, also appending an entry to that list tagged with its level, category and the
 * calling class and method. All five methods follow the same steps and differ only in the level
 * tag and the AppTrace call. The calling site is read from the stack two frames above the logging
 * method.
 */
using Ixtevik.Common;
using Ixtevik.Tracer;
using System.Diagnostics;

namespace Ixtevik.STVXCognitive.Model
{
    /// <summary>
    /// UI表示にメッセージを送信するロガー
    /// </summary>
    public class PixLogger : IPixLogger
    {
        /// <summary>
        /// May be null; then messages go to AppTrace alone.
        /// </summary>
        private LogListModel _logModel;

        /// <summary>
        /// コンストラクタ
        /// </summary>
        /// <param name="logModel"></param>
        public PixLogger(LogListModel logModel)
        {
            _logModel = logModel;
        }

        #region IPixLogger メンバ
        /// <summary>
        /// Debug情報の出力
        /// </summary>
        /// <param name="message"></param>
        /// <param name="category"></param>
        public void Debug(string message, string category)
        {
            // Traced before the null check, so the tracer gets the message even without a list.
            AppTrace.Debug(message, category);
            if (_logModel != null)
            {
                // Frame 0 is this method and frame 1 its direct caller, so frame 2 is the caller's
                // caller; the recorded class and method are that of the code one level above
                // whatever called Debug.
                StackFrame stackFrame = new StackFrame(2);
                var methodName = stackFrame.GetMethod().Name;
                var className = stackFrame.GetMethod().ReflectedType.Name;
                // For example Debug("started", "Boot") produces "[DEBUG]\tBoot: started". AddLog
                // drops the entry when the list is disabled and otherwise adds it after this call
                // returns.
                _logModel.AddLog(string.Format("[DEBUG]\t{0}: {1}", category, message), className, methodName);

                AppTrace.Debug(message, category);
            }
        }

        /// <summary>
        /// 通常情報の出力
        /// </summary>
        /// <param name="message"></param>
        /// <param name="category"></param>
        public void Info(string message, string category)
        {
            // Same steps as Debug with the INFO tag.
            AppTrace.Info(message, category);
            if (_logModel != null)
            {
                StackFrame stackFrame = new StackFrame(2);
                var methodName = stackFrame.GetMethod().Name;
                var className = stackFrame.GetMethod().ReflectedType.Name;
                // Produces "[INFO]\tcategory: message" attributed to the frame read two levels up.
                _logModel.AddLog(string.Format("[INFO]\t{0}: {1}", category, message), className, methodName);

                AppTrace.Info(message, category);
            }
        }

        /// <summary>
        /// Error情報の出力
        /// </summary>
        /// <param name="message"></param>
        /// <param name="category"></param>
        public void Error(string message, string category)
        {
            // Same steps as Debug with the ERROR tag.
            AppTrace.Error(message, category);
            if (_logModel != null)
            {
                StackFrame stackFrame = new StackFrame(2);
                var methodName = stackFrame.GetMethod().Name;
                var className = stackFrame.GetMethod().ReflectedType.Name;
                // The entry is queued asynchronously, so it may appear in the list after this
                // method has returned.
                _logModel.AddLog(string.Format("[ERROR]\t{0}: {1}", category, message), className, methodName);
                AppTrace.Error(message, category);
            }
        }

        /// <summary>
        /// Warn情報の出力
        /// </summary>
        /// <param name="message"></param>
        /// <param name="category"></param>
        public void Warn(string message, string category)
        {
            // Same steps as Debug with the WARN tag.
            AppTrace.Warn(message, category);
            if (_logModel != null)
            {
                StackFrame stackFrame = new StackFrame(2);
                var methodName = stackFrame.GetMethod().Name;
                var className = stackFrame.GetMethod().ReflectedType.Name;
                // Produces "[WARN]\tcategory: message" attributed to the frame read two levels up.
                _logModel.AddLog(string.Format("[WARN]\t{0}: {1}", category, message), className, methodName);

                AppTrace.Warn(message, category);
            }
        }

        /// <summary>
        /// Fatal情報の出力
        /// </summary>
        /// <param name="message"></param>
        /// <param name="category"></param>
        public void Fatal(string message, string category)
        {
            // Same steps as Debug with the FATAL tag.
            AppTrace.Fatal(message, category);
            if (_logModel != null)
            {
                StackFrame stackFrame = new StackFrame(2);
                var methodName = stackFrame.GetMethod().Name;
                var className = stackFrame.GetMethod().ReflectedType.Name;
                // The level tag is the only visible marker of severity in the list entry.
                _logModel.AddLog(string.Format("[FATAL]\t{0}: {1}", category, message), className, methodName);

                AppTrace.Fatal(message, category);
            }
        }
        #endregion

    }
}
