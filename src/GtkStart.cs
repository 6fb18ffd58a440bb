/*
 * Program entry that initialises GTK, creates and loads the main window, quits the main loop when
 * that window is closed, and runs the loop.
 */
using Gtk;
using Gdk;
namespace LessonPlanGtk
	{
	public class GtkStart
		{
	  	    public static void Main (string[] args) 
		    {	   
			        Gtk.Application.Init();
			        MainForm Win1 = new MainForm();
			        Win1.DeleteEvent += new DeleteEventHandler (delete_cb);
					Win1.Load();
			        Gtk.Application.Run();
		    }


			static void delete_cb (object o, DeleteEventArgs args) 
			{
				Gtk.Application.Quit ();
			}
		}
	}
