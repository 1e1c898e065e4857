/*
 * Wraps a native virtual key DLL for the rest of the app. InitVirtualKey has to run first: each
 * wrapper that returns bool does nothing and returns false until then, and EndVirtualKey puts them
 * back in that state. Managed callbacks are turned into function pointers for the DLL. Their
 * delegates are held by GCHandles in two dictionaries keyed by client info, and EndVirtualKey
 * frees those handles. Callback payloads arrive as fixed-field structs that ButtonStateToList and
 * InputToList flatten into arrays, and SetDisplayInfo packs WPF sizes and points into the integer
 * DISPLAYINFO layout.
 */
using KeypadUtility.Keyboard;
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using System.Windows;

namespace KeypadUtility.Common
{
    // =========================================
    // 仮想キーのdllを使用したクラスです。
    // =========================================
    static class VirtualKeyManager
    {

        /// <summary>
        /// Every import uses the Cdecl calling convention, so each native export has to be declared
        /// the same way for arguments to be passed and cleaned up correctly.
        /// </summary>
        [DllImport(DLL_NAME, CallingConvention = CallingConvention.Cdecl)]
        static extern void InitDll();

        [DllImport(DLL_NAME, CallingConvention = CallingConvention.Cdecl)]
        static extern void EndDll();

        /// <summary>
        /// CharSet.Unicode makes any string fields in the passed structs marshal as UTF-16.
        /// </summary>
        [DllImport(DLL_NAME, CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Unicode)]
        static extern void SetShortcutButtonInfo(Keyboard.KeyViewModel.BTNCTRLINFO info);

        [DllImport(DLL_NAME, CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Unicode)]
        static extern void SetMouseButtonInfo(Keyboard.KeyViewModel.BTNCTRLINFO info);

        [DllImport(DLL_NAME, CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Unicode)]
        static extern void SetWindowInfo(Keyboard.KeyViewModel.CLIENTINFO info, IntPtr callbackPtr);

        [DllImport(DLL_NAME, CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Unicode)]
        static extern void SetButtonCallback(IntPtr callbackPtr);

        /// <summary>
        /// This raw import is public and shares its name with the managed wrapper below; calling it
        /// directly skips both the wrapper's delegate handling and the initialization check.
        /// </summary>
        [DllImport(DLL_NAME, CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Unicode)]
        public static extern void SetWindowVisibility(IntPtr callbackPtr);

        [DllImport(DLL_NAME, CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Unicode)]
        static extern void SetWindowShowStateInfo(int type, bool state);

        [DllImport(DLL_NAME, CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Unicode)]
        public static extern void SetPenTriggerMode(bool mode);

        /// <summary>
        /// Public raw imports like this one are called without the _initialized check that the
        /// bool-returning wrappers apply.
        /// </summary>
        [DllImport(DLL_NAME, CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Unicode)]
        public static extern void SetSendInputMode(Win32API.INPUT input);

        [DllImport(DLL_NAME, CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Unicode)]
        public static extern void UpdateDisplayInfo(DISPLAYINFO displayInfo);

        const string DLL_NAME = @"VirtualKeyLibrary.dll";
        /// <summary>
        /// Only InitVirtualKey sets this and only EndVirtualKey clears it; every bool-returning
        /// wrapper reads it as a gate and returns it.
        /// </summary>
        static bool _initialized = false;

        /// <summary>
        /// Holds one GCHandle per client info so that each registered WindowCallback delegate stays
        /// reachable while the DLL holds its function pointer; registering the same key again frees
        /// and replaces the old handle.
        /// </summary>
        static Dictionary<Keyboard.KeyViewModel.CLIENTINFO, GCHandle> _callbackList = new Dictionary<Keyboard.KeyViewModel.CLIENTINFO, GCHandle>();
        // ボタンのコールバックは状態取得のコールバックと同じ情報でも別に保持する
        static Dictionary<Keyboard.KeyViewModel.CLIENTINFO, GCHandle> _buttonCallbackList = new Dictionary<Keyboard.KeyViewModel.CLIENTINFO, GCHandle>();

        /// <summary>このクラスを初期化します。</summary>
        public static void InitVirtualKey()
        {
            // The flag is set after InitDll, so it becomes true only if the native call returned
            // without throwing.
            InitDll();
            _initialized = true;
        }

        /// <summary>このクラスの終了処理を行います。</summary>
        public static void EndVirtualKey()
        {
            // The flag is cleared before anything else, so from here on the Set* wrappers skip
            // their native calls and return false.
            _initialized = false;
            foreach (KeyValuePair<Keyboard.KeyViewModel.CLIENTINFO, GCHandle> kvp in _callbackList)
            {
                // Freeing a handle lets the garbage collector reclaim the delegate, which
                // invalidates the function pointer passed for it; both dictionaries are emptied
                // before EndDll runs.
                kvp.Value.Free();
            }
            _callbackList.Clear();
            foreach (KeyValuePair<Keyboard.KeyViewModel.CLIENTINFO, GCHandle> kvp in _buttonCallbackList)
            {
                kvp.Value.Free();
            }
            _buttonCallbackList.Clear();

            // Any exception from EndDll is swallowed, so shutdown finishes even if the native call
            // fails, for example with a DllNotFoundException when the DLL cannot be loaded.
            try
            {
                EndDll();
            }
            catch
            {

            }
        }

        /// <summary>ボタンのショートカットを返します。</summary>
        /// <param name="info">情報</param>
        /// <returns>初期化されているかどうか</returns>
        public static bool SetShortcutButton(Keyboard.KeyViewModel.BTNCTRLINFO info)
        {
            if (_initialized)
            {
                // Every hyphen is stripped from value before it is sent; for example "A-B-C"
                // becomes "ABC", and a value with no hyphen passes through unchanged.
                info.value = info.value.Replace("-", "");
                SetShortcutButtonInfo(info);
            }
            // A false result tells the caller that nothing reached the DLL.
            return _initialized;
        }

        /// <summary>マウスボタンを返します。</summary>
        /// <param name="info">情報</param>
        /// <returns>初期化されているかどうか</returns>
        public static bool SetMouseButton(Keyboard.KeyViewModel.BTNCTRLINFO info)
        {
            if (_initialized)
            {
                SetMouseButtonInfo(info);
            }
            return _initialized;
        }

        /// <summary>状態取得の情報を返します。</summary>
        /// <param name="info">情報</param>
        /// <param name="callback">コールバック関数</param>
        /// <returns>初期化されているかどうか</returns>
        public static bool SetWindowInfo(Keyboard.KeyViewModel.CLIENTINFO info, WindowCallback callback)
        {
            if (_initialized)
            {
                // An existing registration for the same key is freed and removed first, so Add
                // below cannot throw on a duplicate key.
                if (_callbackList.ContainsKey(info))
                {
                    _callbackList[info].Free();
                    _callbackList.Remove(info);
                }

                // The pointer stays valid only while the delegate is alive, which the GCHandle
                // allocated next ensures.
                IntPtr ptr = Marshal.GetFunctionPointerForDelegate(callback);

                // Aimなどでは指定しているのに、Clean生成タイミングで、存在しない場所を指定してしまい、例外が発生している問題への対応
                // GCで変に消されないようにgchにstaticでもたせておく。かつ、消す
                var gch = GCHandle.Alloc(callback);
                _callbackList.Add(info, gch);

                // Overload resolution picks the extern with an IntPtr second parameter, so this is
                // the native call and not a recursive call to this method.
                SetWindowInfo(info, ptr);
            }
            return _initialized;
        }

        /// <summary>ボタンのコールバックを返します。</summary>
        /// <param name="info">情報</param>
        /// <param name="callback">コールバック関数</param>
        /// <returns>初期化されているかどうか</returns>
        public static bool SetButtonCallback(Keyboard.KeyViewModel.CLIENTINFO info, ButtonCallback callback)
        {
            if (_initialized)
            {
                if (_buttonCallbackList.ContainsKey(info))
                {
                    _buttonCallbackList[info].Free();
                    _buttonCallbackList.Remove(info);
                }

                IntPtr ptr = Marshal.GetFunctionPointerForDelegate(callback);
                var gch = GCHandle.Alloc(callback);
                // The info argument only keys the dictionary here; the native call below receives
                // just the pointer.
                _buttonCallbackList.Add(info, gch);

                // Binds to the extern SetButtonCallback(IntPtr) overload, not back to this method.
                SetButtonCallback(ptr);
            }
            return _initialized;
        }

        /// <summary>表示状態のコールバックを返します。</summary>
        /// <param name="callback">コールバック関数</param>
        public static void SetWindowVisibility(WindowVisibilityCallback callback)
        {
            // Unlike the other wrappers, this one runs whether or not InitVirtualKey has been
            // called.
            IntPtr ptr = Marshal.GetFunctionPointerForDelegate(callback);
            var gch = GCHandle.Alloc(callback);

            // Binds to the public extern SetWindowVisibility(IntPtr) overload.
            SetWindowVisibility(ptr);
        }

        /// <summary>タスク内のウィンドウ表示状態を設定します。</summary>
        /// <param name="type">クライアントの種類</param>
        /// <param name="state">表示状態</param>
        /// <returns>初期化されているかどうか</returns>
        public static bool SetWindowShowState(Common.Const.ClientType type, bool state)
        {
            if (_initialized)
            {
                // The ClientType enum crosses to native code as its underlying int value.
                SetWindowShowStateInfo((int)type, state);
            }
            return _initialized;
        }

        /// <summary>ボタン押下状態をリストに変換します。</summary>
        /// <param name="state">ボタン状態</param>
        public static bool[] ButtonStateToList(BUTTONSTATES state)
        {
            // Builds a 9-element array in field order, so index 0 is a and index 8 is i; callers
            // that index it depend on this order.
            return new bool[] { state.a, state.b, state.c, state.d, state.e,
                state.f, state.g, state.h, state.i };
        }

        /// <summary>入力命令をリストに変換します。</summary>
        /// <param name="inp">状態</param>
        public static Win32API.INPUT[] InputToList(VirtualKeyManager.INPUTSINFO inp)
        {
            // Builds a 7-element array in field order, with a at index 0 and g at index 6.
            return new Win32API.INPUT[] { inp.a, inp.b, inp.c, inp.d, inp.e, inp.f, inp.g };
        }

        /// <summary>
        /// ディスプレイの情報をDLLに送る
        /// </summary>
        public static void SetDisplayInfo(Size screenSize, Point leftTop, string deviceName)
        {
            // Math.Round uses banker's rounding by default, so a width of 1366.5 becomes 1366 and
            // 1367.5 becomes 1368.
            int width = (int)Math.Round(screenSize.Width);
            int height = (int)Math.Round(screenSize.Height);
            // The left-top coordinates are doubled before rounding, unlike the size; for example,
            // X = -960.25 becomes -1920.5, which rounds to even as -1920.
            int x = (int)Math.Round(leftTop.X * 2);
            int y = (int)Math.Round(leftTop.Y * 2);
            DISPLAYINFO displayInfo = new DISPLAYINFO(width, height, x, y, deviceName);
            UpdateDisplayInfo(displayInfo);
        }

        /// <summary>ボタン押下状態</summary>
        public struct BUTTONSTATES
        {
#pragma warning disable 1591
            /// <summary>SHIFTボタンの押下状態</summary>
            public bool a;
            /// <summary>SHIFTボタンの押下状態</summary>
            public bool b;
            /// <summary>CTRLボタンの押下状態</summary>
            public bool c;
            /// <summary>CTRLボタンの押下状態</summary>
            public bool d;
            /// <summary>ALTボタンの押下状態</summary>
            public bool e;
            /// <summary>ALTボタンの押下状態</summary>
            public bool f;
            /// <summary>WINボタンの押下状態</summary>
            public bool g;
            /// <summary>WINボタンの押下状態</summary>
            public bool h;
            /// <summary>GやVが入力されたか</summary>
            public bool i;

            /// <summary>文字列に変換する</summary>
            public override string ToString()
            {
                // The bool fields format as True or False, for example "(True, False, False,
                // False, False, False, False, False, True)".
                return "(" + a + ", " + b + ", " + c + ", " + d + ", " + e + ", "
                    + f + ", " + g + ", " + h + ", " + i + ")";
            }
#pragma warning restore
        }

        /// <summary>入力命令</summary>
        public struct INPUTSINFO
        {
#pragma warning disable 1591
            /// <summary>入力</summary>
            public Win32API.INPUT a;
            /// <summary>入力</summary>
            public Win32API.INPUT b;
            /// <summary>入力</summary>
            public Win32API.INPUT c;
            /// <summary>入力</summary>
            public Win32API.INPUT d;
            /// <summary>入力</summary>
            public Win32API.INPUT e;
            /// <summary>入力</summary>
            public Win32API.INPUT f;
            /// <summary>入力</summary>
            public Win32API.INPUT g;
#pragma warning restore
        }

        /// <summary>
        /// Sequential layout fixes the field order the DLL reads: four 32-bit ints followed by an
        /// inline character buffer.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
        public struct DISPLAYINFO
        {
            public int width;
            public int height;
            public int x;
            public int y;
            /// <summary>
            /// ByValTStr with SizeConst 260 marshals the name into a fixed inline buffer of 260
            /// UTF-16 characters that includes the terminator, so longer device names are cut off.
            /// </summary>
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = MAX_PATH)]
            public string deviceName;

            public DISPLAYINFO(int _width, int _height, int _x, int _y, string _deviceName)
            {
                this.width = _width;
                this.height = _height;
                this.x = _x;
                this.y = _y;
                this.deviceName = _deviceName;
            }
        }

        const int MAX_PATH = 260;

        /// <summary>ウィンドウ状態を取得する時のコールバック関数です</summary>
        /// <param name="isActive">アクティブか</param>
        /// <param name="containsButton">ボタン上で制御しているかどうか</param>
        /// <param name="states">ボタン状態</param>
        public delegate void WindowCallback(bool isActive, bool containsButton, BUTTONSTATES states);

        /// <summary>ボタンが押下された時のコールバック関数です</summary>
        /// <param name="type">ボタンの種類</param>
        /// <param name="num">押下するキー</param>
        /// <param name="inp">状態</param>
        public delegate void ButtonCallback(int type, int num, INPUTSINFO inp);

        /// <summary>表示状態が切り替わった時のコールバック関数です</summary>
        /// <param name="isVisible">表示状態</param>
        public delegate void WindowVisibilityCallback(bool isVisible);
    }
}
