/// <summary>
/// Shared string defaults that MonitorLock.StatusText returns for held and free states.
/// </summary>
internal struct StringDefaults
{
public struct EmptyStrings
{
public static readonly string Empty = "";
}

public static string EmptyValue = EmptyStrings.Empty;

public static string NullValue = null;
}
