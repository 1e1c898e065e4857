using System.Linq;
using System.Runtime.InteropServices;

namespace KeypadUtility.Keyboard
{
    /// <summary>
    /// Injects mouse button presses through SendInput. Every public method blocks the calling
    /// thread for one second after sending.
    /// </summary>
    public class MouseInputManager
    {
    #region // DLLImport
        #region /* from http://msdn.microsoft.com/en-us/library/ms646310(VS.85).aspx */

        private const int INPUT_MOUSE = 0;
        private const int INPUT_KEYBOARD = 1;
        private const int INPUT_HARDWARE = 2;
        private const int MOUSEEVENTF_MOVE = 0x0001;
        private const int MOUSEEVENTF_ABSOLUTE = 0x8000;
        private const int MOUSEEVENTF_LEFTDOWN = 0x0002;
        private const int MOUSEEVENTF_LEFTUP = 0x0004;
        private const int MOUSEEVENTF_RIGHTDOWN = 0x0008;
        private const int MOUSEEVENTF_RIGHTUP = 0x0010;
        private const int MOUSEEVENTF_MIDDLEDOWN = 0x0020;
        private const int MOUSEEVENTF_MIDDLEUP = 0x0040;
        private const int MOUSEEVENTF_WHEEL = 0x0800;
        private const int WHEEL_DELTA = 120;

        [StructLayout(LayoutKind.Sequential)]
        struct KEYBDINPUT
        {
            public short wVk;
            public short wScan;
            public int dwFlags;
            public int time;
            public int dwExtraInfo;
        }

        [StructLayout(LayoutKind.Sequential)]
        struct MOUSEINPUT
        {
            public int dx;
            public int dy;
            public int mouseData;
            public int dwFlags;
            public int time;
            public int dwExtraInfo;
        };

        [StructLayout(LayoutKind.Sequential)]
        struct HARDWAREINPUT
        {
            public int uMsg;
            public short wParamL;
            public short wParamH;
        };

        [DllImport("user32.dll")]
        static extern void SendInput(int nInputs, ref INPUT pInputs, int cbsize);

        /// <summary>
        /// Explicit layout overlays mi, ki and hi at one offset so a single struct can carry any
        /// input kind. The type field tells SendInput which of the three views to read.
        /// </summary>
        [StructLayout(LayoutKind.Explicit)]
        struct INPUT
        {
            [FieldOffset(0)]
            public int type;
            [FieldOffset(4)]
            public MOUSEINPUT mi;
            [FieldOffset(4)]
            public KEYBDINPUT ki;
            [FieldOffset(4)]
            public HARDWAREINPUT hi;
        };
        #endregion /* from http://msdn.microsoft.com/en-us/library/ms646310(VS.85).aspx */

        #endregion // DLLImport

        private const int VK_SHIFT = 16; //SHIFT key code        
        private const int KEYEVENTF_KEYDOWN = 0x0000; // Key down flag
        private const int KEYEVENTF_KEYUP = 0x0002; // Key up flag
        private const int KEYEVENTF_EXTENDEDKEY = 0x0001; // Key extended flag        
        [DllImport("user32.dll", EntryPoint = "MapVirtualKeyA")]
        private static extern int MapVirtualKey(int wCode, int wMapType);

        /// <summary>
        /// Zero dx and dy without MOUSEEVENTF_MOVE leave the cursor where it is, so the press lands
        /// at the current cursor position. The other five create methods follow the same pattern
        /// and differ only in dwFlags.
        /// </summary>
        INPUT createMouseLDown()
        {
            INPUT inmouse = new INPUT();
            inmouse.type = INPUT_MOUSE;
            inmouse.mi.dwFlags = MOUSEEVENTF_LEFTDOWN;
            inmouse.mi.dx = 0;
            inmouse.mi.dy = 0;
            inmouse.mi.mouseData = 0;
            inmouse.mi.dwExtraInfo = 0;
            inmouse.mi.time = 0;
            return inmouse;
        }

        INPUT createMouseLUp()
        {
            INPUT inmouse = new INPUT();
            inmouse.type = INPUT_MOUSE;
            inmouse.mi.dwFlags = MOUSEEVENTF_LEFTUP;
            inmouse.mi.dx = 0;
            inmouse.mi.dy = 0;
            inmouse.mi.mouseData = 0;
            inmouse.mi.dwExtraInfo = 0;
            inmouse.mi.time = 0;
            return inmouse;
        }


        INPUT createMouseRDown()
        {
            INPUT inmouse = new INPUT();
            inmouse.type = INPUT_MOUSE;
            inmouse.mi.dwFlags = MOUSEEVENTF_RIGHTDOWN;
            inmouse.mi.dx = 0;
            inmouse.mi.dy = 0;
            inmouse.mi.mouseData = 0;
            inmouse.mi.dwExtraInfo = 0;
            inmouse.mi.time = 0;
            return inmouse;
        }

        INPUT createMouseRUp()
        {
            INPUT inmouse = new INPUT();
            inmouse.type = INPUT_MOUSE;
            inmouse.mi.dwFlags = MOUSEEVENTF_RIGHTUP;
            inmouse.mi.dx = 0;
            inmouse.mi.dy = 0;
            inmouse.mi.mouseData = 0;
            inmouse.mi.dwExtraInfo = 0;
            inmouse.mi.time = 0;
            return inmouse;
        }

        INPUT createMouseMDown()
        {
            INPUT inmouse = new INPUT();
            inmouse.type = INPUT_MOUSE;
            inmouse.mi.dwFlags = MOUSEEVENTF_MIDDLEDOWN;
            inmouse.mi.dx = 0;
            inmouse.mi.dy = 0;
            inmouse.mi.mouseData = 0;
            inmouse.mi.dwExtraInfo = 0;
            inmouse.mi.time = 0;
            return inmouse;
        }

        INPUT createMouseMUp()
        {
            INPUT inmouse = new INPUT();
            inmouse.type = INPUT_MOUSE;
            inmouse.mi.dwFlags = MOUSEEVENTF_MIDDLEUP;
            inmouse.mi.dx = 0;
            inmouse.mi.dy = 0;
            inmouse.mi.mouseData = 0;
            inmouse.mi.dwExtraInfo = 0;
            inmouse.mi.time = 0;
            return inmouse;
        }


        #region // interface method

        public void mouseLButtonDown()
        {
            INPUT[] inp = new INPUT[1];
            inp[0] = createMouseLDown();

            executeEvent(inp);
        }

        public void mouseLButtonUp()
        {
            INPUT[] inp = new INPUT[1];
            inp[0] = createMouseLUp();

            executeEvent(inp);
        }

        /// <summary>
        /// Down and up go in a single SendInput call, so they are inserted back to back with no
        /// other input between them. The click therefore costs one second of sleep, not two.
        /// </summary>
        public void mouseLButtonClick()
        {
            INPUT[] inp = new INPUT[2];
            inp[0] = createMouseLDown();
            inp[1] = createMouseLUp();

            executeEvent(inp);
        }

        public void mouseMButtonDown()
        {
            INPUT[] inp = new INPUT[1];
            inp[0] = createMouseMDown();


            executeEvent(inp);
        }

        public void mouseMButtonUp()
        {
            INPUT[] inp = new INPUT[1];
            inp[0] = createMouseMUp();


            executeEvent(inp);
        }

        public void mouseMButtonClick()
        {
            INPUT[] inp = new INPUT[2];
            inp[0] = createMouseMDown();
            inp[1] = createMouseMUp();


            executeEvent(inp);
        }

        public void mouseRButtonDown()
        {
            INPUT[] inp = new INPUT[1];
            inp[0] = createMouseRDown();


            executeEvent(inp);
        }

        public void mouseRButtonUp()
        {
            INPUT[] inp = new INPUT[1];
            inp[0] = createMouseRUp();


            executeEvent(inp);
        }

        public void mouseRButtonClick()
        {
            INPUT[] inp = new INPUT[2];
            inp[0] = createMouseRDown();
            inp[1] = createMouseRUp();


            executeEvent(inp);
        }

        /// <summary>
        /// inp must hold at least one element, because inp[0] is passed by ref as the start of the
        /// array. cbsize is the size of one INPUT, not of the whole array.
        /// </summary>
        private void executeEvent(INPUT[] inp)
        {
            SendInput(inp.Length, ref inp[0], Marshal.SizeOf(inp[0]));
            // This blocks whichever thread called it, for a full second on every call.
            System.Threading.Thread.Sleep(1000);    // for animation
        }

        #endregion // interface method
    }
}
