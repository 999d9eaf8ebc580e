// Stand-in for Xamarin.Mac's AppKit controls (macOS only): the types and members VindData calls,
// each control holding its own state.
using System;
using System.Collections.Generic;
using System.Linq;
using Foundation;

namespace AppKit
{
	public enum NSCellStateValue
	{
		Mixed = -1,
		Off = 0,
		On = 1
	}

	public enum NSAlertStyle
	{
		Warning,
		Informational,
		Critical
	}

	public class NSColor : NSObject
	{
		NSColor (string name)
		{
			Name = name;
		}

		public string Name { get; }

		public static NSColor Clear { get; } = new NSColor ("Clear");
		public static NSColor SystemBlue { get; } = new NSColor ("SystemBlue");
		public static NSColor SystemGreen { get; } = new NSColor ("SystemGreen");
		public static NSColor SystemRed { get; } = new NSColor ("SystemRed");
	}

	public class NSView : NSObject
	{
		public bool Hidden { get; set; }
		public string Identifier { get; set; }
		public NSWindow Window { get; set; }
	}

	public class NSControl : NSView
	{
		public bool Enabled { get; set; } = true;
		public string StringValue { get; set; } = string.Empty;
	}

	public class NSTextField : NSControl
	{
		public NSColor BackgroundColor { get; set; }
		public NSColor TextColor { get; set; }
		public bool Bordered { get; set; }
		public bool Selectable { get; set; }
		public bool Editable { get; set; }

		public bool BecomeFirstResponder ()
		{
			return true;
		}
	}

	public class NSButtonCell : NSObject
	{
		internal NSButton Button;

		public NSCellStateValue State { get; set; }
		public bool Enabled { get; set; } = true;
	}

	public class NSButton : NSControl
	{
		internal bool IsCheckbox;

		public NSButton ()
		{
			Cell = new NSButtonCell { Button = this };
		}

		public NSButtonCell Cell { get; }

		public NSCellStateValue State
		{
			get { return Cell.State; }
			set { Cell.State = value; }
		}
	}

	public class NSMenuItem : NSObject
	{
		public string Title { get; set; }
	}

	public class NSPopUpButton : NSButton
	{
		internal readonly List<NSMenuItem> Items = new List<NSMenuItem> ();

		public NSMenuItem SelectedItem { get; private set; }

		public void RemoveAllItems ()
		{
			Items.Clear ();
			SelectedItem = null;
		}

		public void AddItem (string title)
		{
			Items.Add (new NSMenuItem { Title = title });
			SelectedItem ??= Items[0];
		}

		public void SelectItem (string title)
		{
			SelectedItem = Items.FirstOrDefault (x => x.Title == title) ?? SelectedItem;
		}
	}

	public class NSProgressIndicator : NSView
	{
		public double DoubleValue { get; set; }
	}

	public class NSTableColumn : NSObject
	{
		public string Title { get; set; }
		public bool Hidden { get; set; }
		public double Width { get; set; }

		public void SizeToFit ()
		{
		}
	}

	public class NSTableRowView : NSView
	{
		public NSColor BackgroundColor { get; set; }
	}

	public class NSTableViewDataSource : NSObject
	{
		public virtual nint GetRowCount (NSTableView tableView)
		{
			return 0;
		}
	}

	public class NSTableViewDelegate : NSObject
	{
		public virtual NSView GetViewForItem (NSTableView tableView, NSTableColumn tableColumn, nint row)
		{
			return null;
		}
	}

	public class NSTableView : NSControl
	{
		internal readonly List<NSTableColumn> Columns = new List<NSTableColumn> ();
		internal readonly Dictionary<nint, NSTableRowView> RowViews = new Dictionary<nint, NSTableRowView> ();

		public NSTableViewDataSource DataSource { get; set; }
		public NSTableViewDelegate Delegate { get; set; }

		public nint RowCount
		{
			get { return DataSource?.GetRowCount (this) ?? 0; }
		}

		public NSTableColumn[] TableColumns ()
		{
			return Columns.ToArray ();
		}

		public void ReloadData ()
		{
			// Only drops the cached row views, whereas AppKit would also ask the data source and
			// delegate again.
			RowViews.Clear ();
		}

		public NSView MakeView (string identifier, NSObject owner)
		{
			// Always null here, while AppKit returns a registered or reused view for the
			// identifier when it has one.
			return null;
		}

		public NSTableRowView GetRowView (nint row, bool makeIfNecessary)
		{
			// Unlike AppKit, which gives null when makeIfNecessary is false and the row is not
			// loaded, this always creates and caches a row view.
			if (!RowViews.ContainsKey (row))
			{
				RowViews[row] = new NSTableRowView ();
			}
			return RowViews[row];
		}
	}

	public class NSWindow : NSObject
	{
		internal readonly Dictionary<string, NSObject> Objects = new Dictionary<string, NSObject> ();
		internal readonly List<string> Order = new List<string> ();

		public NSViewController ContentViewController { get; set; }
		public NSObject AccessibilityCloseButton { get; } = new NSButtonCell ();
		public NSObject AccessibilityFullScreenButton { get; } = new NSButtonCell ();
	}

	public class NSViewController : NSObject
	{
		public NSViewController (IntPtr handle) : base (handle)
		{
		}

		public string Title { get; set; }
		public NSView View { get; set; }
		public virtual NSObject RepresentedObject { get; set; }

		public virtual void ViewDidLoad ()
		{
		}

		public virtual void ViewDidAppear ()
		{
		}

		public void DismissViewController (NSViewController viewController)
		{
			NSApplication.CloseFrontWindow ();
		}
	}

	public class NSApplicationDelegate : NSObject
	{
		public virtual void DidFinishLaunching (NSNotification notification)
		{
		}

		public virtual void WillTerminate (NSNotification notification)
		{
		}
	}

	public class NSAlert : NSObject
	{
		readonly List<string> lstButtons = new List<string> ();

		public NSAlertStyle AlertStyle { get; set; }
		public string MessageText { get; set; }
		public string InformativeText { get; set; }

		public NSButton AddButton (string title)
		{
			lstButtons.Add (title);
			return new NSButton { StringValue = title };
		}

		public nint RunModal ()
		{
			if (lstButtons.Count == 0)
			{
				lstButtons.Add ("OK");
			}
			Console.WriteLine ("alert (" + AlertStyle + "): " + MessageText);
			foreach (string strLine in (InformativeText ?? string.Empty).Split ('\n'))
			{
				Console.WriteLine ("  " + strLine);
			}
			Console.WriteLine ("buttons: " + string.Join (" | ", lstButtons));
			// Reads a button title from standard input instead of showing a dialog; an unknown or
			// empty line counts as the first button, 1000, which is AppKit's first-button return
			// value.
			return 1000 + Math.Max (0, lstButtons.IndexOf (Console.ReadLine ()?.Trim ()));
		}
	}

	public class NSWorkspace : NSObject
	{
		public static NSWorkspace SharedWorkspace { get; } = new NSWorkspace ();

		public bool OpenUrl (NSUrl url)
		{
			Console.WriteLine ("open: " + url.AbsoluteString);
			return true;
		}
	}
}
