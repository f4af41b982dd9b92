/*
 * Event data that carries one rectangle, set at construction and read-only to other classes.
 */
using System;
using System.Windows;

namespace VirtualKeyboardCreator.Model
{
    public class CheckSnappingGuidelinesArgs : EventArgs
    {
        public CheckSnappingGuidelinesArgs(Rect r)
        {
            Rect = r;
        }

        public Rect Rect { get; private set; }
    }
}
