// Stands in for the maker's MVVM toolkit (Ixtevik.MvvmToolkit): runs view-model work on the UI thread.
using System;
using System.Windows.Threading;

namespace Ixtevik.MvvmToolkit
{
    /// <summary>
    /// Runs actions on the UI thread's dispatcher, which the program's start hands over
    /// </summary>
    public static class DispatcherHelper
    {
        /// <summary>
        /// Dispatcher of the UI thread (set at start; without one, actions run on the calling thread)
        /// </summary>
        public static Dispatcher UIDispatcher { get; set; }

        /// <summary>
        /// Runs the action on the UI thread and returns when it has run
        /// </summary>
        public static void Run(Action action)
        {
            Dispatcher dispatcher = UIDispatcher;
            if (dispatcher == null || dispatcher.CheckAccess())
            {
                action();
            }
            else
            {
                dispatcher.Invoke(DispatcherPriority.Normal, action);
            }
        }
    }
}
