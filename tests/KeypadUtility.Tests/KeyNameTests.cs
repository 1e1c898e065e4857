/*
 * Tests how KeyViewModel and the two keyboard layouts turn virtual key codes into display names
 * and back. They cover joining several codes into one name, dropping unknown codes, keeping every
 * slot after a failed restore, choosing a layout by language, and looking keys up by typed name.
 */
using KeypadUtility.Keyboard;
using KeypadUtility.Keyboard.KeyboardLayout;
using Xunit;

namespace KeypadUtility.Tests
{
    public class KeyNameTests
    {
        [Fact]
        public void KeyCodesBecomeJoinedKeyNames()
        {
            var model = new KeyViewModel();

            // Each bracketed code becomes a name: 17 gives Ctrl, 16 gives Shift and 67 gives C,
            // joined with " + ".
            Assert.Equal("Ctrl + Shift + C", model.KeyCodeToKeyName("[17][16][67]"));
        }

        [Fact]
        public void EveryKeyKeepsItsPlaceWhenAnEntryCannotBeRead()
        {
            // Mono has no kernel32, so here reading each [ShortcutKeyN] entry fails
            var model = new KeyViewModel();
            model.Restore();

            // All 20 entries survive, and entry 19 still has type 19, so an unreadable entry keeps
            // its index.
            Assert.Equal(20, model.KeyItems.Count);
            Assert.Equal(19, model.KeyItems[19].Info.type);
        }

        [Fact]
        public void UnknownKeyCodeIsLeftOutOfTheName()
        {
            var model = new KeyViewModel();

            // An unknown code makes TryGetKeyName return false and set the name to an empty
            // string.
            Assert.False(model.TryGetKeyName(9999, out string name));
            Assert.Equal("", name);
            // The unknown 9999 is dropped without leaving a trailing " + ".
            Assert.Equal("Ctrl", model.KeyCodeToKeyName("[17][9999]"));
        }

        [Fact]
        public void FactoryPicksUSForEnglishOnly()
        {
            // Only "en" yields the US layout; any other language, "fr" included, falls back to
            // JIS.
            Assert.IsType<USKeyboardLayout>(KeyboardLayoutFactory.CreateKeyboard("en"));
            Assert.IsType<JISKeyboardLayout>(KeyboardLayoutFactory.CreateKeyboard("ja"));
            Assert.IsType<JISKeyboardLayout>(KeyboardLayoutFactory.CreateKeyboard("fr"));
        }

        [Theory]
        [InlineData(187, "=", ";")]
        [InlineData(222, "'", "^")]
        public void LayoutsNameOemKeysDifferently(int code, string us, string jis)
        {
            // The same code 187 is "=" on US and ";" on JIS, so names depend on the chosen layout.
            Assert.True(new USKeyboardLayout().TryGetKeyName(code, out string usName));
            Assert.True(new JISKeyboardLayout().TryGetKeyName(code, out string jisName));
            Assert.Equal(us, usName);
            Assert.Equal(jis, jisName);
        }

        [Fact]
        public void TypedNameIsFoundInEitherCaseAndUnknownIsRefused()
        {
            foreach (BaseKeyboardLayout layout in new BaseKeyboardLayout[] { new USKeyboardLayout(), new JISKeyboardLayout() })
            {
                // Lower and upper case both resolve to code 67, and an unknown name returns null
                // rather than throwing.
                Assert.Equal(67, layout.GetKeyboardLayoutFromKeyName("c").keysCode);
                Assert.Equal(67, layout.GetKeyboardLayoutFromKeyName("C").keysCode);
                Assert.Equal(97, layout.GetKeyboardLayoutFromKeyName("Num_1").keysCode);
                Assert.Null(layout.GetKeyboardLayoutFromKeyName("NoSuchKey"));
            }
        }
    }
}
