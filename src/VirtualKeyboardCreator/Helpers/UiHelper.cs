using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Text.RegularExpressions;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Navigation;
using System.Windows.Threading;
using VirtualKeyboardCreator.Presentation.Resources.Lang;

namespace VirtualKeyboardCreator.Helpers
{
	public static class UiHelper
	{
		public const string MainWindowName = "MainWindowName";
		[DllImport("psapi.dll")]
		private static extern int EmptyWorkingSet(IntPtr hwProc);

		/// <summary>
		/// Check if an email is valid : must not be null and must respect the pattern.
		/// </summary>
		public static bool IsEmailValid(string email)
		{
			// A null address is matched as an empty string, so the pattern alone decides whether
			// empty input passes.
			return Regex.IsMatch(email ?? string.Empty, Lng.WpfEmailRegexPattern);
		}

		public static string ToShortString(this TimeSpan timeSpan)
		{
			// Only the hour, minute and second components are passed, so whole days are not shown:
			// 1 day 2 h 5 min formats with 2 hours.
			return string.Format(Lng.WpfTimeSpanShortFormatString, timeSpan.Hours, timeSpan.Minutes, timeSpan.Seconds);
		}

		public static string ToLongString(this TimeSpan timeSpan)
		{
			return string.Format(Lng.WpfTimeSpanLongFormatString, timeSpan.Hours, timeSpan.Minutes, timeSpan.Seconds, timeSpan.Milliseconds);
		}

		public static Window? MainWindow
		{
			get { return GetOpenWindow(MainWindowName); }
		}

		public static void ActivateMainWindow()
		{
			// Requires an open window named MainWindowName; the lookup is repeated on every call.
			Action action = () => MainWindow!.Activate();
			// Activation must run on the thread that owns the windows, so calls from other threads
			// are queued on that dispatcher.
			if (!Application.Current.MainWindow.Dispatcher.CheckAccess())
				Application.Current.MainWindow.Dispatcher.BeginInvoke(action);
			else
				action();
		}

		public static Window? GetOpenWindow(string name)
		{
			// Returns the first window whose Name matches exactly, case-sensitive.
			foreach (Window window in Application.Current.Windows)
				if (window.Name.Equals(name))
					return window;
			return null;
		}

		public static bool IsWindowOpened<T>()
		{
			foreach (Window window in Application.Current.Windows)
				if (window is T)
					return true;
			return false;
		}

		public static void DoEvents()
		{
			// A synchronous call at Background priority returns only after queued work of higher
			// priority, such as layout and rendering, has run on this thread.
			Dispatcher.CurrentDispatcher.Invoke(DispatcherPriority.Background, new ThreadStart(delegate { }));
		}

		public static void ReduceMemoryUsage()
		{
			try
			{
				// Finalizers run after the collection so the memory they release is freed before
				// the working set is trimmed; any failure is ignored.
				GC.Collect();
				GC.WaitForPendingFinalizers();
				using (Process myProcess = Process.GetCurrentProcess())
					EmptyWorkingSet(myProcess.Handle);
			}
			catch
			{
				// Ignore
			}
		}

		public static void OpenUriInBrowser(object sender, RequestNavigateEventArgs e)
		{
			Navigate(e.Uri.ToString());

			// Marked handled so the hyperlink does not also navigate on its own.
			e.Handled = true;
		}

		public static void Navigate(string url)
		{
			// be careful, if a client open a url written in C#, it could be a vulnerability.
			if (url is null)
				return;
			try
			{
				// With shell execution the URL opens in the system's default handler;
				// start failures are ignored.
				Process.Start(new ProcessStartInfo(url) { UseShellExecute = true });
			}
			catch
			{
				// Ignore
			}
		}

		public static void Dispose(ItemsControl itemsControl)
		{
			if (itemsControl is null)
				return;
			// Items without a generated container, as in virtualized lists, are skipped.
			foreach (object? item in itemsControl.Items)
				if (itemsControl.ItemContainerGenerator.ContainerFromItem(item) is FrameworkElement container)
					container.DataContext = null;
		}

		public static T? FindAncestor<T>(DependencyObject? current) where T : DependencyObject
		{
			// The starting element itself counts as a match.
			do
			{
				if (current is T correctlyTyped)
					return correctlyTyped;
				current = VisualTreeHelper.GetParent(current);
			} while (current is not null);
			return null;
		}

		public static T? FindChild<T>(DependencyObject? current) where T : DependencyObject
		{
			if (current is T yes)
				return yes;
			// Direct children are checked before any deeper level, so a direct child wins over a
			// nested match.
			int visualChildrenCount = VisualTreeHelper.GetChildrenCount(current);
			for (int nVisualNumber = 0; nVisualNumber < visualChildrenCount; ++nVisualNumber)
			{
				DependencyObject visualChild = VisualTreeHelper.GetChild(current, nVisualNumber);
				if (visualChild is T)
					return (T)visualChild;
			}
			for (int nVisualNumber = 0; nVisualNumber < visualChildrenCount; ++nVisualNumber)
			{
				T? depedencyObject = FindChild<T>(VisualTreeHelper.GetChild(current, nVisualNumber));
				if (depedencyObject is not null)
					return depedencyObject;
			}
			return null;
		}

		public static FrameworkElement? FindAncestor(Type ancestorType, Visual visual)
		{
			// Subclasses of ancestorType also match; a match that is not a FrameworkElement yields
			// null.
			while (visual is not null && !ancestorType.IsInstanceOfType(visual))
			{
				visual = (Visual)VisualTreeHelper.GetParent(visual);
			}

			return visual as FrameworkElement;
		}

		public static FrameworkElement? GetParentByName(DependencyObject element, string name)
		{
			// This method will try to find the parent element based on a Name.
			if (VisualTreeHelper.GetParent(element) is FrameworkElement parent)
			{
				// Only ancestors are compared, and the search stops at the first parent that is
				// not a FrameworkElement.
				return parent.Name == name ? (parent) : GetParentByName(parent, name);
			}

			return null;
		}

		#region Drag and Drop

		static public object? GetObjectDataFromPoint(ListBox source, Point point)
		{
			return GetObjectDataFromPoint(source, point, out _);
		}

		static public object? GetObjectDataFromPoint(ListBox source, Point point, out UIElement? dataContainer)
		{
			dataContainer = null;
			if (source.InputHitTest(point) is UIElement element)
			{
				// UnsetValue marks "not found" because null can be a real item.
				object result = DependencyProperty.UnsetValue;

				// Since every item in an ListBox is an instance of ListBoxItem (a subclass of type 'UIElement'), 
				// loop the visual tree until we eventually find the UIElement whose parent is the source ListBox.
				while (result == DependencyProperty.UnsetValue)
				{
					if (element is null)
						return null;

					// Check for the ListBox item data at the current level.
					result = source.ItemContainerGenerator.ItemFromContainer(element);
					if (result == DependencyProperty.UnsetValue)
					{
						// That level did not point to an ListBox item, so ascend one level.
						element = VisualTreeHelper.GetParent(element) as UIElement;
					}
					// Reaching the ListBox itself means the point is over no item, such as empty
					// space.
					if (ReferenceEquals(element, source))
					{
						return null;
					}
				}

				if (!Equals(result, DependencyProperty.UnsetValue))
				{
					// We've found the data object.
					dataContainer = element;
					return result;
				}
			}
			return null;
		}

		public static FrameworkElement? GetItemContainer(ItemsControl itemsControl, Visual bottomMostVisual)
		{
			FrameworkElement? itemContainer = null;

			if (itemsControl is not null && bottomMostVisual is not null)
			{
				// Find index of ItemsControl item that was clicked
				// A panel control, like a StackPanel or a WrapPanel will be between the ItemsControl and the ItemControl item.

				// The ItemContainerGenerator.ContainerFromIndex() method works on IG.ItemContainerGenerator of the panel,
				// which is AWGpanel.ItemContainerGenerator for a panel control.

				// Get the bounds of the panel control within the ItemsControl
				if (itemsControl.Items.Count >= 1)
				{
					// The first container's type is taken as the container type, so an unrealized
					// first item gives null.
					DependencyObject? panelControlItem1 = itemsControl.ItemContainerGenerator.ContainerFromIndex(0);

					if (panelControlItem1 is not null)
					{
						// Find the item that was clicked in the ItemsControl
						itemContainer = FindAncestor(panelControlItem1.GetType(), bottomMostVisual);

						// itemContainer is a DependencyObject
						// itemsControl.ItemContainerGenerator.IndexFromContainer(itemContainer) return -1 because itemContainer is no of "itemsControl.ItemContainerGenerator" type, but 
						// of ItemContainerGenerator.ItemContainerGenerator. 
						// So, I need to obtain the DataContext object of itemContainer, search for the corresponding object in
						// "itemsControl.ItemContainerGenerator.ContainerFromIndex" to obtain the real item container and to finally get the index of it with 
						// itemsControl.ItemContainerGenerator.IndexFromContainer.
						if (itemContainer is not null)
						{
							if (itemContainer.DataContext is not null)
							{
								// Rejects an ancestor of the right type that belongs to a nested
								// control instead of this one.
								if (!ReferenceEquals(itemContainer, itemsControl.ItemContainerGenerator.ContainerFromItem(itemContainer.DataContext)))
								{
									itemContainer = null;
								}
							}
						}
					}
				}
			}

			return itemContainer;
		}

		public static bool HasVerticalOrientation(FrameworkElement? itemContainer)
		{
			// Defaults to vertical unless the parent is a horizontal StackPanel or WrapPanel.
			bool hasVerticalOrientation = true;
			if (itemContainer is not null)
			{
				if (VisualTreeHelper.GetParent(itemContainer) is Panel parentPanel)
				{
					if (parentPanel is StackPanel stackPanel)
					{
						hasVerticalOrientation = stackPanel.Orientation == System.Windows.Controls.Orientation.Vertical;
					}
					else if (parentPanel is WrapPanel wrapPanel)
					{
						hasVerticalOrientation = wrapPanel.Orientation == System.Windows.Controls.Orientation.Vertical;
					}
				}
			}

			return hasVerticalOrientation;
		}

		public static void InsertItemInItemsControl(ItemsControl itemsControl, object itemToInsert, int insertionIndex)
		{
			if (itemToInsert is not null)
			{
				// Move item into observable collection 
				// After doing the move in the ObservableCollection, AWG.Item[] will contain the moved item, but the
				// AWGpanel itemcontrol will still be bound to the old collection containing the non-moved item.
				IEnumerable? itemsControlItemSource = itemsControl.ItemsSource;
				// Once ItemsSource is set, Items cannot be changed directly, so the source
				// collection is edited.
				if (itemsControlItemSource is null)
					itemsControl.Items.Insert(insertionIndex, itemToInsert);
				else
				{
					if (itemsControlItemSource is IList iList)
						iList.Insert(insertionIndex, itemToInsert);
					else
					{
						Type type = itemsControlItemSource.GetType();
						// IList has not been found, try IList of T
						if (type.GetInterface("IList`1") is not null)
						{
							object? addResult = type.GetMethod("Insert").Invoke(itemsControlItemSource, new object?[] { insertionIndex, itemToInsert });
						}
					}
				}
		    }
		}

		public static int[] RemoveItemFromItemsControl(ItemsControl itemsControl, IEnumerable<object>? itemsToRemove)
		{
			List<int> results = new();
			// Each removal shifts later items, so indices are relative to the list after earlier
			// removals: items at 2 and 3 give [2, 2].
			foreach (object? itemToRemove in itemsToRemove ?? Enumerable.Empty<object>())
				results.Add(RemoveItemFromItemsControl(itemsControl, itemToRemove));
			return results.ToArray();
		}

		public static int RemoveItemFromItemsControl(ItemsControl itemsControl, object? itemToRemove)
		{
			int removeIndex = -1;

			if (itemToRemove is not null)
			{
				// The index comes from the displayed Items and is applied to the source, so both
				// must share the same order, with no sorting or filtering.
				removeIndex = itemsControl.Items.IndexOf(itemToRemove);
				if (removeIndex != -1)
				{
					// Remove the draggedItem object from the source ObservableCollection bound to the ItemsControl
					if (itemsControl.ItemsSource is not IEnumerable itemsControlItemsSource)
						itemsControl.Items.RemoveAt(removeIndex);
					else
					{
						if (itemsControlItemsSource is IList iList)
							iList.RemoveAt(removeIndex);
						else
						{
							Type type = itemsControlItemsSource.GetType();

							// IList has not been found, try IList of T
							if (type.GetInterface("IList`1") is not null)
							{
								object? addResult = type.GetMethod("RemoveAt").Invoke(itemsControlItemsSource, new object?[] { removeIndex });
							}
						}
					}
				}
			}

			return removeIndex;
		}

		public static bool IsInFirstHalf(FrameworkElement container, Point clickedPoint, bool hasVerticalOrientation)
		{
			// The point must be relative to the container.
			if (hasVerticalOrientation)
				return clickedPoint.Y < container.ActualHeight / 2;
			return clickedPoint.X < container.ActualWidth / 2;
		}

		public static bool IsMovementBigEnough(Point initialMousePosition, Point currentPosition)
		{
			// Exceeding the system drag threshold on either axis is enough.
			return Math.Abs(currentPosition.X - initialMousePosition.X) >= SystemParameters.MinimumHorizontalDragDistance ||
				Math.Abs(currentPosition.Y - initialMousePosition.Y) >= SystemParameters.MinimumVerticalDragDistance;
		}

		#endregion Drag and Drop
		public static string SecondsToString(double seconds)
		{
			if (seconds > 0)
			{
				// Fractions are truncated and minutes are not wrapped into hours: 3725.7 gives 62
				// minutes and 5 seconds; zero or less gives the indefinite text.
				int minutesLeft = (int)seconds / 60;
				int secondsLeft = (int)seconds % 60;
				return $"{minutesLeft}:{string.Format(Lng.WpfMinuteSecondsDetail, secondsLeft)}";
			}
			else
			{
				return Lng.WpfIndefiniteTime;
			}
		}
	}
}
