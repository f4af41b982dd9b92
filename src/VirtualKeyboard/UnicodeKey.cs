/*
 * Represents a key that types a single character, passed Repeat times to the base class's
 * SendCharacter. Character is the serialized value, while LowerCase and UpperCase are derived from
 * it when read and left out of XML. For that reason the Character setter raises change
 * notifications for all three.
 */
using System;
using System.Xml.Serialization;

namespace VirtualKeyboard
{
    public sealed class UnicodeKey : Key
    {
        private char m_Character;
        /// <summary>
        /// Number of times Send passes the character on; starts at 1.
        /// </summary>
        private int m_Repeat = 1;

        public UnicodeKey()
        {
            // Every constructor chains here, so each key starts 40 by 40.
            Width = Height = 40;
        }

        public UnicodeKey(char character)
            : this()
        {
            Character = character;
        }

        public UnicodeKey(char character, object content)
            : this(character)
        {
            Content = content;
        }

        public char Character
        {
            get { return m_Character; }
            set 
            { 
                m_Character = value;
                RaisePropertyChanged("Character");
                RaisePropertyChanged("LowerCase");
                RaisePropertyChanged("UpperCase"); 
            }
        }

        [XmlIgnore]
        public char LowerCase
        {
            // Case conversion follows the current culture.
            get { return char.ToLower(m_Character); }
        }

        [XmlIgnore]
        public char UpperCase
        {
            get { return char.ToUpper(m_Character); }
        }

        public int Repeat
        {
            get { return m_Repeat; }
            set 
            { 
                m_Repeat = value; 
                RaisePropertyChanged("Repeat");   
            }
        }

        public override void Send(bool canUnlockSpecialKey)
        {
            SendCharacter(m_Character, m_Repeat, canUnlockSpecialKey);
        }

        public override object Clone()
        {
            // The base Copy runs after construction, and Character and Repeat are then set again,
            // so the clone ends with this key's values.
            UnicodeKey clone = new UnicodeKey(m_Character, Content);
            Copy(clone);
            clone.m_Character = m_Character;
            clone.Repeat = m_Repeat;
            return clone;
        }

        public override bool Equals(Key obj)
        {
            UnicodeKey newKey = obj as UnicodeKey;
            if (newKey == null)
                return false;
            // Only Character is compared, so keys with different content or repeat counts are
            // equal; GetHashCode uses the same field to stay consistent.
            return ((Character == newKey.Character));
        }

        public override int GetHashCode()
        {
            return Character.GetHashCode();
        }
    }
}
