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
    }
}
