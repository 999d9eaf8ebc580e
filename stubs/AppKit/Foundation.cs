// Stand-in for Xamarin.Mac's Foundation (macOS only): the types and members VindData calls.
using System;

namespace Foundation
{
	[AttributeUsage (AttributeTargets.Class)]
	public class RegisterAttribute : Attribute
	{
		public RegisterAttribute (string name)
		{
			Name = name;
		}

		public string Name { get; }
	}

	[AttributeUsage (AttributeTargets.Property)]
	public class OutletAttribute : Attribute
	{
	}

	[AttributeUsage (AttributeTargets.Method)]
	public class ActionAttribute : Attribute
	{
		public ActionAttribute (string selector)
		{
			Selector = selector;
		}

		public string Selector { get; }
	}

	public class NSObject : IDisposable
	{
		public static readonly object MainThreadLock = new object ();

		internal NSObject Target;
		internal string Action;
		internal string Segue;

		public NSObject ()
		{
		}

		public NSObject (IntPtr handle)
		{
		}

		public virtual void AwakeFromNib ()
		{
		}

		public void InvokeOnMainThread (Action action)
		{
			lock (MainThreadLock)
			{
				action ();
			}
		}

		public void BeginInvokeOnMainThread (Action action)
		{
			// Runs the action at once on the calling thread, unlike Xamarin.Mac, which queues it
			// for the main thread and returns.
			InvokeOnMainThread (action);
		}

		public void Dispose ()
		{
		}
	}

	public class NSNotification : NSObject
	{
	}

	public class NSUrl : NSObject
	{
		public NSUrl (string url)
		{
			AbsoluteString = url;
		}

		public string AbsoluteString { get; }
	}
}
