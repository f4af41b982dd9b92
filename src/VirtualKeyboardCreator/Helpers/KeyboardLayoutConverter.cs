/*
 * Two one-way WPF value converters. One turns a numeric language identifier into the display name
 * of its culture, and the other turns any object into its short type name. Both ConvertBack
 * methods return the value unchanged.
 */
using System;
using System.Globalization;
using System.Linq;
using System.Windows.Data;

namespace VirtualKeyboardCreator.Helpers
{
    public class KeyboardLayoutConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (value == null) { return null;}
            // Past these checks the value must be a boxed long, because the cast to int through
            // long runs outside the try.
            if (string.IsNullOrEmpty(value.ToString())) { return null; }

            // Build an LCID from the language ID
            int locale = MakeLcid((int)((long)value), 0); // 0 = default sort order

            // CultureInfo throws for an identifier it does not know, and the catch then returns
            // the raw value, so the binding shows the number.
            try {
                var converted = new CultureInfo(locale, false).DisplayName;
                return converted;
            } catch {}
            return value;
        }

        /// <summary>
        /// Puts the language in the low 16 bits and the sort ID in bits 16 to 19. Example: 0x10409
        /// with sort 0 keeps only 0x0409.
        /// </summary>
        private static int MakeLcid(int languageId, int sortId)
        {
            return (languageId & 0xFFFF) | ((sortId & 0xF) << 16);
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return value;
        }
    }

    public class KeyToTypeNameConverter : IValueConverter
    {
        #region IValueConverter Members

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (value == null)
            {
                return null;
            }
            else
            {
                // Name carries no namespace, so an instance of VirtualKeyboard.Key yields "Key".
                return value.GetType().Name;
            }
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return value;
        }

        #endregion
    }
}
