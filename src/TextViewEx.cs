/*
 * A text view that keeps its content, tags included, in one column of a DataRow. Every buffer
 * change is encoded to XML with TVBufferArchiver and written to the row. SetValue loads a row's
 * XML with that tracking detached. Focus events point the shared TextViewEditor at this view and
 * show or hide it. Pointer motion switches to a hand cursor over text tagged as a link.
 */
using System;
using Gtk;
using Gdk;
using System.Data;
using undolib;

namespace LessonPlanGtk
{
	public class TextViewEx : Gtk.TextView
	{
		internal TVTagTable Table;
		public TVBuffer newBuffer;
		/// <summary>
		/// Kept in a field so SetValue can detach and reattach the same delegate.
		/// </summary>
		internal EventHandler BufferChanged;		
		public DataRow myRow;
		public DataRow ParentRow;
		internal string myColumnName = "";

		private TextViewEditor EditToolBar;

		private Gdk.Cursor handCursor = new Gdk.Cursor(Gdk.CursorType.Hand2);
		private Gdk.Cursor regularCursor = new Gdk.Cursor(Gdk.CursorType.Xterm);
		/// <summary>
		/// Holds the last state, so the window cursor is set only when it changes.
		/// </summary>
		private bool hoveringOverLink = false;

		public TextViewEx (TextViewEditor FormToolBar) : base()
		{
			this.Table = new TVTagTable();
			this.newBuffer = new TVBuffer (this.Table);
			this.Buffer = newBuffer;
			this.RedrawOnAllocate = true;
			this.WrapMode = Gtk.WrapMode.WordChar;
			BufferChanged = new EventHandler (TextBuffer_Different);
			this.Buffer.Changed += BufferChanged;

			this.MotionNotifyEvent += new MotionNotifyEventHandler(OnMotionNotify);

			EditToolBar = FormToolBar;
			this.FocusOutEvent += new Gtk.FocusOutEventHandler(this.TextView_LostFocus);
			this.FocusInEvent += new Gtk.FocusInEventHandler(this.TextView_GainFocus);
		}

		
		private void OnMotionNotify(object sender, MotionNotifyEventArgs e) {
			// See if we're hovering over a link.  If so, change cursor
			int x, y;
			// GetIterAtLocation takes buffer coordinates, so widget coordinates are converted
			// first.
			this.WindowToBufferCoords(Gtk.TextWindowType.Widget, (int) e.Event.X, (int) e.Event.Y, out x, out y);
			SetCursorIfAppropriate(this, x, y);
		}
		
		private void SetCursorIfAppropriate(Gtk.TextView view, int x, int y) {
			bool hovering = false;
			Gtk.TextIter iter = view.GetIterAtLocation(x, y);
			Gtk.TextTag[] tags = iter.Tags;
			foreach (Gtk.TextTag tag in tags) {
				// Any tag whose name contains "link" counts as a link.
				if (tag.Name.IndexOf ("link") != -1) {
					hovering = true;
					break;
				}
			}
			
			if (hovering != this.hoveringOverLink) {
				hoveringOverLink = hovering;
				if (hoveringOverLink) {
					view.GetWindow(Gtk.TextWindowType.Text).Cursor = handCursor;
				} else {
					view.GetWindow(Gtk.TextWindowType.Text).Cursor = regularCursor;
				}
			}
		}
		
		private void TextBuffer_Different(object sender, EventArgs e) {
			if (myRow != null) {
				// The whole buffer is re-encoded on every change, not just the changed part.
				myRow [myColumnName] = TVBufferArchiver.CodeXML (this.Buffer);
			}
		}

		public void SetValue(DataRow row, string ColumnName) {
			// Detached first, so clearing and decoding do not write back into the old row or the
			// new one.
			this.Buffer.Changed -= BufferChanged;

			myRow = row;
			myColumnName = ColumnName;

			this.Buffer.Text = "";

			if (myRow != null) {
				TVBufferArchiver.DecodeXML (this.Buffer, myRow [myColumnName].ToString());

				// Undo history is reset only when the view sits in the main form and has an entry
				// in EntryUndos, making the loaded text the base state.
				if ((this.Toplevel.Name == "LessonPlanGtk_MainForm") &&
					(MainForm.EntryUndos.Contains (this))){
					UndoTextView Undos = (UndoTextView) MainForm.EntryUndos [this];
					Undos.SetUndoObject ();
					Undos.ClearHistory ();
					Undos.CanUndoRedo ();
				}
			}

			this.Buffer.Changed += BufferChanged;
		}

		/// <summary>
		/// Only hides the bars; TextView and sensitivity stay as they are until another view gains
		/// focus.
		/// </summary>
		private void TextView_LostFocus(object sender, FocusOutEventArgs args) {
			if (EditToolBar != null) {
				EditToolBar.Hide ();
				EditToolBar.MainMenu.Hide ();
			}
		}

		private void TextView_GainFocus(object sender, FocusInEventArgs args) {
			if (EditToolBar != null) {
				EditToolBar.TextView = this;
				EditToolBar.Sensitive = EditToolBar.MainMenu.Sensitive = true;
				EditToolBar.ShowAll ();
				EditToolBar.MainMenu.Show ();
			}
		}

	}
}
