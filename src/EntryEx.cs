using System;
using System.Data;

using Gtk;

namespace LessonPlanGtk
{
	/// <summary>
	/// A text entry whose text is written back
	/// to a column of an associated DataRow
	/// </summary>
	public class EntryEx : Entry
	{
		public DataRow myRow = null;
		internal EventHandler TextChanged;

		public EntryEx()
		{
			TextChanged = new EventHandler(Text_Different);
			Changed += TextChanged;
		}

		private void Johhny5Alive(object sender, EventArgs e)
		{
		    // Writes to the column matching the widget's Name.
		    if (myRow != null) myRow[Name] = Text;
		}

		private void Text_Different(object sender, EventArgs e)
		{
			if (myRow != null) myRow[Name] = Text;
		}
		
		public void SetValue(DataRow row)
		{
			// detach the changed handler so the previous
			// row isn't changed while the text is replaced
			this.Changed -= TextChanged;
			
			myRow = row;
			Text = "";

			if (myRow != null)
			{
				Text = myRow[Name].ToString();

				// Undo history is reset only for entries in the main form that have an undo
				// record, so that undo cannot go back to text from another row.
				if (this.Toplevel.Name == "LessonPlanGtk_MainForm" && MainForm.EntryUndos.Contains(this))
				{
					UndoEntry ue = (UndoEntry)MainForm.EntryUndos[this];
					// Set text to Undo object
					ue.SetUndoObject();

					// Clear entry undo history
					ue.ClearHistory();

					// Set undo/redo buttons
					ue.CanUndoRedo();
				}
					
				// The handler is reattached only when a row is set. After a call with null, edits
				// are not written anywhere until a row is set again.
				Changed += TextChanged;
			}
		}
	}
}
