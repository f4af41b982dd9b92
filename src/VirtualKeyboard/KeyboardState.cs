/*
 * Declares a contract: a settable list of KeyboardLayout values, a settable integer index, a
 * read-only Layout, and a method that updates a LayoutRingKey's appearance.
 */
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Controls;
using System.Xml.Schema;
using System.Xml.XPath;

namespace VirtualKeyboard
{
    public interface KeyboardState
    {
        System.Collections.Generic.List<KeyboardLayout> LayoutRing { get; set; }
        int LayoutRingIndex { get; set; }
        KeyboardLayout Layout { get; }
        void UpdateLayoutRingKeyAppearance(LayoutRingKey key);
    }
}
