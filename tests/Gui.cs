using System;
using System.Linq;
using System.Runtime.InteropServices;
using Gtk;

namespace LessonPlanGtk.Tests
{
	/// <summary>
	/// GTK is started once for all tests. A dialog that a handler runs modally is answered from a
	/// timeout while its Run() waits.
	/// </summary>
	public static class Gui
	{
		static Gui ()
		{
			Application.Init ();
		}

		/// <summary>
		/// Builds and shows the main window as GtkStart does.
		/// </summary>
		public static MainForm Start ()
		{
			MainForm myForm = new MainForm ();
			myForm.Load ();
			return myForm;
		}

		/// <summary>
		/// When the next visible dialog of exactly type T shows, Fill sets it up, and it answers
		/// Response until it closes (a file chooser takes a file only once it has selected it).
		/// </summary>
		public static void Answer<T> (ResponseType Response, Action<T> Fill = null) where T : Dialog
		{
			T myDialog = null;
			GLib.Timeout.Add (50, delegate
			{
				if (myDialog == null)
				{
					myDialog = (T) Window.ListToplevels ().FirstOrDefault (myWindow => myWindow.GetType () == typeof (T) && myWindow.Visible);
					if (myDialog != null && Fill != null)
					{
						Fill (myDialog);
					}
					return true;
				}
				if (! myDialog.Visible)
				{
					return false;
				}
				myDialog.Respond (Response);
				return true;
			});
		}

		/// <summary>
		/// Clicks a toolbar button, which must be sensitive.
		/// </summary>
		public static void Click (ToolButton Button)
		{
			if (! Button.Sensitive)
			{
				throw new InvalidOperationException (Button.Label + " is not sensitive");
			}
			GLib.Signal.Emit (Button, "clicked");
		}

		/// <summary>
		/// Every widget of type T inside Parent, in order.
		/// </summary>
		public static T[] Find<T> (Container Parent) where T : Widget
		{
			return Parent.Children.SelectMany (myChild => (myChild is T ? new[] { (T) myChild } : new T[0])
				.Concat (myChild is Container ? Find<T> ((Container) myChild) : new T[0])).ToArray ();
		}

		[DllImport ("libgdk-x11-2.0.so.0")]
		static extern IntPtr gdk_event_new (int Type);

		/// <summary>
		/// Sends a widget the release of a mouse button over it.
		/// </summary>
		public static void Release (Widget Target, uint Button)
		{
			IntPtr myEvent = gdk_event_new ((int) Gdk.EventType.ButtonRelease);
			Marshal.WriteIntPtr (myEvent, 8, Target.GdkWindow.Handle);
			Marshal.WriteInt32 (myEvent, 52, (int) Button);
			Target.ProcessEvent (new Gdk.EventButton (myEvent));
		}

		/// <summary>
		/// Sends a widget the pointer's entering or leaving it.
		/// </summary>
		public static void Cross (Widget Target, Gdk.EventType Type)
		{
			IntPtr myEvent = gdk_event_new ((int) Type);
			Marshal.WriteIntPtr (myEvent, 8, Target.GdkWindow.Handle);
			Target.ProcessEvent (new Gdk.EventCrossing (myEvent));
		}

		/// <summary>
		/// Chooses the item with this label in a menu that is popped up.
		/// </summary>
		public static void ChoosePopped (string Label)
		{
			MenuItem myItem = Window.ListToplevels ().Where (myWindow => myWindow.Visible).SelectMany (myWindow => Find<MenuItem> (myWindow))
				.First (myChoice => myChoice.Child is Label && ((Label) myChoice.Child).Text == Label);
			((Menu) myItem.Parent).Popdown ();
			myItem.Activate ();
		}

		/// <summary>
		/// Runs pending GTK events.
		/// </summary>
		public static void Flush ()
		{
			while (Application.EventsPending ())
			{
				Application.RunIteration ();
			}
		}
	}
}
