/*
 * P/Invoke declarations for user32, kernel32 and winmm, together with the constants, flag enums
 * and structs they exchange. Each struct is sequential, so its field order and field types must
 * stay as they are to match the native memory layout. Callers fill size fields before calling and
 * read results through ref or out parameters.
 */
namespace KeypadUtility.Common {
    using System;
    using System.Runtime.InteropServices;
    using System.Text;

    /// <summary>
    /// Windows API 宣言クラス
    /// </summary>
    public static class Win32API {

        #region Constants

        /// <summary>
        /// Library names shared by the DllImport attributes below.
        /// </summary>
        private const string DLL_USER32 = "user32.dll";
        private const string DLL_KERNEL32 = "kernel32.dll";
        private const string DLL_WINMM = "winmm.dll";

        /// <summary>
        /// Used as nIndex with GetWindowLong and SetWindowLong to read or replace a window's
        /// extended style bits.
        /// </summary>
        public const int GWL_EXSTYLE = -20;
        /// <summary>
        /// With this bit set, clicking the window does not make it the foreground window.
        /// </summary>
        public const int WS_EX_NOACTIVATE = 0x08000000;

        /// <summary>
        /// ShowWindow commands: the window is minimized, or shown at its previous size, while the
        /// active window stays active.
        /// </summary>
        public const int SW_SHOWMINNOACTIVE = 7;
        public const int SW_SHOWNOACTIVATE = 4;

        #endregion

        #region Enum

        /// <summary>
        /// PlaySound のフラグ
        /// </summary>
        [Flags]
        public enum PlaySoundFlags : uint {
            /// <summary>
            /// SND_ASYNC returns immediately while the sound plays. SND_NODEFAULT plays no system
            /// default sound when the file is not found.
            /// </summary>
            SND_ASYNC = 0x0001,
            SND_NODEFAULT = 0x0002,
            /// <summary>
            /// SND_NOSTOP does not interrupt a sound that is already playing, and SND_FILENAME
            /// treats pszSound as a file path.
            /// </summary>
            SND_NOSTOP = 0x0010,
            SND_FILENAME = 0x00020000,
        }

        /// <summary>
        /// ディスプレイデバイスの状態フラグ
        /// </summary>
        [Flags]
        public enum DisplayDeviceStateFlags : int {
            /// <summary>
            /// Set on devices that are part of the desktop; test it on StateFlags to skip devices
            /// that are not in use.
            /// </summary>
            AttachedToDesktop = 0x1,
        }

        #endregion

        #region Structs

        /// <summary>
        /// マウス入力情報(32bit レイアウト)
        /// </summary>
        [StructLayout(LayoutKind.Sequential)]
        public struct MOUSEINPUT {
            /// <summary>
            /// Offsets or coordinates of the mouse event; dwFlags says how they and mouseData are
            /// read.
            /// </summary>
            public int dx;
            public int dy;
            public uint mouseData;
            public uint dwFlags;
            public uint time;
            public int dwExtraInfo;
        }

        /// <summary>
        /// 入力情報(type の後にマウス入力)
        /// </summary>
        [StructLayout(LayoutKind.Sequential)]
        public struct INPUT {
            /// <summary>
            /// Input kind, placed before mi, as the native INPUT layout requires.
            /// </summary>
            public uint type;
            public MOUSEINPUT mi;
        }

        /// <summary>
        /// ディスプレイデバイス情報
        /// </summary>
        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
        public struct DISPLAY_DEVICE {
            /// <summary>
            /// Must be set to the marshalled size of this struct before calling EnumDisplayDevices.
            /// </summary>
            public int cb;
            /// <summary>
            /// ByValTStr with SizeConst keeps the string as a fixed inline array of that many
            /// UTF-16 characters, as CharSet is Unicode; longer text is cut off.
            /// </summary>
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 32)]
            public string DeviceName;
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 128)]
            public string DeviceString;
            public DisplayDeviceStateFlags StateFlags;
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 128)]
            public string DeviceID;
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 128)]
            public string DeviceKey;
        }

        /// <summary>
        /// ディスプレイ設定情報
        /// </summary>
        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
        public struct DEVMODE {
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 32)]
            public string dmDeviceName;
            public short dmSpecVersion;
            public short dmDriverVersion;
            /// <summary>
            /// dmSize must hold the marshalled size of DEVMODE before calling EnumDisplaySettings.
            /// </summary>
            public short dmSize;
            public short dmDriverExtra;
            public int dmFields;
            /// <summary>
            /// These four fields are the display variant of the native union that printers use for
            /// paper settings.
            /// </summary>
            public int dmPositionX;
            public int dmPositionY;
            public int dmDisplayOrientation;
            public int dmDisplayFixedOutput;
            public short dmColor;
            public short dmDuplex;
            public short dmYResolution;
            public short dmTTOption;
            public short dmCollate;
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 32)]
            public string dmFormName;
            public short dmLogPixels;
            public int dmBitsPerPel;
            /// <summary>
            /// Resolution in pixels of the mode that EnumDisplaySettings returns.
            /// </summary>
            public int dmPelsWidth;
            public int dmPelsHeight;
            public int dmDisplayFlags;
            public int dmDisplayFrequency;
            public int dmICMMethod;
            public int dmICMIntent;
            public int dmMediaType;
            public int dmDitherType;
            public int dmReserved1;
            public int dmReserved2;
            public int dmPanningWidth;
            public int dmPanningHeight;
        }

        /// <summary>
        /// ウィンドウ矩形
        /// </summary>
        [StructLayout(LayoutKind.Sequential)]
        public struct RECT {
            /// <summary>
            /// Edges in screen coordinates, as GetWindowRect fills them; width is right minus left.
            /// </summary>
            public int left;
            public int top;
            public int right;
            public int bottom;
        }

        #endregion

        #region user32

        /// <summary>
        /// cbSize is the size of one INPUT; the return value counts the events inserted.
        /// </summary>
        [DllImport(DLL_USER32)]
        public static extern uint SendInput(uint nInputs, ref INPUT pInputs, int cbSize);

        [DllImport(DLL_USER32)]
        public static extern IntPtr GetForegroundWindow();

        [DllImport(DLL_USER32)]
        [return: MarshalAs(UnmanagedType.Bool)]
        public static extern bool SetForegroundWindow(IntPtr hWnd);

        [DllImport(DLL_USER32)]
        public static extern int GetWindowLong(IntPtr hWnd, int nIndex);

        [DllImport(DLL_USER32)]
        public static extern int SetWindowLong(IntPtr hWnd, int nIndex, int dwNewLong);

        [DllImport(DLL_USER32)]
        [return: MarshalAs(UnmanagedType.Bool)]
        public static extern bool PostMessage(IntPtr hWnd, int msg, IntPtr wParam, IntPtr lParam);

        /// <summary>
        /// iDevNum counts up from 0, and the call returns false once there is no device at that
        /// index.
        /// </summary>
        [DllImport(DLL_USER32, CharSet = CharSet.Unicode)]
        [return: MarshalAs(UnmanagedType.Bool)]
        public static extern bool EnumDisplayDevices(string lpDevice, uint iDevNum, ref DISPLAY_DEVICE lpDisplayDevice, uint dwFlags);

        /// <summary>
        /// modeNum chooses the mode to read, and -1 asks for the current settings.
        /// </summary>
        [DllImport(DLL_USER32, CharSet = CharSet.Unicode)]
        [return: MarshalAs(UnmanagedType.Bool)]
        public static extern bool EnumDisplaySettings(string deviceName, int modeNum, ref DEVMODE devMode);

        [DllImport(DLL_USER32)]
        [return: MarshalAs(UnmanagedType.Bool)]
        public static extern bool ShowWindow(IntPtr hWnd, int nCmdShow);

        [DllImport(DLL_USER32)]
        [return: MarshalAs(UnmanagedType.Bool)]
        public static extern bool GetWindowRect(IntPtr hWnd, out RECT lpRect);

        #endregion

        #region kernel32

        /// <summary>
        /// nSize is the capacity of lpReturnedString in characters; the return value counts the
        /// characters copied.
        /// </summary>
        [DllImport(DLL_KERNEL32, CharSet = CharSet.Unicode)]
        public static extern uint GetPrivateProfileString(string lpAppName, string lpKeyName, string lpDefault,
                                                          StringBuilder lpReturnedString, uint nSize, string lpFileName);

        [DllImport(DLL_KERNEL32, CharSet = CharSet.Unicode)]
        [return: MarshalAs(UnmanagedType.Bool)]
        public static extern bool WritePrivateProfileString(string lpAppName, string lpKeyName, string lpString, string lpFileName);

        #endregion

        #region winmm

        /// <summary>
        /// Plays the sound named by pszSound as the flags direct; hmod is unused for file sounds.
        /// </summary>
        [DllImport(DLL_WINMM, CharSet = CharSet.Unicode)]
        [return: MarshalAs(UnmanagedType.Bool)]
        public static extern bool PlaySound(string pszSound, IntPtr hmod, PlaySoundFlags fdwSound);

        #endregion
    }
}
