namespace KeypadUtility.Keyboard.KeyboardLayout
{
    public static class KeyboardLayoutFactory
    {
        public static BaseKeyboardLayout CreateKeyboard(string lang)
        {
            if (lang == ("en"))
                return new USKeyboardLayout();
            return new JISKeyboardLayout();

        }
    }
}
