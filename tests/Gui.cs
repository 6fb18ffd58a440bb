using System;
using System.Linq;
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
		/// When the next visible dialog of type T shows, Fill sets it up, and it answers Response
		/// until it closes (a file chooser takes a file only once it has selected it).
		/// </summary>
		public static void Answer<T> (ResponseType Response, Action<T> Fill = null) where T : Dialog
		{
			bool myFilled = false;
			GLib.Timeout.Add (50, delegate
			{
				T myDialog = Window.ListToplevels ().OfType<T> ().FirstOrDefault (myWindow => myWindow.Visible);
				if (myDialog == null)
				{
					return ! myFilled;
				}
				if (myFilled)
				{
					myDialog.Respond (Response);
				}
				else if (Fill != null)
				{
					Fill (myDialog);
				}
				myFilled = true;
				return true;
			});
		}

		/// <summary>
		/// Clicks a toolbar button.
		/// </summary>
		public static void Click (ToolButton Button)
		{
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
