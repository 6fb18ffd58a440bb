/*
 * Wraps a TextViewEx, built with the shared editor bar, in an etched scrolled window inside a
 * one-pixel-bordered box.
 */
using Gtk;
using Gdk;
using Pango;
using undolib;


namespace LessonPlanGtk
{
	public class TextViewPlus : VBox
	{
		public TextViewEx TextView;

		public TextViewPlus (TextViewEditor FormToolBar)
		{
			this.TextView = new TextViewEx (FormToolBar);
			this.BorderWidth = 1;
			ScrolledWindow sw = new ScrolledWindow ();
			sw.ShadowType = Gtk.ShadowType.EtchedIn;
			sw.Add (this.TextView);
			this.Add (sw);
		}
	}
}
