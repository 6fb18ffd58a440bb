/*
 * Drives the lesson's list panes through the real main window: the goals, questions and materials
 * lists. Each dialog is answered by a handler set up before the click that opens it. The test then
 * checks the tree, the lesson's data rows and the button states. Opening a material is checked
 * through a fake xdg-open placed first on PATH, which writes the path it was given into a file
 * that the test polls.
 */
using System;
using System.IO;
using System.Linq;
using System.Threading;
using Gtk;
using Xunit;

namespace LessonPlanGtk.Tests
{
	public class ListsTest
	{
		[Fact]
		public void GoalsQuestionsAndMaterialsAreAddedEditedDeletedAndOpened ()
		{
			MainForm myForm = Gui.Start ();
			LessonData.LessonsRow myLesson = myForm.CurrentRow;
			TreeViewEx myGoals = myForm.GoalsTreeView;
			// Sets up the answer to the Add dialog that the next click opens: type "Skill" in the
			// combo entry and description "Count" in the first text view.
			Gui.Answer<DialogEx> (ResponseType.Ok, myDialog => { myDialog.ComboBoxEntryExs [0].myEntry.Text = "Skill"; myDialog.TextViews [0].Buffer.Text = "Count"; });
			Gui.Click (myGoals.BtnAdd);
			string myPrefilled = null;
			// Row 0 is the Skill group, so the Add dialog that follows opens with "Skill" already
			// in the type box. This is recorded in myPrefilled and checked after the click.
			myGoals.List.Selection.SelectPath (new TreePath ("0"));
			Gui.Answer<DialogEx> (ResponseType.Ok, myDialog => { myPrefilled = myDialog.ComboBoxEntryExs [0].myEntry.Text; myDialog.ComboBoxEntryExs [0].myEntry.Text = "Content"; myDialog.TextViews [0].Buffer.Text = "Halves"; });
			Gui.Click (myGoals.BtnAdd);
			Assert.Equal ("Skill", myPrefilled);
			// Goals are grouped by type, so Skill and Content give two top-level nodes, each
			// holding its goal at child path "n:0".
			Assert.Equal (2, myGoals.List.Model.IterNChildren ());
			myGoals.List.ExpandAll ();
			myGoals.List.Selection.UnselectAll ();
			// "1:0" is the Content goal "Halves"; only its description is changed by the edit
			// below.
			myGoals.List.Selection.SelectPath (new TreePath ("1:0"));
			Gui.Answer<DialogEx> (ResponseType.Ok, myDialog => myDialog.TextViews [0].Buffer.Text = "Quarters");
			Gui.Click (myGoals.BtnEdit);
			string[] myShown = null;
			// Answers the confirmation dialog opened by the Delete click. It records each entry's
			// text, marked "+" if editable or "-" if not, followed by the text views. The
			// assertion below shows the type read-only as "Skill-" with description "Count".
			Gui.Answer<DialogEx> (ResponseType.Ok, myDialog => myShown = myDialog.Entries.Select (myEntry => myEntry.Text + (myEntry.IsEditable ? "+" : "-")).Concat (myDialog.TextViews.Select (myView => myView.Buffer.Text)).ToArray ());
			myGoals.List.Selection.UnselectAll ();
			myGoals.List.Selection.SelectPath (new TreePath ("0:0"));
			Gui.Click (myGoals.BtnDelete);
			Assert.Equal (new[] { "Skill-", "Count" }, myShown);
			Assert.Equal (new[] { "Quarters" }, myLesson.GetGoalsRows ().Select (myGoal => myGoal.Description).ToArray ());
			// Deleting clears the selection, and with nothing selected Edit, Delete and Open are
			// all insensitive.
			Assert.False (myGoals.BtnEdit.Sensitive || myGoals.BtnDelete.Sensitive || myGoals.BtnOpen.Sensitive, "nothing is selected");
			myGoals.List.ExpandAll ();
			myGoals.List.Selection.SelectPath (new TreePath ("0:0"));
			// A cancelled edit must leave the type as "Content", which is checked after the click.
			Gui.Answer<DialogEx> (ResponseType.Cancel, myDialog => myDialog.ComboBoxEntryExs [0].myEntry.Text = "Other");
			Gui.Click (myGoals.BtnEdit);
			Assert.Equal ("Content", myLesson.GetGoalsRows ().Single ().Type);
			Gui.Answer<DialogEx> (ResponseType.Ok, myDialog => myDialog.ComboBoxEntryExs [0].myEntry.Text = "Other");
			Gui.Click (myGoals.BtnEdit);
			// Still one top-level node: the only goal now has type "Other", so its single group is
			// just renamed.
			Assert.Equal (1, myGoals.List.Model.IterNChildren ());
			for (int i = 0; i < 2; i++)
			{
				// Two goals with the same empty type and the same description are both kept. They
				// share one new group, making two top-level nodes.
				Gui.Answer<DialogEx> (ResponseType.Ok, myDialog => { myDialog.ComboBoxEntryExs [0].myEntry.Text = ""; myDialog.TextViews [0].Buffer.Text = "Ruler"; });
				Gui.Click (myGoals.BtnAdd);
			}
			Assert.Equal (2, myGoals.List.Model.IterNChildren ());
			myGoals.List.ExpandAll ();
			myGoals.List.Selection.UnselectAll ();
			myGoals.List.Selection.SelectPath (new TreePath ("1:0"));
			// Edits in place through the first column's renderer on path "0:0" while "1:0" is
			// selected. The changed row is the first goal (Quarters becomes Eighths), so the edit
			// follows the path passed in, not the selection.
			GLib.Signal.Emit (myGoals.List.Columns [0].CellRenderers [0], "edited", "0:0", "Eighths");
			Assert.Equal (new[] { "Eighths", "Ruler", "Ruler" }, myLesson.GetGoalsRows ().Select (myGoal => myGoal.Description).ToArray ());

			// The question dialog has two text views, question then answer. The answer lands in
			// the row's Answer column.
			Gui.Answer<DialogEx> (ResponseType.Ok, myDialog => { myDialog.TextViews [0].Buffer.Text = "Why?"; myDialog.TextViews [1].Buffer.Text = "Because."; });
			Gui.Click (myForm.QuestionsTreeView.BtnAdd);
			Assert.Equal ("Because.", myLesson.GetQuestionsRows ().Single ().Answer);

			// Unique temp folder, so runs never see each other's "opened" file.
			string myFolder = Path.Combine (Path.GetTempPath (), "lp-open-" + Guid.NewGuid ().ToString ("N"));
			Directory.CreateDirectory (myFolder);
			string myOpener = Path.Combine (myFolder, "xdg-open");
			// The script writes its first argument to "opened"; echo adds a newline, which Trim
			// removes at the end.
			File.WriteAllText (myOpener, "#!/bin/sh\necho \"$1\" > \"" + myFolder + "/opened\"\n");
			// ACCESSPERMS sets all read, write and execute bits, so the script can run as a
			// program.
			Mono.Unix.Native.Syscall.chmod (myOpener, Mono.Unix.Native.FilePermissions.ACCESSPERMS);
			// Prepending the folder makes this script the xdg-open found first on PATH.
			Environment.SetEnvironmentVariable ("PATH", myFolder + ":" + Environment.GetEnvironmentVariable ("PATH"));
			string myDocument = Path.Combine (myFolder, "sheet.txt");
			File.WriteAllText (myDocument, "worksheet");
			TreeViewEx myMaterials = myForm.MaterialsTreeView;
			string[] myFilters = null;
			Gui.Answer<DialogEx> (ResponseType.Ok, myDialog =>
			{
				// Nested answer for the file chooser opened by the browse button. It is cancelled
				// and only the names of its filters are kept.
				Gui.Answer<FileChooserDialog> (ResponseType.Cancel, myChooser => myFilters = myChooser.Filters.Select (myFilter => myFilter.Name).ToArray ());
				// The parent of the second entry holds exactly one button, the browse button;
				// Single fails if that changes.
				Gui.Find<Button> ((Container) myDialog.Entries [1].Parent).Single ().Click ();
				string[] myValues = { "Pie sheet", myDocument, "Book", "Shelf 2" };
				for (int i = 0; i < 4; i++)
				{
					myDialog.Entries [i].Text = myValues [i];
				}
				myDialog.ComboBoxEntryExs [0].myEntry.Text = "Quiz";
				myDialog.TextViewExs [0].TextView.Buffer.Text = "Ten questions";
				myDialog.TextViewExs [1].TextView.Buffer.Text = "1. Cut a pie";
			});
			Gui.Click (myMaterials.BtnAdd);
			Assert.Equal (new[] { "Word Document", "Lesson Plan 101", "Lesson Plan Standards", "Text", "All files" }, myFilters);
			LessonData.MaterialsRow myMaterial = myLesson.GetMaterialsRows ().Single ();
			// The row stores type second, after the name. The dialog's entry order is different:
			// name, file, then the two other entries.
			Assert.Equal (new[] { "Pie sheet", "Quiz", myDocument, "Book", "Shelf 2", "Ten questions", "1. Cut a pie" }, myMaterial.ItemArray.Take (7).ToArray ());
			TreeIter myLeaf;
			myMaterials.List.Model.GetIterFromString (out myLeaf, "0:0");
			// The tree keeps display values in the odd model columns 1, 3, 5 and 7: name, the
			// third and fourth entries, and the first text box.
			Assert.Equal (new object[] { "Pie sheet", "Book", "Shelf 2", "Ten questions" }, new[] { 1, 3, 5, 7 }.Select (i => myMaterials.List.Model.GetValue (myLeaf, i)).ToArray ());
			myShown = null;
			myMaterials.List.ExpandAll ();
			myMaterials.List.Selection.SelectIter (myLeaf);
			// The Edit dialog is cancelled; its values are read only to check that every field
			// comes back as saved.
			Gui.Answer<DialogEx> (ResponseType.Cancel, myDialog => myShown = myDialog.Entries.Select (myEntry => myEntry.Text).Concat (myDialog.TextViewExs.Select (myView => myView.TextView.Buffer.Text)).ToArray ());
			Gui.Click (myMaterials.BtnEdit);
			Assert.Equal (new[] { "Pie sheet", myDocument, "Book", "Shelf 2", "Ten questions", "1. Cut a pie" }, myShown);
			Assert.True (myMaterials.BtnOpen.Sensitive);
			Gui.Click (myMaterials.BtnOpen);
			// The opener runs as a separate process, so this polls up to 100 times at 50 ms, about
			// 5 seconds, for its output file.
			for (int i = 0; i < 100 && ! File.Exists (Path.Combine (myFolder, "opened")); i++)
			{
				Thread.Sleep (50);
			}
			Assert.Equal (myDocument, File.ReadAllText (Path.Combine (myFolder, "opened")).Trim ());
			myForm.Destroy ();
		}
	}
}
