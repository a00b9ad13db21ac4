/*
 * Adapts the static AppTrace logging calls to the IPixLogger interface through one shared
 * instance, so code that expects a logger object can still log through AppTrace. Each of the five
 * level methods passes its message and category unchanged to the AppTrace method of the same name.
 */
using Ixtevik.Common;
using Ixtevik.Tracer;

namespace Ixtevik.DTV_X.ViewModel
{
    /// <summary>
    /// AppTrace をより汎用的に使うためにラップする
    /// PixSystem 移植にあたり、PixSystem/AppTrace が持つメソッドと異なる場合に使う
    /// </summary>
    public class AppTraceWrapper : IPixLogger
    {
        private static readonly AppTraceWrapper m_instance = new AppTraceWrapper();

        public static AppTraceWrapper Instance
        {
            get { return m_instance; }
        }

        /// <summary>
        /// Private, so Instance is the only way to get this logger.
        /// </summary>
        private AppTraceWrapper()
        {
        }

        public void Debug(string message, string category)
        {
            AppTrace.Debug(message, category);
        }

        public void Info(string message, string category)
        {
            AppTrace.Info(message, category);
        }

        public void Error(string message, string category)
        {
            AppTrace.Error(message, category);
        }

        public void Warn(string message, string category)
        {
            AppTrace.Warn(message, category);
        }

        public void Fatal(string message, string category)
        {
            AppTrace.Fatal(message, category);
        }
    }
}
