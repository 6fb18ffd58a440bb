/*
 * Checks the find bar: Next searches the lesson's entries and then goes to later tabs, and Replace
 * writes the changed text into the lesson row.
 */
using System.Linq;
using Gtk;
using Xunit;

namespace LessonPlanGtk.Tests
{
	public class FindTest
	{
		[Fact]
		public void NextFindsInEntriesThenOnLaterTabsAndReplaceChangesTheEntry ()
		{
			MainForm myForm = Gui.Start ();
			// The entry at index 1 of myWidgets is the one bound to Source, as the row value
			// checked after the replace shows.
			EntryEx mySource = myForm.myWidgets.OfType<EntryEx> ().Single (myEntry => myForm.myWidgets.IndexOf (myEntry) == 1);
			mySource.Text = "Baking a Pie";
			Gui.Answer<DialogEx> (ResponseType.Ok, myDialog => { myDialog.ComboBoxEntryExs [0].myEntry.Text = "Skill"; myDialog.TextViews [0].Buffer.Text = "Draw a pie chart"; });
			Gui.Click (myForm.GoalsTreeView.BtnAdd);
			myForm.LessonTitle.GrabFocus ();

			myForm.EditItem.ItemFind.Activate ();
			Assert.True (myForm.FindBar.Visible);
			Entry myFind = Gui.Find<Entry> (myForm.FindBar).First ();
			Assert.False (myForm.FindBar.NextBtn.Sensitive);
			myFind.Text = "pie";
			myForm.FindBar.NextBtn.Click ();
			int myStart, myEnd;
			Assert.True (mySource.GetSelectionBounds (out myStart, out myEnd));
			// "pie" matches "Pie" whatever its case, at offsets 9 to 12 of "Baking a Pie".
			Assert.Equal (new[] { 9, 12 }, new[] { myStart, myEnd });

			myForm.FindBar.ShowReplaceBtn.Click ();
			myForm.FindBar.ReplaceEntry.Text = "Cake";
			myForm.FindBar.ReplaceBtn.Click ();
			Assert.Equal ("Baking a Cake", myForm.CurrentRow.Source);
			Assert.Equal (1, myForm.LessonTabControl.CurrentPage);
			Assert.Equal (1, myForm.GoalsTreeView.List.Selection.CountSelectedRows ());
			myForm.FindBar.NextBtn.Click ();
			// Going on from the goal row found on tab 1, Next moves the notebook to tab 3.
			Assert.Equal (3, myForm.LessonTabControl.CurrentPage);
			myForm.LessonTabControl.CurrentPage = 0;
			myFind.Text = "draw";
			myForm.FindBar.NextBtn.Click ();
			Assert.Equal (1, myForm.LessonTabControl.CurrentPage);
			// The first tool button of the find bar closes it.
			Gui.Click (Gui.Find<ToolButton> (myForm.FindBar).First ());
			Assert.False (myForm.FindBar.Visible);
			myForm.Destroy ();
		}
	}
}
