using System;
using System.IO;
using System.Windows;
using System.Xml.Serialization;

namespace VirtualKeyboard
{
    /// <summary>
    /// Provide methods for serializing and deserializing xml configuration
    /// </summary>
    public static class Serializer
    {
        /// <summary>
        /// Saves the specified object into a xml file.
        /// </summary>
        /// <param name="fileName">Name of the file.</param>
        /// <param name="source">The source.</param>
        /// <returns>
        /// True if the passed object is saved successfuly, otherwise false.
        /// </returns>
        public static bool Save(string fileName, object source)
        {
            bool result = false;
            try
            {
                // The object is serialized into memory first, so a failed serialization leaves an
                // existing file untouched.
                using (MemoryStream stream = new MemoryStream())
                {
                try
                {
                XmlSerializer s = new XmlSerializer(source.GetType());
                s.Serialize(stream, source);
                using (FileStream file = new FileStream(fileName, FileMode.Create,
                  FileAccess.Write))
                    stream.WriteTo(file);
                result = true;
                }
                catch (InvalidOperationException iex)
                {
                    // Serialization errors return false silently; only file-open errors reach the
                    // outer catch and show a message.
                    result = false;
                }
                }            
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message, Properties.Resources.BadLayout, MessageBoxButton.OK);
            }
            return result;
        }

    /// <summary>
    /// Loads the the xml file and creates KeyboardLayout from it.
    /// </summary>
    /// <param name="fileName">Name of the file.</param>
    /// <returns>KeyboardLayout object</returns>
        public static KeyboardLayout Load(string fileName)
        {
            object result = null;

            // Opening the file is outside the try, so a missing or locked file throws to the
            // caller; UpdateLayout catches it and shows a message.
            using (FileStream fs_in = new FileStream(fileName, FileMode.Open,
                FileAccess.Read))
            {
                try
                {
                    XmlSerializer parser = new XmlSerializer(typeof(KeyboardLayout));
                    result = parser.Deserialize(fs_in);                  
                }
                catch (InvalidOperationException iex)
                {
                    // Malformed XML shows a message and returns null.
                    MessageBoxResult res = MessageBox.Show(iex.Message);
                }
        }

            // Returns null for an empty result or an object of another type.
            return result as KeyboardLayout;
        }

        /// <summary>
        /// The caller owns the stream; it is read from its current position and not closed here.
        /// </summary>
        public static KeyboardLayout Load(Stream stream)
        {
            object result = null;
            try
            {
                XmlSerializer parser = new XmlSerializer(typeof(KeyboardLayout));
                result = parser.Deserialize(stream);
            }
            catch (InvalidOperationException iex)
            {
                MessageBoxResult res = MessageBox.Show(iex.Message);
            }

            return result as KeyboardLayout;
        }
    }
}
