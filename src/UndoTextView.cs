/*
 * Keeps an undo history for a Gtk text view. Each buffer change stores a snapshot of the buffer's
 * encoded text and its selection start. Undo or Redo decodes a stored snapshot back into the
 * buffer and puts the cursor at its offset.
 */
using System;

namespace LessonPlanGtk
{
	[Serializable]
	public class UndoTextView : Undos
	{
        
        private Gtk.TextView myEntry;
		private objEntry mTextEntry = new objEntry();

		/// <summary>
		/// Set while Undo or Redo rewrite the buffer, so the Changed events they cause are not
		/// recorded as new history.
		/// </summary>
		internal bool ChangingUndo = false;

		public UndoTextView(Gtk.TextView sender) : base(sender)
		{
			// The history starts from what the view holds when its helper is made.
			this.mTextEntry.Text = TVBufferArchiver.CodeXML(sender.Buffer);
			this.mTextEntry.CursorPosition = 0;
            myEntry = sender;
            myEntry.Buffer.Changed += new EventHandler(Text_Different);
		}

		public objEntry TextEntry
		{
			get{return mTextEntry;}
			// Passes the outgoing entry to AddHistory under the name TextEntry before replacing
			// it, so each change keeps the prior snapshot.
			set
			{
				this.AddHistory("TextEntry",this.mTextEntry);
				this.mTextEntry = value;
			}
		}

        private void Text_Different(object sender, EventArgs e)
        {
            if (!ChangingUndo)
            {
                SetUndoObject();
                CanUndoRedo();
            }
        }

		public void SetUndoObject()
		{
            objEntry myObject = new objEntry();
            myObject.Text = TVBufferArchiver.CodeXML(myEntry.Buffer);
            Gtk.TextIter a, b;
            myEntry.Buffer.GetSelectionBounds(out a, out b);
            // Only the selection's start offset is kept, and Undo and Redo put back an empty
            // selection at that offset.
            myObject.CursorPosition = a.Offset;
			this.TextEntry = myObject;
		}

		public void Undo()
		{
			if (this.CanUndo)
			{
				ChangingUndo = true;
				this.HistoryUndo();
                myEntry.Buffer.Clear();
                TVBufferArchiver.DecodeXML(myEntry.Buffer, this.TextEntry.Text);
                Gtk.TextIter tmpIter = myEntry.Buffer.GetIterAtOffset(this.TextEntry.CursorPosition);
                myEntry.Buffer.SelectRange(tmpIter,tmpIter);
                ChangingUndo = false;
				this.CanUndoRedo();
			}
		}

		public void Redo()
		{
			if (this.CanRedo)
			{
				ChangingUndo = true;
				this.HistoryRedo();
                myEntry.Buffer.Clear();
                TVBufferArchiver.DecodeXML(myEntry.Buffer, this.TextEntry.Text);
                Gtk.TextIter tmpIter = myEntry.Buffer.GetIterAtOffset(this.TextEntry.CursorPosition);
                myEntry.Buffer.SelectRange(tmpIter, tmpIter);
                ChangingUndo = false;
                this.CanUndoRedo();
			}
		}

	}
}
