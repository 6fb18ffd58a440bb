/*
 * Drives the classes dialog from the main form and checks what its answers do to the weekly view
 * and the plan tables. Each Gui.Answer is queued before the menu item or button that runs the
 * dialog, so its timeout finds the dialog while Run() waits, lets Fill make the changes, then
 * answers Ok. The test adds two classes, deletes one, then deletes the other.
 */
using System.Linq;
using Gtk;
using Xunit;

namespace LessonPlanGtk.Tests
{
	public class ClassesTest
	{
		/// <summary>
		/// Sends "edited" straight to the second renderer of the first column, as if the user had
		/// finished typing Name into the row at Path.
		/// </summary>
		static void Rename (ClassesForm Form, string Path, string Name)
		{
			CellRendererText myName = (CellRendererText) Form.tv.Columns [0].CellRenderers [1];
			GLib.Signal.Emit (myName, "edited", Path, Name);
		}

		[Fact]
		public void ClassesAreAddedRenamedAndDeletedWithTheirPlans ()
		{
			MainForm myForm = Gui.Start ();
			Gui.Answer<ClassesForm> (ResponseType.Ok, myDialog =>
			{
				Gui.Click (myDialog.BtnAdd);
				Rename (myDialog, "0", "Math");
				Gui.Click (myDialog.BtnAdd);
				myDialog.tv.Selection.UnselectAll ();
				myDialog.tv.Selection.SelectPath (new TreePath ("1"));
				Gui.Click (myDialog.BtnEdit);
				Rename (myDialog, "1", "Algebra");
			});
			myForm.ToolsItem.ItemEditClasses.Activate ();
			Assert.Equal (2, myForm.myWeekly.WeeklyBox.Children.Length);
			// The expected counts are seven plans per class: 14 for two classes here, and 7 once
			// one class is deleted below.
			Assert.Equal (14, myForm.Lessons1.Plans.Count);

			bool mySensitive = true;
			Gui.Answer<ClassesForm> (ResponseType.Ok, myDialog =>
			{
				myDialog.tv.Selection.SelectPath (new TreePath ("0"));
				// The Yes answer is queued before the delete click, because the click opens a
				// confirmation dialog and waits on it.
				Gui.Answer<Dialog> (ResponseType.Yes);
				Gui.Click (myDialog.BtnDelete);
				mySensitive = myDialog.BtnEdit.Sensitive || myDialog.BtnDelete.Sensitive;
			});
			Gui.Find<Button> (myForm.myWeekly.myToolbar).Single (myButton => Gui.Find<Label> (myButton).Any (myLabel => myLabel.Text == "Edit Classes")).Click ();

			Assert.Equal (new[] { "Algebra" }, myForm.Lessons1.ClassPlans.Rows.Cast<LessonData.ClassPlansRow> ().Select (myRow => myRow.ClassNames).ToArray ());
			Assert.Equal (1, myForm.myWeekly.WeeklyBox.Children.Length);
			Assert.Equal ("Algebra", Gui.Find<Label> (myForm.myWeekly.lbClassBox).Single ().Text);
			Assert.Equal (7, myForm.Lessons1.Plans.Count);
			Assert.False (mySensitive, "nothing is selected after the delete");

			Gui.Answer<ClassesForm> (ResponseType.Ok, myDialog =>
			{
				myDialog.tv.Selection.SelectPath (new TreePath ("0"));
				Gui.Answer<Dialog> (ResponseType.Yes);
				Gui.Click (myDialog.BtnDelete);
			});
			myForm.ToolsItem.ItemEditClasses.Activate ();
			// With no class left, the second tool button of the weekly toolbar must bring up the
			// page asking for classes.
			Gui.Click (Gui.Find<ToolButton> (myForm.myWeekly.myToolbar) [1]);
			Assert.Contains ("To begin you must add classes.", Gui.Find<Label> (myForm.myWeekly.HPage).Select (myLabel => myLabel.Text));
			myForm.Destroy ();
		}
	}
}
