/*
 * Checks that KeyboardLayout.Clone gives the clone its own key list and its own key objects, while
 * keeping the size, label and layout id.
 */
using VirtualKeyboard;
using Xunit;

namespace VirtualKeyboardCreator.Tests
{
    public class KeyboardLayoutTests
    {
        [Fact]
        public void CloneIsADeepCopy()
        {
            var layout = new KeyboardLayout { Width = 600, Height = 250, Label = "test", KeyboardLayoutId = 67699721 };
            layout.Keys.Add(new UnicodeKey('µ') { Left = 10 });
            layout.Keys.Add(new SpecialKey(27, "Esc") { Top = 20 });

            var clone = layout.Clone();

            // If the list were shared, adding keys to the clone would also change the original.
            Assert.NotSame(layout.Keys, clone.Keys);
            Assert.Equal(layout.Keys.Count, clone.Keys.Count);
            for (int i = 0; i < layout.Keys.Count; i++)
            {
                Assert.NotSame(layout.Keys[i], clone.Keys[i]);
                // This holds for two separate objects, so == on keys compares their values.
                Assert.True(layout.Keys[i] == clone.Keys[i]);
            }
            Assert.Equal((600d, 250d, "test", 67699721L), (clone.Width, clone.Height, clone.Label, clone.KeyboardLayoutId));
        }
    }
}
