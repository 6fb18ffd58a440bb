using System;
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
		/// When the next visible dialog of type T shows, Fill sets it up and it answers Response.
		/// </summary>
		public static void Answer<T> (ResponseType Response, Action<T> Fill = null) where T : Dialog
		{
			GLib.Timeout.Add (50, delegate
			{
				foreach (Window myWindow in Window.ListToplevels ())
				{
					T myDialog = myWindow as T;
					if (myDialog != null && myDialog.Visible)
					{
						if (Fill != null)
						{
							Fill (myDialog);
						}
						myDialog.Respond (Response);
						return false;
					}
				}
				return true;
			});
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
