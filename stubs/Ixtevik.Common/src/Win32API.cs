// Stands in for the maker's common library (Ixtevik.Common), which is not in this tree:
// its Win32 declarations (kernel32's last error and the system error codes the view models test; the user32
// calls, window messages and structures the TV program's views use).
using System;
using System.Runtime.InteropServices;

namespace Ixtevik.Common.Win32API
{
    public static partial class Win32API
    {
        /// <summary>The calling thread's last Win32 error, as set by the last P/Invoke that asked for it.</summary>
        public static uint GetLastError()
        {
            return (uint)Marshal.GetLastWin32Error();
        }

        public const int WM_QUERYENDSESSION = 0x0011;
        public const int WM_ENDSESSION = 0x0016;
        public const int WM_KEYDOWN = 0x0100;
        public const int WM_SYSKEYDOWN = 0x0104;
        public const int WM_SYSCOMMAND = 0x0112;
        public const int WM_SIZING = 0x0214;
        public const int WM_MOVING = 0x0216;
        public const int WM_POWERBROADCAST = 0x0218;
        public const int WM_DEVICECHANGE = 0x0219;
        public const int WM_EXITSIZEMOVE = 0x0232;

        public const int SC_MAXIMIZE = 0xF030;
        public const int VK_F4 = 0x73;
        public const int GWL_STYLE = -16;
        public const int WS_SYSMENU = 0x00080000;
        public const uint FLASHW_ALL = 3;

        /// <summary>Power setting of the console display's state (on, off, dimmed).</summary>
        public static readonly Guid GUID_CONSOLE_DISPLAY_STATE = new Guid("6FE69556-704A-47A0-8F24-C28D936FDA47");

        /// <summary>GetSystemMetrics indexes.</summary>
        public enum SystemMetric
        {
            SM_CYCAPTION = 4,
            SM_CXSIZEFRAME = 32,
            SM_CYSIZEFRAME = 33,
            SM_CXPADDEDBORDER = 92,
        }

        /// <summary>Flags of RegisterDeviceNotification.</summary>
        public enum DEVICE_NOTIFY
        {
            DEVICE_NOTIFY_WINDOW_HANDLE = 0,
            DEVICE_NOTIFY_SERVICE_HANDLE = 1,
        }

        /// <summary>WM_DEVICECHANGE events (wParam), and the device types of their DEV_BROADCAST_HDR.</summary>
        public struct DBT
        {
            public const int DBT_DEVICEARRIVAL = 0x8000;
            public const int DBT_DEVICEREMOVECOMPLETE = 0x8004;

            public enum DBT_DEVICETYPE : uint
            {
                DBT_DEVTYP_OEM = 0,
                DBT_DEVTYP_VOLUME = 2,
                DBT_DEVTYP_PORT = 3,
                DBT_DEVTYP_DEVICEINTERFACE = 5,
                DBT_DEVTYP_HANDLE = 6,
            }

            private readonly int value_;

            private DBT(int value)
            {
                value_ = value;
            }

            public static explicit operator DBT(long value)
            {
                return new DBT((int)value);
            }

            public static implicit operator int(DBT dbt)
            {
                return dbt.value_;
            }
        }

        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
        public struct DEV_BROADCAST_DEVICEINTERFACE
        {
            public int dbcc_size;
            public uint dbcc_devicetype;
            public uint dbcc_reserved;
            public Guid dbcc_classguid;
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 255)]
            public string dbcc_name;
        }

        [StructLayout(LayoutKind.Sequential, Pack = 4)]
        public struct POWERBROADCAST_SETTING
        {
            public Guid PowerSetting;
            public uint DataLength;
            public int Data;
        }

        [StructLayout(LayoutKind.Sequential)]
        public struct RECT
        {
            public int Left;
            public int Top;
            public int Right;
            public int Bottom;
        }

        [StructLayout(LayoutKind.Sequential)]
        public struct FLASHWINFO
        {
            public uint cbSize;
            public IntPtr hwnd;
            public uint dwFlags;
            public uint uCount;
            public uint dwTimeout;
        }

        [DllImport("user32.dll")]
        public static extern int GetSystemMetrics(int nIndex);

        [DllImport("user32.dll")]
        public static extern uint GetDoubleClickTime();

        [DllImport("user32.dll")]
        [return: MarshalAs(UnmanagedType.Bool)]
        public static extern bool GetCursorPos(out System.Drawing.Point lpPoint);

        [DllImport("user32.dll", CharSet = CharSet.Unicode)]
        public static extern IntPtr SendMessage(IntPtr hWnd, uint Msg, IntPtr wParam, IntPtr lParam);

        [DllImport("user32.dll", SetLastError = true)]
        public static extern int GetWindowLong(IntPtr hWnd, int nIndex);

        [DllImport("user32.dll", SetLastError = true)]
        public static extern int SetWindowLong(IntPtr hWnd, int nIndex, int dwNewLong);

        [DllImport("user32.dll")]
        [return: MarshalAs(UnmanagedType.Bool)]
        public static extern bool FlashWindowEx(ref FLASHWINFO pwfi);

        [DllImport("user32.dll", CharSet = CharSet.Unicode, SetLastError = true)]
        public static extern IntPtr RegisterDeviceNotification(IntPtr hRecipient, IntPtr NotificationFilter, int Flags);

        [DllImport("user32.dll", SetLastError = true)]
        public static extern IntPtr RegisterPowerSettingNotification(IntPtr hRecipient, ref Guid PowerSettingGuid, int Flags);

        [DllImport("user32.dll", CharSet = CharSet.Unicode, SetLastError = true)]
        [return: MarshalAs(UnmanagedType.Bool)]
        public static extern bool ShutdownBlockReasonCreate(IntPtr hWnd, string pwszReason);

        [DllImport("user32.dll", SetLastError = true)]
        [return: MarshalAs(UnmanagedType.Bool)]
        public static extern bool ShutdownBlockReasonDestroy(IntPtr hWnd);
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
