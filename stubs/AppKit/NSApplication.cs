// Stand-in for macOS running a Xamarin.Mac program: loads Main.storyboard, creates its classes by their
// [Register] names, joins outlets, actions and segues, and lets a person use the windows by typed commands
// (what a command awaits runs on the main thread before the next command is read).
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Xml.Linq;
using Foundation;

namespace AppKit
{
	public class NSApplication : NSObject
	{
		const BindingFlags Members = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.IgnoreCase;

		static XElement xStoryboard;
		static readonly List<NSWindow> lstWindows = new List<NSWindow> ();
		static readonly NSWindow menu = new NSWindow ();
		static readonly MainLoop mainLoop = new MainLoop ();

		public static NSApplication SharedApplication { get; } = new NSApplication ();

		public NSApplicationDelegate Delegate { get; set; }

		/// <summary>
		/// Does nothing in this stub, whereas the Xamarin.Mac NSApplication.Init sets up the native
		/// runtime and bridge and must be called before any other AppKit class is used.
		/// </summary>
		public static void Init ()
		{
		}

		public static void Main (string[] args)
		{
			xStoryboard = XDocument.Load (Path.Combine (AppContext.BaseDirectory, "Main.storyboard")).Root;
			SynchronizationContext.SetSynchronizationContext (mainLoop);
			lock (MainThreadLock)
			{
				Load (xStoryboard.Descendants ("application").First ().Parent, menu);
				Open ((string) xStoryboard.Attribute ("initialViewController"));
				SharedApplication.Delegate.DidFinishLaunching (new NSNotification ());
			}
			string strLine;
			while ((strLine = Console.ReadLine ()) != null && strLine.Trim () != "quit")
			{
				lock (MainThreadLock)
				{
					try
					{
						Execute (strLine.Trim ().Split (' ', 3));
					}
					catch (TargetInvocationException ex)
					{
						Console.WriteLine ("exception: " + ex.InnerException);
					}
				}
				mainLoop.RunUntilIdle ();
			}
			lock (MainThreadLock)
			{
				SharedApplication.Delegate.WillTerminate (new NSNotification ());
			}
			Environment.Exit (0);
		}

		internal static void CloseFrontWindow ()
		{
			lstWindows.RemoveAt (lstWindows.Count - 1);
		}

		static void Open (string strId)
		{
			NSWindow window = new NSWindow ();
			Load (xStoryboard.Descendants ().First (x => (string) x.Attribute ("id") == strId), window);
			NSViewController controller = (NSViewController) window.Objects[strId];
			window.ContentViewController = controller;
			controller.View.Window = window;
			lstWindows.Add (window);
			controller.AwakeFromNib ();
			controller.ViewDidLoad ();
			controller.ViewDidAppear ();
		}

		static void Load (XElement xScene, NSWindow window)
		{
			foreach (XElement x in xScene.DescendantsAndSelf ())
			{
				string strId = (string) x.Attribute ("id");
				NSObject obj = Make (x, window.Objects);
				if (strId == null || obj == null)
				{
					continue;
				}
				window.Objects[strId] = obj;
				if (obj is NSView view && (string) x.Attribute ("key") != "view")
				{
					view.Hidden = (string) x.Attribute ("hidden") == "YES";
					window.Order.Add (strId);
				}
				if (obj is NSControl control)
				{
					control.Enabled = (string) x.Attribute ("enabled") != "NO";
				}
			}
			foreach (XElement x in xScene.Descendants ("connections").SelectMany (x => x.Elements ()))
			{
				NSObject source = window.Objects[(string) x.Parent.Parent.Attribute ("id")];
				string strDestination = (string) x.Attribute ("destination");
				switch (x.Name.LocalName)
				{
					case "outlet":
						source.GetType ().GetProperty ((string) x.Attribute ("property"), Members).SetValue (source, window.Objects[strDestination]);
						break;
					case "action":
						source.Target = window.Objects[(string) x.Attribute ("target")];
						source.Action = (string) x.Attribute ("selector");
						break;
					case "segue":
						source.Segue = strDestination;
						break;
				}
			}
		}

		static NSObject Make (XElement x, Dictionary<string, NSObject> dictObjects)
		{
			string strTitle = (string) x.Attribute ("title") ?? (string) x.Elements ().FirstOrDefault (e => (string) e.Attribute ("key") is "cell" or "headerCell")?.Attribute ("title") ?? string.Empty;
			switch (x.Name.LocalName)
			{
				case "application":
					return SharedApplication;
				case "customObject":
					return (NSObject) Activator.CreateInstance (Registered ((string) x.Attribute ("customClass")));
				case "viewController":
					return (NSObject) Activator.CreateInstance (Registered ((string) x.Attribute ("customClass")), IntPtr.Zero);
				case "view":
					NSView view = new NSView ();
					((NSViewController) dictObjects[(string) x.Parent.Attribute ("id")]).View = view;
					return view;
				case "menuItem":
					return new NSMenuItem { Title = strTitle };
				case "button":
				case "popUpButton":
					NSButton button = x.Name.LocalName == "button" ? new NSButton () : new NSPopUpButton ();
					XElement xCell = x.Element ("buttonCell");
					button.StringValue = strTitle;
					button.IsCheckbox = (string) xCell?.Attribute ("type") == "check";
					button.State = (string) xCell?.Attribute ("state") == "on" ? NSCellStateValue.On : NSCellStateValue.Off;
					if (xCell?.Attribute ("id") != null)
					{
						dictObjects[(string) xCell.Attribute ("id")] = button.Cell;
					}
					return button;
				case "textField":
					return new NSTextField { StringValue = strTitle };
				case "progressIndicator":
					return new NSProgressIndicator ();
				case "tableView":
					return new NSTableView ();
				case "tableColumn":
					NSTableColumn column = new NSTableColumn { Title = strTitle, Hidden = (string) x.Attribute ("hidden") == "YES" };
					((NSTableView) dictObjects[(string) x.Ancestors ("tableView").First ().Attribute ("id")]).Columns.Add (column);
					return column;
			}
			return null;
		}

		static Type Registered (string strName)
		{
			return Assembly.GetEntryAssembly ().GetTypes ().First (t => t.GetCustomAttribute<RegisterAttribute> ()?.Name == strName);
		}

		static void Execute (string[] astrCommand)
		{
			string strId = astrCommand.Length > 1 ? astrCommand[1] : string.Empty;
			string strText = astrCommand.Length > 2 ? astrCommand[2] : string.Empty;
			NSWindow window = lstWindows[lstWindows.Count - 1];
			NSObject obj = window.Objects.GetValueOrDefault (strId) ?? menu.Objects.GetValueOrDefault (strId);
			if (obj is NSButtonCell cell)
			{
				obj = cell.Button;
			}
			switch (astrCommand[0])
			{
				case "show":
					Show (window);
					return;
				case "click":
				case "select":
				case "type":
					break;
				default:
					Console.WriteLine ("unknown command: " + astrCommand[0]);
					return;
			}
			if (obj == null)
			{
				Console.WriteLine ("unknown id: " + strId);
				return;
			}
			if (obj is NSControl control && (control.Hidden || !control.Enabled))
			{
				Console.WriteLine (strId + " is " + (control.Hidden ? "hidden" : "disabled") + ": nothing happens");
				return;
			}
			if (astrCommand[0] == "select" && obj is NSPopUpButton popup)
			{
				if (!popup.Items.Any (x => x.Title == strText))
				{
					Console.WriteLine (strId + " has no item " + strText);
					return;
				}
				popup.SelectItem (strText);
			}
			else if (astrCommand[0] == "type" && obj is NSTextField field)
			{
				field.StringValue = strText;
			}
			else if (astrCommand[0] == "click" && obj is NSButton button && button.IsCheckbox)
			{
				button.State = button.State == NSCellStateValue.On ? NSCellStateValue.Off : NSCellStateValue.On;
			}
			else if (astrCommand[0] != "click" || !(obj is NSButton || obj is NSMenuItem))
			{
				Console.WriteLine ("cannot " + astrCommand[0] + " " + strId);
				return;
			}
			Send (obj);
		}

		static void Send (NSObject sender)
		{
			if (sender.Segue != null)
			{
				Open (sender.Segue);
				return;
			}
			for (Type t = sender.Target?.GetType (); t != null; t = t.BaseType)
			{
				MethodInfo method = t.GetMethods (Members | BindingFlags.DeclaredOnly).FirstOrDefault (m => m.GetCustomAttribute<ActionAttribute> ()?.Selector == sender.Action);
				if (method != null)
				{
					method.Invoke (sender.Target, new object[] { sender });
					return;
				}
			}
		}

		static void Show (NSWindow window)
		{
			Console.WriteLine ("window: " + (window.ContentViewController.Title ?? window.ContentViewController.GetType ().Name));
			foreach (string strId in window.Order)
			{
				NSView view = (NSView) window.Objects[strId];
				string strMarks = (view.Hidden ? " (hidden)" : string.Empty) + (view is NSControl c && !c.Enabled ? " (disabled)" : string.Empty);
				switch (view)
				{
					case NSPopUpButton popup:
						Console.WriteLine (strId + ": pop-up " + string.Join (" | ", popup.Items.Select (x => (x == popup.SelectedItem ? "*" : string.Empty) + "\"" + x.Title + "\"")) + strMarks);
						break;
					case NSButton button:
						Console.WriteLine (strId + ": " + (button.IsCheckbox ? "checkbox \"" + button.StringValue + "\" " + (button.State == NSCellStateValue.On ? "on" : "off") : "button \"" + button.StringValue + "\"") + strMarks);
						break;
					case NSTextField field:
						Console.WriteLine (strId + ": text \"" + field.StringValue + "\"" + strMarks);
						break;
					case NSProgressIndicator progress:
						Console.WriteLine (strId + ": progress " + progress.DoubleValue + strMarks);
						break;
					case NSTableView table:
						NSTableColumn[] columns = table.Columns.Where (x => !x.Hidden).ToArray ();
						Console.WriteLine (strId + ": table" + strMarks);
						Console.WriteLine ("  columns: " + string.Join (" | ", columns.Select (x => x.Title.Trim ())));
						for (nint row = 0; row < table.RowCount; row++)
						{
							table.RowViews[row] = new NSTableRowView ();
							string strCells = string.Join (" | ", columns.Select (x => (table.Delegate?.GetViewForItem (table, x, row) as NSControl)?.StringValue));
							NSColor colour = table.RowViews[row].BackgroundColor;
							Console.WriteLine ("  row " + row + ": " + strCells + (colour == null ? string.Empty : " [" + colour.Name + "]"));
						}
						break;
				}
			}
		}
	}

	sealed class MainLoop : SynchronizationContext
	{
		readonly BlockingCollection<(SendOrPostCallback, object)> queue = new BlockingCollection<(SendOrPostCallback, object)> ();
		int nOperations;

		public override void Post (SendOrPostCallback d, object state)
		{
			queue.Add ((d, state));
		}

		public override void OperationStarted ()
		{
			nOperations++;
		}

		public override void OperationCompleted ()
		{
			nOperations--;
		}

		public void RunUntilIdle ()
		{
			while (nOperations > 0 || queue.Count > 0)
			{
				(SendOrPostCallback d, object state) = queue.Take ();
				lock (NSObject.MainThreadLock)
				{
					try
					{
						d (state);
					}
					catch (Exception ex)
					{
						Console.WriteLine ("exception: " + ex);
					}
				}
			}
		}
	}
}
