/*
 * Carries an editor event id and its read-only arguments; PostEditorEvent shares one instance
 * across all handlers, so holders must not assume exclusive use.
 */
using System;
using System.Collections.ObjectModel;

namespace Ixtevik.DigitalTV {
    public sealed class EditorEventArgs:EventArgs {
	public EditorEventArgs( EditorEvent eventId, ReadOnlyCollection<Object> args ) {
	    eventId__ = eventId;
	    args__    = args;
	}

	public EditorEvent EditorEvent {
	    get {
		return eventId__;
	    }
	}

	public ReadOnlyCollection<Object> Args {
	    get {
		return args__;
	    }
	}

	// Data members.
	private EditorEvent eventId__;
	private ReadOnlyCollection<Object> args__;
    }
}
