using System;
using undolib;
using Gtk;

namespace LessonPlanGtk
{
	
	//Where the entry is specific to itself
	[Serializable()]
	public class UndoEntry : Undos
	{
		
		
		//Current Undo Object
		private objEntry mTextEntry; //Class we are using
		
		private Entry myEntry;
		
		internal bool ChangingUndo = false;
		
		public UndoEntry(Entry sender) : base(sender){
			mTextEntry = new objEntry();
			// The history starts from what the entry holds when its helper is made.
			mTextEntry.Text = sender.Text;
			mTextEntry.CursorPosition = sender.CursorPosition;
			
			myEntry = sender; 
			myEntry.Changed += new EventHandler(Text_Different);
		}
		
		//Current Object
		public objEntry TextEntry{
			get{
				return mTextEntry;
			}
			// Every assignment first pushes the previous snapshot onto the history through
			// AddHistory, so the setter records each change.
			set{
				AddHistory("TextEntry",mTextEntry);
				mTextEntry = value;

				
			}
		}
		//End current object
		
		
		//Records the entry's text when it changes, unless the change comes from an undo or redo
		private void Text_Different(object sender, EventArgs e){
			// Text set by Undo or Redo fires Changed too, and this flag keeps those changes out of
			// the history.
			if (ChangingUndo == false){
				SetUndoObject();
				
				CanUndoRedo();
			}
		}
		public void SetUndoObject(){
			
			objEntry myTextObject = new objEntry();
			myTextObject.Text = myEntry.Text;
			// The +1 accounts for the cursor position not yet counting the character just typed
			// when Changed fires.
			myTextObject.CursorPosition = myEntry.CursorPosition + 1;
			TextEntry = myTextObject;
		}
		
		
		
		//New Undo and Redo
		//Undo
		public void Undo(){
			if (CanUndo){
				// Set before the text changes and cleared after, so the assignment below is not
				// recorded as a new change.
				ChangingUndo = true;

				HistoryUndo();
				
				myEntry.Text = TextEntry.Text;
				myEntry.SelectRegion(TextEntry.CursorPosition,TextEntry.CursorPosition);

				ChangingUndo = false;
				
				CanUndoRedo();
			}
		}//End Undo

		
		//Redo
		public void Redo(){
			if (CanRedo){
				ChangingUndo = true;
								
				HistoryRedo();
				
				myEntry.Text = TextEntry.Text;
				myEntry.SelectRegion(TextEntry.CursorPosition,TextEntry.CursorPosition);

				ChangingUndo = false;
				
				CanUndoRedo();
			}
			
		}//End Redo
		//End Undo and Redo

		
		
		
		
	}
}
