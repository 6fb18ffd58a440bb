using undolib;
using Gtk;

namespace LessonPlanGtk
{
	//The undo object contains the List of undo's, the redo's and the current object
	//all that the window needs to do is check the undo and redo privies to see if it can
	//undo or redo
	public class Undos : Entity
	{
		private Widget myWidget;
		
		public Undos(Widget sender){
			myWidget = sender;
			myWidget.FocusInEvent += new FocusInEventHandler(FocusIn);
			myWidget.FocusOutEvent += new FocusOutEventHandler(FocusOut);
		}
		
		private void FocusIn(object sender, FocusInEventArgs e){
			CanUndoRedo();
		}
		
		private void FocusOut(object sender, FocusOutEventArgs e){
			// Acts only when the widget sits in the window named "LessonPlanGtk_MainForm", because
			// the cast and its menu fields depend on that.
			if (myWidget.Toplevel.Name == "LessonPlanGtk_MainForm"){
				MainForm myMainForm = (MainForm)myWidget.Toplevel;
				myMainForm.EditItem.ItemUndo.State = StateType.Insensitive;
				// Only the menu items are disabled here, so the toolbar buttons keep the state
				// CanUndoRedo last gave them.
				myMainForm.EditItem.ItemRedo.State = StateType.Insensitive;
			}
		}
		
		//Can Undo or Redo
		public void CanUndoRedo(){
			
			//Sets the State
			if (myWidget.Toplevel.Name == "LessonPlanGtk_MainForm"){
				MainForm myMainForm = (MainForm)myWidget.Toplevel;
				if (CanUndo){ 
					myMainForm.EditItem.ItemUndo.Sensitive = true;
					myMainForm.Toolbar1.ToolUndo.Sensitive = true;
				}else{
					myMainForm.EditItem.ItemUndo.State = StateType.Insensitive;
					myMainForm.Toolbar1.ToolUndo.State = StateType.Insensitive;
				}
				
				if (CanRedo){ 
					myMainForm.EditItem.ItemRedo.Sensitive = true;
					myMainForm.Toolbar1.ToolRedo.Sensitive = true;
				}else{
					myMainForm.EditItem.ItemRedo.State = StateType.Insensitive;
					myMainForm.Toolbar1.ToolRedo.State = StateType.Insensitive;
				}
			}
		}//End Can Undo or Redo		
	}
}
