/*
 * Provides a box that resizes itself through eight PowderBlue thumbs at its corners and edge
 * midpoints, changing its own Width and Height and, for top and left edges, its Canvas.Top and
 * Canvas.Left so the opposite edge stays put. A transparent border covering the box shows a move
 * cursor and captures the mouse from press to release. The constructor puts the border and thumbs
 * into one VisualCollection and wires each thumb's DragDelta to its own handler; ArrangeOverride
 * places them, and the visual-child overrides expose that collection.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media;

namespace VirtualKeyboardCreator.Controls
{
    public class ResizingAdorner : AdornerDecorator
    {
        // Handles to the thumb controls
        private readonly Thumb _topThumb;
        private readonly Thumb _topRightThumb;
        private readonly Thumb _topLeftThumb;
        private readonly Thumb _bottomThumb;
        private readonly Thumb _bottomRightThumb;
        private readonly Thumb _bottomLeftThumb;
        private readonly Thumb _rightThumb;
        private readonly Thumb _leftThumb;
        private readonly Border _adornedBorder;

        /// <summary>
        /// Press point from the last MouseDown, in the parent's coordinates.
        /// </summary>
        private Point _showPosition;
        /// <summary>
        /// Holds the border and all thumbs; the order they are added fixes their index in
        /// GetVisualChild and their drawing order, later ones on top.
        /// </summary>
        private readonly VisualCollection _visualChildren;

        public ResizingAdorner()
        {
            _visualChildren = new VisualCollection(this);

            _adornedBorder = new Border();
            // A Transparent brush, unlike a null one, makes the whole border hit-testable so it
            // gets MouseDown.
            _adornedBorder.Background = Brushes.Transparent;
            _adornedBorder.Cursor = Cursors.SizeAll;
            _adornedBorder.MouseDown += border_MouseDown;
            _adornedBorder.MouseMove += border_MouseMove;
            _adornedBorder.MouseUp += border_MouseUp;
            // Added before the thumbs, the border is child 0 and drawn beneath them, so where a
            // thumb overlaps it the thumb gets the mouse.
            _visualChildren.Add(_adornedBorder);

            // Each call fills a readonly field through ref, which C# allows only inside a
            // constructor; these eight calls give the thumbs visual child indices 1 to 8.
            DefineThumb(ref _topLeftThumb, Cursors.SizeNWSE);
            DefineThumb(ref _topRightThumb, Cursors.SizeNESW);
            DefineThumb(ref _bottomLeftThumb, Cursors.SizeNESW);
            DefineThumb(ref _bottomRightThumb, Cursors.SizeNWSE);
            DefineThumb(ref _leftThumb, Cursors.SizeWE);
            DefineThumb(ref _rightThumb, Cursors.SizeWE);
            DefineThumb(ref _topThumb, Cursors.SizeNS);
            DefineThumb(ref _bottomThumb, Cursors.SizeNS);

            _bottomLeftThumb.DragDelta += HandleBottomLeft;
            _bottomRightThumb.DragDelta += HandleBottomRight;
            _topLeftThumb.DragDelta += HandleTopLeft;
            _topRightThumb.DragDelta += HandleTopRight;
            _leftThumb.DragDelta += HandleLeft;
            _rightThumb.DragDelta += HandleRight;
            _bottomThumb.DragDelta += HandleBottom;
            _topThumb.DragDelta += HandleTop;
        }

        private void border_MouseUp(object sender, MouseButtonEventArgs e)
        {
            _adornedBorder.ReleaseMouseCapture();
        }

        private void border_MouseMove(object sender, MouseEventArgs e)
        {
        }

        /// <summary>
        /// Captures the mouse so the border keeps receiving mouse events, even outside its bounds,
        /// until MouseUp releases the capture.
        /// </summary>
        private void border_MouseDown(object sender, MouseButtonEventArgs e)
        {
            _showPosition = e.GetPosition(this.Parent as UIElement);
            _adornedBorder.CaptureMouse();
        }

        protected virtual void HandleBottomRight(object sender, DragDeltaEventArgs args)
        {
            // The pattern skips senders that are not a Thumb and binds hitThumb, whose DesiredSize
            // serves as the smallest allowed width and height.
            if (!(sender is Thumb hitThumb))
                return;

            // Must run first: an auto Width or Height is NaN, and NaN plus any drag change stays
            // NaN.
            EnforceSize(this);

            // Example: Width 100 with HorizontalChange +25 gives 125; a change of -200 gives -100,
            // so the thumb's desired width is used instead.
            var width = Math.Max(this.Width + args.HorizontalChange, hitThumb.DesiredSize.Width);
            var height = Math.Max(args.VerticalChange + this.Height, hitThumb.DesiredSize.Height);

            this.Width = width;
            this.Height = height;
        }

        protected virtual void HandleTopRight(object sender, DragDeltaEventArgs args)
        {
            if (!(sender is Thumb hitThumb))
                return;

            EnforceSize(this);

            // Change the size by the amount the user drags the mouse, as long as it's larger 
            // than the width or height of an adorner, respectively.
            var width = Math.Max(this.Width + args.HorizontalChange, hitThumb.DesiredSize.Width);

            // The old height is kept so the top moves by the growth actually applied after
            // clamping, not by the raw drag.
            var oldHeight = this.Height;
            var height = Math.Max(this.Height - args.VerticalChange, hitThumb.DesiredSize.Height);
            // Example: Height 60, Top 40, VerticalChange -10 gives height 70 and top 30, so the
            // bottom edge stays at 100. Canvas.Top must already be set, or GetTop returns NaN.
            var top = Canvas.GetTop(this) - (height - oldHeight);

            this.Height = height;
            this.Width = width;

            Canvas.SetTop(this, top);
        }

        protected virtual void HandleTopLeft(object sender, DragDeltaEventArgs args)
        {
            if (!(sender is Thumb hitThumb))
                return;

            EnforceSize(this);

            // Change the size by the amount the user drags the mouse, as long as it's larger 
            // than the width or height of an adorner, respectively.
            var oldWidth = this.Width;
            var width = Math.Max(this.Width - args.HorizontalChange, hitThumb.DesiredSize.Width);

            var oldHeight = this.Height;
            var height = Math.Max(this.Height - args.VerticalChange, hitThumb.DesiredSize.Height);

            var left = Canvas.GetLeft(this);
            var top = Canvas.GetTop(this) - (height - oldHeight);
            // Left moves by the width growth just as top moves by the height growth. Example:
            // Width 50, Left 10, HorizontalChange +30 gives width 20 and left 40, so the right
            // edge stays at 60.
            var newLeft = left - (width - oldWidth);

            this.Width = width;
            this.Height = height;

            Canvas.SetTop(this, top);
            Canvas.SetLeft(this, newLeft);
        }

        protected virtual void HandleBottomLeft(object sender, DragDeltaEventArgs args)
        {
            if (!(sender is Thumb hitThumb))
                return;

            EnforceSize(this);

            // Change the size by the amount the user drags the mouse, as long as it's larger 
            // than the width or height of an adorner, respectively.
            var height = Math.Max(args.VerticalChange + this.Height, hitThumb.DesiredSize.Height);

            var oldWidth = this.Width;
            var width = Math.Max(this.Width - args.HorizontalChange, hitThumb.DesiredSize.Width);

            var left = Canvas.GetLeft(this);
            // Only the left edge shifts; the bottom follows the drag as in HandleBottom.
            var newLeft = left - (width - oldWidth);

            this.Width = width;
            this.Height = height;

            Canvas.SetLeft(this, newLeft);
        }

        protected virtual void HandleBottom(object sender, DragDeltaEventArgs args)
        {
            if (!(sender is Thumb hitThumb))
                return;

            EnforceSize(this);

            // Change the size by the amount the user drags the mouse, as long as it's larger 
            // than the width or height of an adorner, respectively.
            var height = Math.Max(args.VerticalChange + this.Height, hitThumb.DesiredSize.Height);

            // The top is not touched, so the bottom edge follows the drag.
            this.Height = height;
        }

        protected virtual void HandleTop(object sender, DragDeltaEventArgs args)
        {
            if (!(sender is Thumb hitThumb))
                return;

            EnforceSize(this);

            // Change the size by the amount the user drags the mouse, as long as it's larger 
            // than the width or height of an adorner, respectively.
            var oldHeight = this.Height;
            var height = Math.Max(this.Height - args.VerticalChange, hitThumb.DesiredSize.Height);
            // Example with clamping: Height 30, Top 0, VerticalChange +40 gives -10; if the
            // thumb's desired height is 10, height becomes 10 and top 20, keeping the bottom at
            // 30.
            var top = Canvas.GetTop(this) - (height - oldHeight);

            this.Height = height;
            Canvas.SetTop(this, top);
        }

        protected virtual void HandleLeft(object sender, DragDeltaEventArgs args)
        {
            if (!(sender is Thumb hitThumb))
                return;

            EnforceSize(this);

            // Change the size by the amount the user drags the mouse, as long as it's larger 
            // than the width or height of an adorner, respectively.
            var oldWidth = this.Width;
            var width = Math.Max(this.Width - args.HorizontalChange, hitThumb.DesiredSize.Width);
            // Same rule as HandleTop on the horizontal axis: the right edge stays fixed while the
            // left edge follows the drag.
            var left = Canvas.GetLeft(this) - (width - oldWidth);

            this.Width = width;
            Canvas.SetLeft(this, left);
        }

        protected virtual void HandleRight(object sender, DragDeltaEventArgs args)
        {
            if (!(sender is Thumb hitThumb))
                return;

            EnforceSize(this);

            // Change the size by the amount the user drags the mouse, as long as it's larger 
            // than the width or height of an adorner, respectively.
            var width = Math.Max(this.Width + args.HorizontalChange, hitThumb.DesiredSize.Width);

            // Only the width changes, so the left edge stays and the right edge follows the drag.
            this.Width = width;
        }
        protected override Size ArrangeOverride(Size finalSize)
        {
            var desiredWidth = finalSize.Width;
            var desiredHeight = finalSize.Height;

            // Thumb size is half of this control's own DesiredSize, not the 10 by 10 set in
            // DefineThumb. Example: desired size 80 by 40 gives thumbs of 40 by 20.
            var adornerWidth = DesiredSize.Width / 2d;
            var adornerHeight = DesiredSize.Height / 2d;

            // Each thumb is offset by half its size so it is centred on its corner and half of it
            // lies outside the box; with 40 by 20 thumbs the top-left one starts at (-20, -10).
            _topLeftThumb.Arrange(new Rect(-adornerWidth / 2d, -adornerHeight / 2d, adornerWidth, adornerHeight));
            _topRightThumb.Arrange(new Rect(desiredWidth - (adornerWidth / 2d), -adornerHeight / 2d, adornerWidth,
                adornerHeight));
            _bottomLeftThumb.Arrange(new Rect(-adornerWidth / 2d, desiredHeight - (adornerHeight / 2d), adornerWidth,
                adornerHeight));
            _bottomRightThumb.Arrange(new Rect(desiredWidth - (adornerWidth / 2d), desiredHeight - (adornerHeight / 2d),
                adornerWidth, adornerHeight));

            // Side thumbs sit on the vertical midpoint of the left and right edges, and the top
            // and bottom thumbs on the horizontal midpoint.
            _leftThumb.Arrange(new Rect(-adornerWidth / 2d, ((desiredHeight / 2d) - (adornerHeight / 2d)), adornerWidth,
                adornerHeight));
            _rightThumb.Arrange(new Rect(desiredWidth - (adornerWidth / 2d), (desiredHeight / 2d) - (adornerHeight / 2d),
                adornerWidth, adornerHeight));

            _topThumb.Arrange(new Rect((desiredWidth / 2d) - (adornerWidth / 2d), -adornerHeight / 2d, adornerWidth,
                adornerHeight));
            _bottomThumb.Arrange(new Rect((desiredWidth / 2d) - (adornerWidth / 2d), desiredHeight - (adornerHeight / 2d),
                adornerWidth, adornerHeight));

            // The border fills the whole arranged area, so a press anywhere on the box that misses
            // a thumb reaches it.
            _adornedBorder.Arrange(new Rect(0, 0, desiredWidth, desiredHeight));

            return base.ArrangeOverride(finalSize);
        }

        private void DefineThumb(ref Thumb cornerThumb, Cursor customizedCursor)
        {
            // An already-created thumb is left as is, so a repeated call neither replaces it nor
            // adds a duplicate to the visual collection.
            if (cornerThumb != null) return;

            cornerThumb = new Thumb
            {
                Cursor = customizedCursor
            };

            cornerThumb.Height = cornerThumb.Width = 10d;
            cornerThumb.Opacity = 1.0d;
            cornerThumb.Background = new SolidColorBrush(Colors.PowderBlue);

            _visualChildren.Add(cornerThumb);
        }

        protected void EnforceSize(FrameworkElement adornedElement)
        {
            // double.Equals treats NaN as equal to NaN, unlike ==, so this test does detect an
            // unset size.
            if (adornedElement.Width.Equals(Double.NaN))
                adornedElement.Width = adornedElement.DesiredSize.Width;
            if (adornedElement.Height.Equals(Double.NaN))
                adornedElement.Height = adornedElement.DesiredSize.Height;
        }

        // Overriden GetVisualChild method
        protected override Visual GetVisualChild(int index)
        {
            // Index 0 is the border and 1 to 8 are the thumbs in DefineThumb call order.
            return _visualChildren[index];
        }

        // Overriden VisualChildrenCount method
        protected override int VisualChildrenCount
        {
            get { return _visualChildren.Count; }
        }
    }
}
