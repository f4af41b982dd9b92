/*
 * Carries the recorded key-code text from HWindow's Save to its subscriber.
 */
using System;

namespace VirtualKeyboardCreator
{
    public class SaveEventArgs : EventArgs
    {
        public SaveEventArgs(string text)
        {
            this.Text = text;
        }

        public string Text { get; private set; }
    }
}
