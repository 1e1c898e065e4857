/*
 * Maps a language code to a keyboard layout: the English code gets the US layout, and every other
 * code gets JIS.
 */
namespace KeypadUtility.Keyboard.KeyboardLayout
{
    public static class KeyboardLayoutFactory
    {
        public static BaseKeyboardLayout CreateKeyboard(string lang)
        {
            // String == compares ordinally, so a code differing only in letter case falls through
            // to JIS.
            if (lang == BaseKeyboardLayout.KEYBOARD_CODE_ENGLISH)
                return new USKeyboardLayout();
            return new JISKeyboardLayout();

        }
    }
}
