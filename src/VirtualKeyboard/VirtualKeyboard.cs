using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.IO;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Interop;

namespace VirtualKeyboard
{
	/// <summary>
	/// Represents an on-screen virtual keyboard control.
	/// </summary>
	public class VirtualKeyboard : UserControl, KeyboardState
	{
		private const string LayoutsFolder = "Layouts";

		internal bool callback;
		long prevId;
		string storagePath;
		private List<KeyboardLayout> layoutRing;
		private int layoutRingIndex;

		/// <summary>
		/// Gets or sets the LayoutRing.
		/// </summary>
		/// <value>The LayoutRing.</value>
		public List<KeyboardLayout> LayoutRing
		{
			get { return layoutRing; }
			set { layoutRing = value; }
		}
		
		/// <summary>
		/// Gets or sets the LayoutRingIndex.
		/// </summary>
		/// <value>The LayoutRingIndex.</value>
		public int LayoutRingIndex
		{
			get { return layoutRingIndex; }
			set { layoutRingIndex = value; }
		}

		/// <summary>
		/// Represents the routed command for click event.
		/// </summary>
		public static RoutedCommand ClickCommand = null;

		/// <summary>
		/// Identifies the <see cref="VirtualKeyboard.Layout"/> dependency property.
		/// </summary>
		public static readonly DependencyProperty LayoutProperty =
				DependencyProperty.Register(nameof(Layout), typeof(KeyboardLayout), typeof(VirtualKeyboard));

		/// <summary>
		/// Identifies the <see cref="VirtualKeyboard.DefaultLayout"/> dependency property.
		/// </summary>
		public static readonly DependencyProperty DefaultLayoutProperty =
				DependencyProperty.Register(nameof(DefaultLayout), typeof(KeyboardLayout), typeof(VirtualKeyboard));

		/// <summary>
		/// Identifies the TemplateLayout dependency property.
		/// </summary>
		public static readonly DependencyProperty TemplateLayoutProperty =
				DependencyProperty.Register("TemplateLayout", typeof(KeyboardLayout), typeof(VirtualKeyboard));

		/// <summary>
		/// Identifies the <see cref="VirtualKeyboard.IsStandAlone">property</see> dependency property.
		/// </summary>
		public static readonly DependencyProperty IsStandAloneProperty =
				DependencyProperty.Register(nameof(IsStandAlone), typeof(bool), typeof(VirtualKeyboard),
						new PropertyMetadata(false, new PropertyChangedCallback(IsStandAlonePropertyChangedCallback)));

		/// <summary>
		/// Identifies the <see cref="VirtualKeyboard.CanUnlockSpecialKey">property</see> dependency property.
		/// </summary>
		public static readonly DependencyProperty CanUnlockSpecialKeyProperty =
				DependencyProperty.Register(nameof(CanUnlockSpecialKey), typeof(bool), typeof(VirtualKeyboard),
						new PropertyMetadata(true));

		/// <summary>
		/// Initializes the static members of the <see cref="VirtualKeyboard">VirtualKeyboard</see> class.
		/// </summary>
		static VirtualKeyboard()
		{
			DefaultStyleKeyProperty.OverrideMetadata(typeof(VirtualKeyboard), new FrameworkPropertyMetadata(typeof(VirtualKeyboard)));
			ClickCommand = new RoutedCommand(nameof(ClickCommand), typeof(VirtualKeyboard));
			CommandManager.RegisterClassCommandBinding(typeof(VirtualKeyboard),
					new CommandBinding(ClickCommand, new ExecutedRoutedEventHandler(OnClickCommandExecuted)));
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="VirtualKeyboard">VirtualKeyboard</see> class.
		/// </summary>
		public VirtualKeyboard()
		{
			if (!DesignerProperties.GetIsInDesignMode(this))
			{
				// Language changes reported by WindowsAPI reload the layout unconditionally,
				// bypassing the prevId check, so a switch made outside this control still
				// refreshes the keys.
				WindowsAPI.LayoutChanged += WindowsAPI_LayoutChanged;

				var localAppData = Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData);
				var appFolder = System.IO.Path.Combine(localAppData,
						"VirtualKeyboard");

				// Layout files are read from the Layouts subfolder under the roaming application
				// data folder, not from the install directory.
				this.storagePath = string.Format(@"{0}\{1}", appFolder, LayoutsFolder);

				System.IO.DirectoryInfo d = new System.IO.DirectoryInfo(appFolder);

				if (d.Exists)
				{
					// The rule is only added to the in-memory security descriptor; nothing here
					// applies it back to the folder with SetAccessControl.
					System.Security.AccessControl.DirectorySecurity DS = d.GetAccessControl();

					String id = System.Security.Principal.WindowsIdentity.GetCurrent().Name;

					DS.AddAccessRule(new System.Security.AccessControl.FileSystemAccessRule(
							id,
							System.Security.AccessControl.FileSystemRights.FullControl,
							System.Security.AccessControl.AccessControlType.Allow));
				}

				try
				{
					// If the folder cannot be created the exception is swallowed;
					// LoadLayoutFromXML will then fail inside UpdateLayout, which shows a message
					// box instead of crashing.
					if (!System.IO.Directory.Exists(this.storagePath))
					{
						System.IO.DirectoryInfo DI = System.IO.Directory.CreateDirectory(this.storagePath);
					}
				}
				catch (Exception e)
				{
				}
			}

			// The keyboard must not take focus, otherwise clicking a key would steal keyboard
			// focus from the window that should receive the simulated input.
			this.Focusable = false;
			this.IsTabStop = false;
		}

		/// <summary>
		/// Occurs when user clicks any of the key pad buttons.
		/// </summary>
		public event EventHandler<VirtualKeyEventArgs> KeyPressed;

		/// <summary>
		/// Invoked whenever application code or internal processes (such as a rebuilding layout pass) call
		/// System.Windows.Controls.Control.ApplyTemplate(). In simplest terms, this means
		/// the method is called just before a UI element displays in an application.
		/// For more information, see Remarks.
		/// </summary>
		public override void OnApplyTemplate()
		{
			base.OnApplyTemplate();
			if (!DesignerProperties.GetIsInDesignMode(this))
			{
				Window window = Window.GetWindow(this);
				if (window != null)
				{
					// The handle is only available once the control sits inside a Window; with no
					// window the simulation target is left unchanged.
					WindowsAPI.SetKeyboardInputSimulationWindow(new WindowInteropHelper(window).Handle);
				}

				WindowsAPI.setStandAlone(IsStandAlone);
			}

			// Runs even in design mode, so the designer shows a layout (the default one when no
			// files are found).
			CheckLayout();
		}

		/// <summary>
		/// Invoked when an unhandled System.Windows.Input.Mouse.MouseEnter attached event reaches an element in its route that is derived from this class.
		/// Implement this method to add class handling for this event.
		/// </summary>
		/// <param name="e">The <see cref="System.Windows.Input.MouseEventArgs" /> that contains the event data.</param>
		protected override void OnMouseEnter(MouseEventArgs e)
		{
			base.OnMouseEnter(e);
			// Hovering re-checks the input language, catching changes made while the keyboard was
			// not being used; it only reloads when the language id differs from prevId.
			CheckLayout();
		}

		/// <summary>
		/// Invoked when an unhandled System.Windows.Input.Mouse.PreviewMouseDown attached event
		/// reaches an element in its route that is derived from this class.
		/// Implement this method to add class handling for this event.
		/// </summary>
		/// <param name="e">The <see cref="System.Windows.Input.MouseEventArgs" /> that contains the event data.</param>
		protected override void OnPreviewMouseDown(MouseButtonEventArgs e)
		{
			base.OnPreviewMouseDown(e);
		}

		/// <summary>
		/// Loads the a <see cref="VirtualKeyboard.Layout">keyboard layout</see> that suits the input language from background XML files.
		/// </summary>
		/// <param name="input">The current input languate ID</param>
		/// <returns>
		/// Null if no XML files are found that correspond to the input language id.
		/// Otherwise, returns a <see cref="KeyboardLayout">keyboard layout</see> object when an XML file is found successfully.
		/// </returns>
		private KeyboardLayout LoadLayoutFromXML(long input)
		{
			if (!string.IsNullOrEmpty(storagePath))
			{
				// Match is by substring of the language id in the full path, so the first file
				// whose name contains the digits wins; an id of 1033 would also match a file named
				// 10330.xml. GetFiles order is not guaranteed, so with several matches the choice
				// is arbitrary.
				var filename = System.IO.Directory.GetFiles(storagePath).FirstOrDefault(x => x.Contains(input.ToString()));
				if (!string.IsNullOrEmpty(filename))
				{
					// May return null when the XML does not describe a KeyboardLayout; the caller
					// then falls back to the default layout.
					return Serializer.Load(filename);
				}
			}

			return null;
		}

		/// <summary>
		/// Validate input language id
		/// </summary>
		/// <param name="id">The input language id to validate</param>
		private void ValidateLayout(long id)
		{
			// Update only when the input language has changed
			if (prevId != id)
				UpdateLayout(id);

		}

		/// <summary>
		/// Update <see cref="VirtualKeyboard">keyboard</see> layout based on the language id.
		/// </summary>
		/// <param name="id">The input language ID</param>
		private void UpdateLayout(long id)
		{
			// Can contain dangerous actions, so, all embedded to try-catch block
			try
			{
				var layout = LoadLayoutFromXML(id);
				// Clearing first forces a change notification on Layout even when the same
				// instance is assigned again below, so bindings re-render after a modifier press.
				Layout = null;

				if (layout != null)
				{
					Layout = layout;
				}
				else if (DefaultLayout != null)
				{
					Layout = DefaultLayout;
				}
				else
				{
					// Last fallback when there is neither a matching file nor a DefaultLayout, so
					// Layout is never null after a successful update.
					Layout = KeyboardLayout.DefaultLayout();
				}

				foreach (var key in Layout.Keys)
				{
					// Each key refreshes its displayed text against this control's KeyboardState,
					// which is why modifier presses trigger a full update.
					key.UpdateKey(this);
				}

				// Set only after a successful load, so a failure leaves prevId old and the next
				// CheckLayout tries again.
				prevId = id;
			}
			catch (Exception exception)
			{
				MessageBoxResult result = MessageBox.Show(exception.Message, Properties.Resources.Loading);
			}
		}

		/// <summary>
		/// Checks the <see cref="VirtualKeyboard.Layout">keyboard layout</see> against the current input language.
		/// </summary>
		private void CheckLayout()
		{
			ValidateLayout((long)WindowsAPI.GetInputLanguage());
		}

		/// <summary>
		/// Simulate clicking on the <see cref="Key">keyboard key</see> passed to the method.
		/// </summary>
		/// <param name="key">Represents <see cref="Key">keyboard key</see> to be simulated by this method</param>
		public virtual void SendKey(Key key)
		{
			if (key == null)
			{
				return;
			}

			// special handle for LANG key, we must change it, not send it
			if (key.Equals(Key.LANG))
			{
				// The new language takes effect asynchronously; the layout is refreshed by the
				// LayoutChanged event rather than here.
				WindowsAPI.NextKeyboardLayout();
			}
			else
			{
				key.Send(CanUnlockSpecialKey);
			}

			// some key may change the layout (modifiers), so update it
			if (Layout != null)
			{
				// Only these modifiers change which characters the keys show; other keys leave the
				// layout as is.
				if (key.Equals(Key.SHIFT) || key.Equals(Key.CTRL) || key.Equals(Key.ALT) || key.Equals(Key.ALT_GR))
				{
					this.ForceUpdateLayout();
				}
			}
			
			// Subscribers are notified after the key has been sent and the layout refreshed.
			OnClickFunction(key);
		}

		/// <summary>
		/// forcibly update the layout of the VirtualKeyboard, useful for language switch key
		/// </summary>
		public void ForceUpdateLayout()
		{
			UpdateLayout((long)WindowsAPI.GetInputLanguage());
		}

		/// <summary>
		/// Gets the current <see cref="VirtualKeyboard.Layout">keyboard layout</see>.
		/// </summary>
		/// <value>
		/// An instanse of <see cref="KeyboardLayout">keyboard layout</see> class represents current
		/// <see cref="VirtualKeyboard.Layout">keyboard layout</see>.
		/// </value>
		public KeyboardLayout Layout
		{
			get { return (KeyboardLayout)GetValue(LayoutProperty); }
			private set { SetValue(LayoutProperty, value); }
		}

		/// <summary>
		/// Gets or sets the Default layout for a <see cref="VirtualKeyboard">VirtualKeyboard</see>.
		/// </summary>
		/// <value>
		/// The Default layout for a <see cref="VirtualKeyboard">VirtualKeyboard</see>.
		/// </value>
		[Obsolete("This property is obsolete; use property TemplateLayout")]
		public KeyboardLayout DefaultLayout
		{
			get { return (KeyboardLayout)GetValue(DefaultLayoutProperty); }
			set { SetValue(DefaultLayoutProperty, value); }
		}

		/// <summary>
		/// Gets or sets a value indicating whether the virtual keyboard is used as a stand-alone program.
		/// </summary>
		/// <value>
		///   <c>true</c> if this is a stand-alone program; otherwise, <c>false</c>.
		/// </value>
		public bool IsStandAlone
		{
			get { return (bool)GetValue(IsStandAloneProperty); }
			set { SetValue(IsStandAloneProperty, value); }
		}

		/// <summary>
		/// Gets or sets a value indicating whether [can unlock special key], special keys are alt,
		/// ctrl, etc. shift key is not included, for safety.
		/// </summary>
		/// <value><c>true</c> if [can unlock special key]; otherwise, <c>false</c>.</value>
		public bool CanUnlockSpecialKey
		{
			get { return (bool)GetValue(CanUnlockSpecialKeyProperty); }
			set { SetValue(CanUnlockSpecialKeyProperty, value); }
		}

		/// <summary>
		/// Called when [click command executed].
		/// </summary>
		/// <param name="sender">The sender.</param>
		/// <param name="e">The <see cref="ExecutedRoutedEventArgs" /> instance containing the event data.</param>
		private static void OnClickCommandExecuted(object sender, ExecutedRoutedEventArgs e)
		{
			// Assumes the command always comes from a ButtonBase; any other source throws a
			// NullReferenceException here.
			Key key = (e.OriginalSource as System.Windows.Controls.Primitives.ButtonBase).Content as Key;
			if (key != null)
			{
				(sender as VirtualKeyboard).SendKey(key);
			}
		}

		/// <summary>
		/// Called when [is stand alone property changed callback].
		/// </summary>
		/// <param name="d">The dependency object.</param>
		/// <param name="e">The <see cref="DependencyPropertyChangedEventArgs" /> instance containing the event data.</param>
        private static void IsStandAlonePropertyChangedCallback(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            // Keeps WindowsAPI in step when IsStandAlone changes after the template has been
            // applied.
            WindowsAPI.setStandAlone((bool)e.NewValue);
        }

		/// <summary>
		/// Called when [click function].
		/// </summary>
		/// <param name="key">The virtual key pressed.</param>
        internal void OnClickFunction(Key key)
        {
            if (KeyPressed != null)
                KeyPressed(this, new VirtualKeyEventArgs(key));
        }

        private void WindowsAPI_LayoutChanged(object sender, System.EventArgs e)
        {
            ForceUpdateLayout();
        }

		/// <summary>
		/// Update layout ring key appearance, from List, the next in ring will be selected
		/// </summary>
		/// <param name="layoutRingKey">layout ring key</param>
		public void UpdateLayoutRingKeyAppearance(LayoutRingKey layoutRingKey)
		{
			if (layoutRingKey == null)
			{
				return;
			}

			layoutRingKey.Content = "";
			layoutRingKey.Image = null;

			// if the layout ring is not active
			if (layoutRingKey == null || LayoutRing == null || LayoutRing.Count == 0)
			{
				return;
			}

			// get next from layout ring
			int nextIndex = (LayoutRingIndex + 1) % LayoutRing.Count;
			KeyboardLayout next = LayoutRing[nextIndex];

			// display image if it is provided as XAML resource
			if (!string.IsNullOrEmpty(next.Image))
			{
				// An image takes priority over a label; Content is cleared so both are not shown
				// at once.
				layoutRingKey.Image = next.Image;
				layoutRingKey.Content = null;
				return;
			}

			// display text
			if (!string.IsNullOrEmpty(next.Label))
			{
				layoutRingKey.Content = next.Label;
				layoutRingKey.Image = null;
				return;
			}

			// nothing
			layoutRingKey.Content = "";
			layoutRingKey.Image = null;
		}
	}
}
