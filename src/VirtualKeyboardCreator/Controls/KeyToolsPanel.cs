/*
 * Lays out its children in a single horizontal row of fixed 50 by 50 cells, whatever their own
 * size, and reports a desired size of 50 units of width per child with a fixed height of 100.
 */
using System.Windows;
using System.Windows.Controls;

namespace VirtualKeyboardCreator.Controls
{
    public class KeyToolsPanel : Panel
    {
        public KeyToolsPanel()
        { }

        protected override Size MeasureOverride(Size availableSize)
        {
            var desiredSize = 0.0;

            // Children are cast to FrameworkElement, so any other kind of UIElement child throws
            // here, and again in ArrangeOverride.
            foreach (FrameworkElement child in Children)
            {
                desiredSize += 50;
            }

            if (desiredSize != 0)
            {
                return new Size(desiredSize, 100);
            }

            // With no children the width stays 0, so the base Panel measure decides the size.
            return base.MeasureOverride(availableSize);
        }

        protected override Size ArrangeOverride(Size finalSize)
        {
            var returnSize = base.ArrangeOverride(finalSize);
            var offset = 0.0;

            foreach (FrameworkElement child in Children)
            {
                // Example: three children land at x = 0, 50 and 100, each arranged to 50 by 50.
                child.Arrange(new Rect(offset, 0, 50, 50));
                offset += 50;
            }

            return returnSize;
        }
    }
}
