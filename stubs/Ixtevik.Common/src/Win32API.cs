// Stands in for the maker's common library (Ixtevik.Common), which is not in this tree:
// its Win32 declarations (kernel32's last error and the system error codes the view models test).
using System.Runtime.InteropServices;

namespace Ixtevik.Common.Win32API
{
    public static class Win32API
    {
        /// <summary>The calling thread's last Win32 error, as set by the last P/Invoke that asked for it.</summary>
        public static uint GetLastError()
        {
            return (uint)Marshal.GetLastWin32Error();
        }
    }

    /// <summary>Win32 system error codes (winerror.h).</summary>
    public enum SystemErrorCode : uint
    {
        ERROR_FILE_NOT_FOUND = 2,
        ERROR_PATH_NOT_FOUND = 3,
        ERROR_TOO_MANY_OPEN_FILES = 4,
        ERROR_ACCESS_DENIED = 5,
        ERROR_INVALID_DRIVE = 15,
        ERROR_SHARING_VIOLATION = 32,
        ERROR_LOCK_VIOLATION = 33,
        ERROR_HANDLE_DISK_FULL = 39,
        ERROR_FILE_EXISTS = 80,
        ERROR_DISK_FULL = 112,
        ERROR_REQUEST_ABORTED = 1235,
    }
}
