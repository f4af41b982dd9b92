/*
 * Key types for a virtual keyboard, plus the WPF helpers around them: event arguments that carry a
 * key, a command, and a value converter. ClearKey and LayoutRingKey send nothing. KanaKey passes
 * its character and repeat count to SendCharacter. Each Clone builds a new key, calls Copy on it,
 * then sets its own fields. RelayCommand runs an action and reports IsEnabled through CanExecute.
 * KeyboardLayoutConverter ignores its input value and shows the display name of the current
 * keyboard layout's language.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.Runtime.InteropServices;
using System.Text;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Threading;
using System.Xml.Serialization;
using A;

public class VirtualKeyEventArgs : EventArgs
{
	public VirtualKeyEventArgs(VirtualKeyboard.Key key)
	{
		Key = key;
	}

	public VirtualKeyboard.Key Key { get; private set; }
}
namespace A
{
	/// <summary>
	/// The constructor keeps nothing, so the string argument has no effect at run time.
	/// </summary>
	internal class AssemblyInfoAttribute : Attribute
	{
		public AssemblyInfoAttribute(string str)
		{
		}
	}
}
namespace VirtualKeyboard
{
	[Serializable]
	public class ClearKey : Key
	{
		/// <summary>
		/// The default content is the string stored at offset 32 of the string table.
		/// </summary>
		public ClearKey()
		{
			Content = A.StringTable.Get(32);
		}

		public ClearKey(object content)
		{
			Content = content;
		}

		/// <summary>
		/// Sending produces no keystroke.
		/// </summary>
		public override void Send(bool releaseSpecialKeys)
		{
		}

		public override object Clone()
		{
			ClearKey ck = new ClearKey(Content);
			Copy(ck);
			return ck;
		}

		public override bool Equals(object obj)
		{
			ClearKey ck = obj as ClearKey;
			if (ck == null)
			{
				return false;
			}
			return object.Equals(Content, ck.Content);
		}

		public override int GetHashCode()
		{
			// Every ClearKey gets the same hash, which agrees with Equals because keys with equal
			// Content share it.
			return typeof(ClearKey).GetHashCode();
		}

		public override bool Equals(Key obj)
		{
			ClearKey ck = obj as ClearKey;
			if (ck == null)
			{
				return false;
			}
			return object.Equals(Content, ck.Content);
		}
	}

	public sealed class KanaKey : Key
	{
		private char _character;

		private char? _smallLetter;

		private int _repeat = 1;
		/// <summary>
		/// The other constructors chain here, so each KanaKey starts at 40 by 40.
		/// </summary>
		public KanaKey()
		{
			base.Width = 40.0;
			base.Height = 40.0;
		}

		public KanaKey(char character)
			: this()
		{
			_character = character;
		}

		public KanaKey(char character, char smallLetter)
			: this()
		{
			_character = character;
			_smallLetter = smallLetter;
		}

		public KanaKey(char character, object content)
			: this(character)
		{
			base.Content = content;
		}

		public KanaKey(char character, char smallLetter, object content)
			: this(character, smallLetter)
		{
			base.Content = content;
		}

		public char Character
		{
			get
			{
				return _character;
			}
			set
			{
				_character = value;
				// Three change notifications are raised, with names read from the string table;
				// the SmallLetter setter raises the same three.
				RaisePropertyChanged(A.StringTable.Get(43));
				RaisePropertyChanged(A.StringTable.Get(62));
				RaisePropertyChanged(A.StringTable.Get(81));
			}
		}

		public char? SmallLetter
		{
			get
			{
				return _smallLetter;
			}
			set
			{
				_smallLetter = value;
				RaisePropertyChanged(A.StringTable.Get(43));
				RaisePropertyChanged(A.StringTable.Get(62));
				RaisePropertyChanged(A.StringTable.Get(81));
			}
		}

		[XmlIgnore]
		public char LowerCase => _smallLetter ?? _character;

		[XmlIgnore]
		public char UpperCase => _character;

		public int Repeat
		{
			get
			{
				return _repeat;
			}
			set
			{
				_repeat = value;
				RaisePropertyChanged(A.StringTable.Get(100));
			}
		}

		public override object Clone()
		{
			KanaKey kv = new KanaKey(_character, base.Content);
			Copy(kv);
			// The small letter is written to the field directly, so no notification fires. Repeat
			// goes through its setter and does raise one.
			kv._smallLetter = _smallLetter;
			kv.Repeat = _repeat;
			return kv;
		}

		public override bool Equals(Key obj)
		{
			KanaKey kv = obj as KanaKey;
			if (kv == null)
			{
				return false;
			}
			if (Character == kv.Character)
			{
				// Both keys need the same character and the same small letter, where two nulls
				// count as equal; Content is ignored.
				return _smallLetter == kv._smallLetter;
			}
			return false;
		}

		public override int GetHashCode()
		{
			// Hashing by Character alone stays consistent with Equals, which requires equal
			// characters.
			return Character.GetHashCode();
		}

		public override void Send(bool canUnlockSpecialKey)
		{
			// The full character is sent even when a small letter is set.
			SendCharacter(_character, _repeat, canUnlockSpecialKey);
		}
	}

	public class LayoutRingKey : Key
	{
		public LayoutRingKey()
		{
		}

		public override void Send(bool canUnlockSpecialKey)
		{
		}

		public override void UpdateKey(KeyboardState keyboard)
		{
			keyboard.UpdateLayoutRingKeyAppearance(this);
		}

		public override object Clone()
		{
			LayoutRingKey result = new LayoutRingKey();
			Copy(result);
			// Content is set after Copy, so it replaces whatever Copy may have written.
			result.Content = A.StringTable.Get(113);
			return result;
		}

		public override bool Equals(Key obj)
		{
			return obj as LayoutRingKey != null;
		}

		public override int GetHashCode()
		{
			// All LayoutRingKeys are equal to each other, so a constant hash is required.
			return 1;
		}

		public override bool Equals(object obj)
		{
			return obj is LayoutRingKey;
		}
	}

	public class RelayCommand : ICommand
	{
		private EventHandler _canExecuteChanged;

		private Action _method;

		private bool _isEnabled;

		public RelayCommand(Action method)
		{
			_method = method;
		}

		public event EventHandler CanExecuteChanged
		{
			add
			{
				EventHandler eventHandler = this._canExecuteChanged;
				EventHandler eventHandler2;
				// This is a lock-free update: if another thread changed the handler between the
				// read and the swap, CompareExchange returns the newer value and the loop retries.
				do
				{
					eventHandler2 = eventHandler;
					EventHandler value2 = (EventHandler)Delegate.Combine(eventHandler2, value);
					eventHandler = Interlocked.CompareExchange(ref this._canExecuteChanged, value2, eventHandler2);
				}
				while ((object)eventHandler != eventHandler2);
			}
			remove
			{
				EventHandler eventHandler = this._canExecuteChanged;
				EventHandler eventHandler2;
				do
				{
					eventHandler2 = eventHandler;
					EventHandler value2 = (EventHandler)Delegate.Remove(eventHandler2, value);
					eventHandler = Interlocked.CompareExchange(ref this._canExecuteChanged, value2, eventHandler2);
				}
				while ((object)eventHandler != eventHandler2);
			}
		}

		public bool IsEnabled
		{
			get
			{
				return _isEnabled;
			}
			set
			{
				// The event fires only on a real change, so assigning the current value notifies
				// no one.
				if (value != _isEnabled)
				{
					_isEnabled = value;
					if (_canExecuteChanged != null)
					{
						_canExecuteChanged(this, EventArgs.Empty);
					}
				}
			}
		}

		public bool CanExecute(object parameter)
		{
			return IsEnabled;
		}

		public void Execute(object parameter)
		{
			// CanExecute is not checked here, so calling Execute directly runs the action even
			// when the command is disabled.
			_method();
		}
	}

	public class KeyboardLayoutConverter : IValueConverter
	{
		private const int MaxLength = 9;

		public KeyboardLayoutConverter()
		{
		}

		public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
		{
			if (value == null)
			{
				return null;
			}
			// The cast throws unless the value is a boxed long, and its result is discarded.
			_ = (long)value;
			// A capacity of 9 holds the eight hex digits of a layout name plus the terminator.
			StringBuilder stringBuilder = new StringBuilder(9);
			if (GetKeyboardLayoutName(stringBuilder))
			{
				// The low 16 bits are the language id; for example "00000409" parses to 0x409, and
				// masking gives 1033.
				int culture2 = (int.Parse(stringBuilder.ToString(), NumberStyles.AllowHexSpecifier, CultureInfo.InvariantCulture) & 65535);
				return new CultureInfo(culture2, useUserOverride: false).DisplayName;
			}
			// If the call fails, the input comes back unchanged.
			return value;
		}

		public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
		{
			return value;
		}

		/// <summary>
		/// This is the Win32 call that writes the calling thread's active layout identifier as hex
		/// text.
		/// </summary>
		[DllImport("user32.dll", EntryPoint = "GetKeyboardLayoutName")]
		private static extern bool GetKeyboardLayoutName(StringBuilder buffer);
	}
}
