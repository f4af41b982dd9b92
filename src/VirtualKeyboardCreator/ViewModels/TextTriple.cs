/*
 * Mutable value type grouping three strings; assignment copies all three fields together, and each
 * starts as null.
 */
namespace VirtualKeyboardCreator.ViewModels {
    internal struct TextTriple
    {
        public string First;
        public string Second;
        public string Third;
    }
}
