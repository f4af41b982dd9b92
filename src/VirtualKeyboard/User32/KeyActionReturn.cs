namespace VirtualKeyboard.User32
{
    /// <summary>
    /// The text a key types in the current layout: unshifted, with Shift and with AltGr. Empty
    /// where the key types nothing in that state.
    /// </summary>
    public class KeyActionReturn
    {
        public string LowerCase { get; set; }

        public string UpperCase { get; set; }

        public string AlterCase { get; set; }
    }

    /// <summary>
    /// The text a key types with the right Shift held.
    /// </summary>
    public class TranslateMessageReturn
    {
        public string RightChar { get; set; }
    }
}
