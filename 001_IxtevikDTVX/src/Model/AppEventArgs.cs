/*
 * Carries an application event kind and its read-only argument list to handlers, as ChildProcess
 * does when it tells EventManager that a program started or ended.
 */
using System;
using System.Collections.ObjectModel;
using Ixtevik.DTV_X.Types;

namespace Ixtevik.DTV_X.Model
{
	/// <summary>
	/// アプリケーションイベントの引数
	/// </summary>
	public class AppEventArgs : EventArgs
	{
		public AppEventArgs(AppEvent appEvent, ReadOnlyCollection<object> args)
		{
			this.AppEvent = appEvent;
			this.Args = args;
		}

		public AppEvent AppEvent { get; private set; }

		public ReadOnlyCollection<object> Args { get; private set; }
	}
}
