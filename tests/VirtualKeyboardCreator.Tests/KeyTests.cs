using VirtualKeyboard;
using Xunit;

namespace VirtualKeyboardCreator.Tests
{
    public class KeyTests
    {
        [Fact]
        public void UnicodeKeyCloneKeepsPlaceSizeImageAndCharacter()
        {
            var key = new UnicodeKey('µ') { Left = 12, Top = 34, Width = 56, Height = 78, Image = "micro.png" };

            var clone = (UnicodeKey)key.Clone();

            Assert.NotSame(key, clone);
            Assert.True(key == clone);
            Assert.Equal('µ', clone.Character);
            Assert.Equal((12d, 34d, 56d, 78d), (clone.Left, clone.Top, clone.Width, clone.Height));
            Assert.Equal("micro.png", clone.Image);
        }

        [Fact]
        public void SpecialKeysCompareByVirtualKeyAndTypeOnly()
        {
            // SendKey tells the language key and the modifiers apart by this rule.
            Assert.True(new SpecialKey(0, "EN").Equals(Key.LANG));
            Assert.False(Key.SHIFT.Equals(Key.CTRL));
            Assert.False(Key.SHIFT == new UnicodeKey((char)16));
            // The print-screen key sends VK_SNAPSHOT (44), not VK_PRINT (42).
            Assert.True(Key.PRTSCR.Equals(new SpecialKey(44, "PrtScr")));
        }

        [Fact]
        public void EmptyContentIsStoredAsNull()
        {
            // RegularKey.Send types the Content only when it is not null.
            var key = new SpecialKey(27, "Esc") { Content = "" };

            Assert.Null(key.Content);
        }
    }
}
