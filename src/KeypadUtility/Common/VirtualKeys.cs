/*
 * Holds the modifier key codes as integer constants: the generic Shift, Ctrl and Alt codes, their
 * left and right variants, and the Windows keys, with the generic Windows code taken from the
 * keyboard layout class.
 */
namespace KeypadUtility.Common
{
    // =========================================
    // 修飾キーの仮想キーコードです。
    // キーボード配列(BaseKeyboardLayout)のキーコードと同じ値です。
    // =========================================
    static class VirtualKeys
    {
        public const int SHIFT = 16;
        public const int CTRL = 17;
        public const int ALT = 18;
        public const int L_SHIFT = 160;
        public const int R_SHIFT = 161;
        public const int L_CTRL = 162;
        public const int R_CTRL = 163;
        public const int L_ALT = 164;
        public const int R_ALT = 165;
        /// <summary>
        /// Bound to the layout constant, so this value changes whenever that one does; the left and
        /// right Windows codes below are plain literals.
        /// </summary>
        public const int VK_WIN = Keyboard.KeyboardLayout.BaseKeyboardLayout.KEY_CODE_WIN;
        public const int VK_L_WIN = 91;
        public const int VK_R_WIN = 92;
    }
}
