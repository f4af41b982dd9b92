/*
 * Builds the fixed palette of keys a keyboard designer can choose from, split into eight groups.
 * The constructor creates each group as a KeyHolderViewModel with a localized header from the
 * resources and a list of Key objects. The properties that hold the groups have private setters,
 * so only these constructor assignments set them. The groups mix static members of Key, KanaKey
 * and RegularKey instances, and, in the custom group, ExtendedKey sequences made of other keys.
 * Nothing is computed at run time: each list's contents and order are written out literally.
 */
namespace VirtualKeyboardCreator.Model
{
	using System.Collections.Generic;
	using VirtualKeyboard;

	public class KeyToolsViewModel : ModelBase
	{
		/// <summary>
		/// The private setter only stops the property itself from being reassigned from outside the
		/// class; the holder object it returns can still be changed through its own members.
		/// </summary>
		public KeyHolderViewModel Hiragana
		{
			get; private set;
		}

		public KeyHolderViewModel Functional
		{
			get; private set;
		}

		public KeyHolderViewModel Literal
		{
			get; private set;
		}

		public KeyHolderViewModel Digital
		{
			get; private set;
		}

		public KeyHolderViewModel Symbol
		{
			get; private set;
		}

		public KeyHolderViewModel Special
		{
			get; private set;
		}

		public KeyHolderViewModel NumPad
		{
			get; private set;
		}

		public KeyHolderViewModel Custom
		{
			get; private set;
		}

		/// <summary>
		/// Fills all eight holders in one pass. No group depends on another, so the order of these
		/// assignments does not matter.
		/// </summary>
		public KeyToolsViewModel()
		{
			// Twelve static Key members, F1 through F12, in order.
			this.Functional = new KeyHolderViewModel()
			{
				Header = Properties.Resources.Functional,
				Keys = new List<Key>()
				{
					Key.F1,
					Key.F2,
					Key.F3,
					Key.F4,
					Key.F5,
					Key.F6,
					Key.F7,
					Key.F8,
					Key.F9,
					Key.F10,
					Key.F11,
					Key.F12,
				},
			};

			// Vowels, つ, the や row and わ pass two characters, the second being the small form of
			// the first (あ with ぁ, つ with っ); every other entry passes one. Voiced and semi-voiced
			// forms such as が and ぱ are separate keys, not derived from their base kana. For the
			// last five entries, the resource name is not the character itself.
			this.Hiragana = new KeyHolderViewModel()
			{
				Header = Properties.Resources.Hiragana,
				Keys = new List<Key>()
				{
					new KanaKey('あ', 'ぁ', Properties.Resources.あ),
					new KanaKey('い', 'ぃ', Properties.Resources.い),
					new KanaKey('う', 'ぅ', Properties.Resources.う),
					new KanaKey('え', 'ぇ', Properties.Resources.え),
					new KanaKey('お', 'ぉ', Properties.Resources.お),
					new KanaKey('か', Properties.Resources.か),
					new KanaKey('が', Properties.Resources.が),
					new KanaKey('き', Properties.Resources.き),
					new KanaKey('ぎ', Properties.Resources.ぎ),
					new KanaKey('く', Properties.Resources.く),
					new KanaKey('ぐ', Properties.Resources.ぐ),
					new KanaKey('け', Properties.Resources.け),
					new KanaKey('げ', Properties.Resources.げ),
					new KanaKey('こ', Properties.Resources.こ),
					new KanaKey('ご', Properties.Resources.ご),
					new KanaKey('さ', Properties.Resources.さ),
					new KanaKey('ざ', Properties.Resources.ざ),
					new KanaKey('し', Properties.Resources.し),
					new KanaKey('じ', Properties.Resources.じ),
					new KanaKey('す', Properties.Resources.す),
					new KanaKey('ず', Properties.Resources.ず),
					new KanaKey('せ', Properties.Resources.せ),
					new KanaKey('ぜ', Properties.Resources.ぜ),
					new KanaKey('そ', Properties.Resources.そ),
					new KanaKey('ぞ', Properties.Resources.ぞ),
					new KanaKey('た', Properties.Resources.た),
					new KanaKey('だ', Properties.Resources.だ),
					new KanaKey('ち', Properties.Resources.ち),
					new KanaKey('ぢ', Properties.Resources.ぢ),
					new KanaKey('つ', 'っ', Properties.Resources.つ),
					new KanaKey('づ', Properties.Resources.づ),
					new KanaKey('て', Properties.Resources.て),
					new KanaKey('で', Properties.Resources.で),
					new KanaKey('と', Properties.Resources.と),
					new KanaKey('ど', Properties.Resources.ど),
					new KanaKey('な', Properties.Resources.な),
					new KanaKey('に', Properties.Resources.に),
					new KanaKey('ぬ', Properties.Resources.ぬ),
					new KanaKey('ね', Properties.Resources.ね),
					new KanaKey('の', Properties.Resources.の),
					new KanaKey('は', Properties.Resources.は),
					new KanaKey('ば', Properties.Resources.ば),
					new KanaKey('ぱ', Properties.Resources.ぱ),
					new KanaKey('ひ', Properties.Resources.ひ),
					new KanaKey('び', Properties.Resources.び),
					new KanaKey('ぴ', Properties.Resources.ぴ),
					new KanaKey('ふ', Properties.Resources.ふ),
					new KanaKey('ぶ', Properties.Resources.ぶ),
					new KanaKey('ぷ', Properties.Resources.ぷ),
					new KanaKey('へ', Properties.Resources.へ),
					new KanaKey('べ', Properties.Resources.べ),
					new KanaKey('ぺ', Properties.Resources.ぺ),
					new KanaKey('ほ', Properties.Resources.ほ),
					new KanaKey('ぼ', Properties.Resources.ぼ),
					new KanaKey('ぽ', Properties.Resources.ぽ),
					new KanaKey('ま', Properties.Resources.ま),
					new KanaKey('み', Properties.Resources.み),
					new KanaKey('む', Properties.Resources.む),
					new KanaKey('め', Properties.Resources.め),
					new KanaKey('も', Properties.Resources.も),
					new KanaKey('や', 'ゃ', Properties.Resources.や),
					new KanaKey('ゆ', 'ゅ', Properties.Resources.ゆ),
					new KanaKey('よ', 'ょ', Properties.Resources.よ),
					new KanaKey('ら', Properties.Resources.ら),
					new KanaKey('り', Properties.Resources.り),
					new KanaKey('る', Properties.Resources.る),
					new KanaKey('れ', Properties.Resources.れ),
					new KanaKey('ろ', Properties.Resources.ろ),
					new KanaKey('わ', 'ゎ', Properties.Resources.わ),
					new KanaKey('ゐ', Properties.Resources.ゐ),
					new KanaKey('ゑ', Properties.Resources.ゑ),
					new KanaKey('を', Properties.Resources.を),
					new KanaKey('ん', Properties.Resources.ん),
					new KanaKey('ゔ', Properties.Resources.ゔ),
					new KanaKey('゙', Properties.Resources._12443),
					new KanaKey('゚', Properties.Resources._12444),
					new KanaKey('ゝ', Properties.Resources.くりかえし),
					new KanaKey('ゞ', Properties.Resources.くりかえしシリアチテンカイ),
					new KanaKey('ゟ', Properties.Resources.よりシリアチシュウクヮ),
				},
			};

			// Twenty-six RegularKey entries with the consecutive codes 65 through 90, each passed
			// straight to the RegularKey constructor.
			this.Literal = new KeyHolderViewModel()
			{
				Header = Properties.Resources.Literal,
				Keys = new List<Key>()
				{
					new RegularKey(65),
					new RegularKey(66),
					new RegularKey(67),
					new RegularKey(68),
					new RegularKey(69),
					new RegularKey(70),
					new RegularKey(71),
					new RegularKey(72),
					new RegularKey(73),
					new RegularKey(74),
					new RegularKey(75),
					new RegularKey(76),
					new RegularKey(77),
					new RegularKey(78),
					new RegularKey(79),
					new RegularKey(80),
					new RegularKey(81),
					new RegularKey(82),
					new RegularKey(83),
					new RegularKey(84),
					new RegularKey(85),
					new RegularKey(86),
					new RegularKey(87),
					new RegularKey(88),
					new RegularKey(89),
					new RegularKey(90),
				},
			};

			// Ten RegularKey entries with the consecutive codes 48 through 57.
			this.Digital = new KeyHolderViewModel()
			{
				Header = Properties.Resources.Digital,
				Keys = new List<Key>()
				{
					new RegularKey(48),
					new RegularKey(49),
					new RegularKey(50),
					new RegularKey(51),
					new RegularKey(52),
					new RegularKey(53),
					new RegularKey(54),
					new RegularKey(55),
					new RegularKey(56),
					new RegularKey(57),
				},
			};

			// Seventeen RegularKey entries whose codes are neither consecutive nor sorted. 189
			// comes before 188, and 219 and 221 come after 226, so the holder receives the list
			// order, not numeric order.
			this.Symbol = new KeyHolderViewModel()
			{
				Header = Properties.Resources.Symbol,
				Keys = new List<Key>
				{
					new RegularKey(106),
					new RegularKey(107),
					new RegularKey(109),
					new RegularKey(110),
					new RegularKey(111),
					new RegularKey(186),
					new RegularKey(187),
					new RegularKey(189),
					new RegularKey(188),
					new RegularKey(190),
					new RegularKey(191),
					new RegularKey(192),
					new RegularKey(220),
					new RegularKey(222),
					new RegularKey(226),
					new RegularKey(219),
					new RegularKey(221),
				},
			};

			// Twenty-seven static Key members, listed alphabetically except for NUMLOCK at the
			// end.
			this.Special = new KeyHolderViewModel()
			{
				Header = Properties.Resources.Special,
				Keys = new List<Key>()
				{
					Key.ALT,
					Key.ALT_GR,
					Key.BACKSPACE,
					Key.CAPSLOCK,
					Key.CONTEXT,
					Key.CTRL,
					Key.DELETE,
					Key.END,
					Key.ENTER,
					Key.ESC,
					Key.HOME,
					Key.INSERT,
					Key.KEYDOWN,
					Key.KEYLEFT,
					Key.KEYRIGHT,
					Key.KEYUP,
					Key.LANG,
					Key.PAGEDOWN,
					Key.PAGEUP,
					Key.PAUSEBREAK,
					Key.PRTSCR,
					Key.SCROLLOCK,
					Key.SHIFT,
					Key.SPACE,
					Key.TAB,
					Key.WINDOWS,
					Key.NUMLOCK,
				},
			};

			// Fifteen static Key members with the NUM_ prefix.
			this.NumPad = new KeyHolderViewModel()
			{
				Header = Properties.Resources.NumPad,
				Keys = new List<Key>()
				{
					Key.NUM_5,
					Key.NUM_DELETE,
					Key.NUM_DIV,
					Key.NUM_END,
					Key.NUM_HOME,
					Key.NUM_INSERT,
					Key.NUM_KEYDOWN,
					Key.NUM_KEYLEFT,
					Key.NUM_KEYRIGHT,
					Key.NUM_KEYUP,
					Key.NUM_MINUS,
					Key.NUM_MULT,
					Key.NUM_PAGEDOWN,
					Key.NUM_PAGEUP,
					Key.NUM_PLUS,
				},
			};

			// Six keys configured through object initializers rather than numeric codes. Each
			// ExtendedKey holds an ordered list of inner keys and a Content label. The last
			// ExtendedKey has an empty Keys list and no Content assignment, so its label is
			// whatever ExtendedKey leaves by default.
			this.Custom = new KeyHolderViewModel()
			{
				Header = Properties.Resources.Custom,
				Keys = new List<Key>()
				{
					new UnicodeKey()
					{
						// Unlike the other groups, this key is given a character directly instead
						// of a numeric code or a static Key member.
						Character = 'µ',
					},
					new LayoutRingKey()
					{
						Content = Properties.Resources.KeyboardLayouts,
					},
					new ClearKey()
					{
						Content = Properties.Resources.Clear,
					},
					new ExtendedKey()
					{
						Keys = new List<Key>()
						{
							new RegularKey(87)
							{
								// The inner key with code 87 carries a Repeat of 3 and is followed
								// by code 190. How the count is applied is decided by ExtendedKey
								// and RegularKey.
								Repeat = 3,
							},
							new RegularKey(190),
						},
						Content = Properties.Resources.WWW,
					},
					new ExtendedKey()
					{
						Keys = new List<Key>()
						{
							new RegularKey(65)
							{
								// ControlLock is set only on this inner key with code 65, which
								// comes before Key.DELETE in the same sequence. Key.DELETE is also
								// listed in the Special group above.
								ControlLock = true,
							},
							Key.DELETE,
						},
						Content = Properties.Resources.SelectAndDelete,
					},
					new ExtendedKey()
					{
						Keys = new List<Key>(),
					},
				},
			};
		}
	}
}
