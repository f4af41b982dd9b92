/*
 * Computes snapping guide lines for a rectangle being moved among reference rectangles. Collect
 * stores a deferred sequence of nine candidate points per reference rectangle, and Check tests a
 * bound rectangle's left, center and right X and its top, middle and bottom Y against each point,
 * publishing matching full-width or full-height lines through Lines. Collect must run before
 * Check, or Lines comes out empty. Both sequences are lazy iterators, so they are evaluated only
 * when Lines is enumerated, using the references and ActualWidth/ActualHeight as they are then.
 */
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;

namespace VirtualKeyboardCreator.Controls
{
    public class SnappingGuidelines : Control
    {
        private IEnumerable<Point> _intersections;
        /// <summary>
        /// Distance that the four extend points lie beyond each edge of a reference rectangle.
        /// </summary>
        private double PointRange = 5;

        public SnappingGuidelines()
        {
            DefaultStyleKey = typeof(SnappingGuidelines);
        }

        public static readonly DependencyProperty LinesProperty =
            DependencyProperty.Register(nameof(Lines), typeof(IEnumerable<ALine>), typeof(SnappingGuidelines));

        public IEnumerable<ALine> Lines
        {
            get { return (IEnumerable<ALine>)GetValue(LinesProperty); }
            private set { SetValue(LinesProperty, value); }
        }

        public void Collect(IEnumerable<Rect> references)
        {
            _intersections = Calculate(references);
        }

        /// <summary>
        /// Yields four corners, the center and four edge-offset points; for rect (10,20,40,30) the
        /// center is (30,35) and Left-Extend is (5,20).
        /// </summary>
        private IEnumerable<Point> Calculate(IEnumerable<Rect> references)
        {
            foreach (var rect in references)
            {
                var point = new Point(rect.Left, rect.Top);
                yield return point;
                yield return new Point(point.X, point.Y + rect.Height);              // LeftBottom
                yield return new Point(point.X + rect.Width / 2, point.Y + rect.Height / 2);  //Center
                yield return new Point(point.X + rect.Width, point.Y);               // RightTop
                yield return new Point(point.X + rect.Width, point.Y + rect.Height); // RightBottom
                yield return new Point(point.X - PointRange, point.Y);            //Left-Extend
                yield return new Point(point.X + rect.Width + PointRange, point.Y);            //Right-Extend
                yield return new Point(point.X, point.Y - PointRange);                //Top-Extend
                yield return new Point(point.X, point.Y + rect.Height + PointRange);          //Bottom-Extend
            }
        }

        public bool HitTestX(double x, Rect bound)
        {
            // For a left edge at 100, x matches only strictly between 99.2 and 100.8.
            const double offset = 0.8;
            if (HitTest(bound.Left, offset, x)) return true;
            if (HitTest(bound.Left + bound.Width / 2, offset, x)) return true;
            if (HitTest(bound.Right, offset, x)) return true;
            return false;
        }

        public bool HitTestY(double y, Rect bound)
        {
            const double offset = 0.8;
            if (HitTest(bound.Top, offset, y)) return true;
            if (HitTest(bound.Top + bound.Height / 2, offset, y)) return true;
            if (HitTest(bound.Bottom, offset, y)) return true;
            return false;
        }

        /// <summary>
        /// The interval is open, so a value exactly offset away from p does not match.
        /// </summary>
        public bool HitTest(double p, double offset, double val)
        {
            return val > p - offset && val < p + offset;
        }

        public void Check(Rect bound)
        {
            Lines = CheckLine(_intersections, bound);
        }

        private IEnumerable<ALine> CheckLine(IEnumerable<Point> intersections, Rect bound)
        {
            // Null when Collect was never called, giving no lines.
            if (intersections is null) yield break;
            foreach (var intersection in intersections)
            {
                if (HitTestX(intersection.X, bound))
                {
                    // A vertical line spanning the control's height; one point can yield both
                    // lines, and duplicates are not removed.
                    yield return new ALine(intersection.X, intersection.X, 0, ActualHeight);
                }
                if (HitTestY(intersection.Y, bound))
                {
                    yield return new ALine(0, ActualWidth, intersection.Y, intersection.Y);
                }
            }
        }
    }

    /// <summary>
    /// Line segment from (X1,Y1) to (X2,Y2) in the control's coordinates.
    /// </summary>
    public class ALine
    {
        public ALine(double x1, double x2, double y1, double y2)
        {
            X1 = x1;
            X2 = x2;
            Y1 = y1;
            Y2 = y2;
        }
        public double X1 { get; private set; }

        public double X2 { get; private set; }

        public double Y1 { get; private set; }

        public double Y2 { get; private set; }
    }
}
