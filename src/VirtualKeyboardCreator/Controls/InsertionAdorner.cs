using System.Windows;
using System.Windows.Documents;
using System.Windows.Media;

namespace VirtualKeyboardCreator.Controls
{
    /// <summary>
    /// Marks where a dropped item goes: a line before or after the target container, across it
    /// when the items run vertically and along its side when they run horizontally.
    /// </summary>
    public class InsertionAdorner : Adorner
    {
        private static readonly Pen LinePen = new Pen(Brushes.DodgerBlue, 2);
        private readonly bool _isSeparatorHorizontal;
        private readonly AdornerLayer _adornerLayer;

        public InsertionAdorner(bool isSeparatorHorizontal, bool isInFirstHalf, UIElement adornedElement, AdornerLayer adornerLayer)
            : base(adornedElement)
        {
            _isSeparatorHorizontal = isSeparatorHorizontal;
            IsInFirstHalf = isInFirstHalf;
            _adornerLayer = adornerLayer;
            IsHitTestVisible = false;
            _adornerLayer.Add(this);
        }

        public bool IsInFirstHalf { get; set; }

        public void Detach()
        {
            _adornerLayer.Remove(this);
        }

        protected override void OnRender(DrawingContext drawingContext)
        {
            Size size = AdornedElement.RenderSize;
            if (_isSeparatorHorizontal)
            {
                double y = IsInFirstHalf ? 0 : size.Height;
                drawingContext.DrawLine(LinePen, new Point(0, y), new Point(size.Width, y));
            }
            else
            {
                double x = IsInFirstHalf ? 0 : size.Width;
                drawingContext.DrawLine(LinePen, new Point(x, 0), new Point(x, size.Height));
            }
        }
    }
}
