/*
 * Checks that the Edit menu and toolbar commands for undo, redo and the clipboard act on whichever
 * field has the focus, both in plain entries and in rich-text boxes. Undo history belongs to one
 * visit of a record: after moving to a new record and back, nothing can be undone.
 */
using System.Linq;
using Gtk;
using Xunit;

namespace LessonPlanGtk.Tests
{
	public class EditTest
	{
		[Fact]
		public void UndoAndRedoFollowTheFocusedFieldAndStartAfreshOnAnotherRecord ()
		{
			MainForm myForm = Gui.Start ();
			EntryEx myTitle = myForm.LessonTitle;
			myTitle.GrabFocus ();
			int myPosition = 0;
			// Each insert advances myPosition, so " words" goes after "Two", and the two inserts
			// become two undo steps: one undo goes back to "Two".
			myTitle.InsertText ("Two", ref myPosition);
			myTitle.InsertText (" words", ref myPosition);

			myForm.EditItem.ItemUndo.Activate ();
			Assert.Equal ("Two", myForm.CurrentRow.Title);
			Assert.True (myForm.EditItem.ItemRedo.Sensitive && myForm.Toolbar1.ToolRedo.Sensitive);
			Gui.Click (myForm.Toolbar1.ToolRedo);
			Assert.Equal ("Two words", myTitle.Text);
			Assert.False (myForm.Toolbar1.ToolRedo.Sensitive);

			TextViewEx myPurpose = ((TextViewPlus) myForm.myCustoms [0]).TextView;
			myPurpose.GrabFocus ();
			myPurpose.Buffer.InsertAtCursor ("abc");
			myPurpose.Buffer.SelectRange (myPurpose.Buffer.GetIterAtOffset (1), myPurpose.Buffer.GetIterAtOffset (2));
			// Italic goes on "b" alone; undoing the typed "d" must bring back "abc" with that tag
			// still on offset 1.
			myForm.TextEditToolbar.ItemItalic.Activate ();
			// The selection's cursor is at offset 1, so "d" goes before "b" without replacing it,
			// which gives "adbc" on redo.
			myPurpose.Buffer.InsertAtCursor ("d");
			Gui.Click (myForm.Toolbar1.ToolUndo);
			Assert.Equal ("abc", myPurpose.Buffer.Text);
			Assert.Equal ("italic", myPurpose.Buffer.GetIterAtOffset (1).Tags.Single ().Name);
			myForm.EditItem.ItemRedo.Activate ();
			Assert.Equal ("adbc", myPurpose.Buffer.Text);

			Gui.Click (myForm.BtnNewRecord);
			Gui.Click (myForm.BtnPreviousRecord);
			myTitle.GrabFocus ();
			// Both the menu item and the tool button must be off, and activating Undo anyway must
			// leave the title as it was.
			Assert.False (myForm.EditItem.ItemUndo.Sensitive || myForm.Toolbar1.ToolUndo.Sensitive);
			myForm.EditItem.ItemUndo.Activate ();
			Assert.Equal ("Two words", myTitle.Text);
			myForm.Destroy ();
		}

		[Fact]
		public void ClipboardCommandsActOnTheFocusedEntryAndRichText ()
		{
			MainForm myForm = Gui.Start ();
			EntryEx myTitle = myForm.LessonTitle;
			myTitle.GrabFocus ();
			myTitle.Text = "copy me";
			myForm.EditItem.ItemSelectAll.Activate ();
			myForm.EditItem.ItemCopy.Activate ();
			myTitle.SelectRegion (0, 5);
			Gui.Click (myForm.Toolbar1.ToolCut);
			Assert.Equal ("me", myTitle.Text);
			myTitle.SelectRegion (0, 2);
			Gui.Click (myForm.Toolbar1.ToolDelete);
			Assert.Equal ("", myForm.CurrentRow.Title);
			Gui.Click (myForm.Toolbar1.ToolPaste);
			// The paste lands only once pending GTK events run, so they are flushed before
			// checking.
			Gui.Flush ();
			// Trace: all of "copy me" is copied, then cutting "copy " replaces the clipboard, and
			// "me" is deleted, so the paste gives "copy ".
			Assert.Equal ("copy ", myTitle.Text);

			TextViewEx myPurpose = ((TextViewPlus) myForm.myCustoms [0]).TextView;
			myPurpose.GrabFocus ();
			myPurpose.Buffer.InsertAtCursor ("rich text");
			Gui.Click (myForm.Toolbar1.ToolSelectAll);
			myForm.EditItem.ItemCut.Activate ();
			Assert.Equal ("", myPurpose.Buffer.Text);
			myForm.EditItem.ItemPaste.Activate ();
			Gui.Flush ();
			myForm.EditItem.ItemPaste.Activate ();
			Gui.Flush ();
			Assert.Equal ("rich textrich text", myPurpose.Buffer.Text);
			// Offsets 4 to the end cover "text" and the second "rich text", so deleting them
			// leaves "rich".
			myPurpose.Buffer.SelectRange (myPurpose.Buffer.GetIterAtOffset (4), myPurpose.Buffer.EndIter);
			myForm.EditItem.ItemDelete.Activate ();
			Assert.Equal ("rich", myPurpose.Buffer.Text);
			myForm.Destroy ();
		}
	}
}
