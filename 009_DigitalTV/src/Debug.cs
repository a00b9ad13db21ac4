using System;

/// <summary>
/// Log of the editor bridge.
/// </summary>
internal static class Debug {
	public static void LogError( String message, String category ) {
	    System.Diagnostics.Trace.WriteLine( "[" + category + "] " + message );
	}
}
