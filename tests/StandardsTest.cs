/*
 * Exercises the standards list dialog on its own and from the main window. Each test first
 * switches to a fresh temp folder, because the list is saved there as userstandards.xml.
 * AddStandard answers the add dialog with fixed subject, level and category values and returns the
 * ID the dialog shows. Select expands the tree so paths several levels deep exist. The tree gains
 * a region level when all regions are shown, which is why the same standard has a longer path with
 * the region filter at 0.
 */
using System;
using System.IO;
using System.Linq;
using Gtk;
using Xunit;

namespace LessonPlanGtk.Tests
{
	public class StandardsTest
	{
		public StandardsTest ()
		{
			// Starts GTK before a test builds a dialog of its own.
			Gui.Flush ();
		}

		/// <summary>
		/// Changes the process's current directory, which later tests rely on when looking for
		/// userstandards.xml.
		/// </summary>
		static string NewFolder ()
		{
			string myFolder = Path.Combine (Path.GetTempPath (), "lp-standards-" + Guid.NewGuid ().ToString ("N"));
			Directory.CreateDirectory (myFolder);
			Directory.SetCurrentDirectory (myFolder);
			return myFolder;
		}

		static string AddStandard (StandardsForm Form, string Region, string Standard)
		{
			string myID = null;
			Gui.Answer<DialogEx> (ResponseType.Ok, myDialog =>
			{
				// The ID label is read before the entries are filled; new standards are numbered
				// "1", "2" and so on.
				myID = myDialog.Labels [0].Text;
				// Entry order in the dialog: region, subject, level, category, standard.
				string[] myValues = { Region, "Math", "3", "Numbers", Standard };
				for (int i = 0; i < 5; i++)
				{
					myDialog.Entries [i].Text = myValues [i];
				}
				myDialog.TextViews [0].Buffer.Text = "About " + Standard;
			});
			Gui.Click (Form.BtnAdd);
			return myID;
		}

		static void Select (StandardsForm Form, string Path)
		{
			// ExpandAll must run first, or deep paths like "0:0:0:0" have no row to select.
			Form.Tree.ExpandAll ();
			Form.Tree.Selection.UnselectAll ();
			Form.Tree.Selection.SelectPath (new TreePath (Path));
		}

		[Fact]
		public void StandardsListAddsEditsDeletesExportsImportsAndSavesInTheCurrentFolder ()
		{
			string myFolder = NewFolder ();
			StandardsForm myForm = new StandardsForm (false);
			Assert.Equal ("1", AddStandard (myForm, "Ohio", "OH.1"));
			Assert.Equal ("2", AddStandard (myForm, "Texas", "TX.1"));
			// Index 2 filters to one of the two regions, giving the "Viewing 1 out of 2" count and
			// a tree one level shallower.
			myForm.Regions.Active = 2;
			Assert.Equal ("Viewing 1 out of 2", myForm.StandardCount.Text);
			Select (myForm, "0:0:0:0");
			Gui.Answer<DialogEx> (ResponseType.Ok, myDialog => { myDialog.Entries [1].Text = "Art"; myDialog.Entries [4].Text = "TX.2"; });
			Gui.Click (myForm.BtnEdit);
			// Still one top-level node after the subject changes to "Art".
			Assert.Equal (1, myForm.Tree.Model.IterNChildren ());
			myForm.Regions.Active = 0;

			// The name typed is out.txt, yet the import below reads out.lps, so the exported file
			// is expected under that name.
			Gui.Answer<FileChooserDialog> (ResponseType.Ok, myDialog => { myDialog.SetCurrentFolder (myFolder); myDialog.CurrentName = "out.txt"; });
			Gui.Click (Gui.Find<ToolButton> (myForm).Single (myButton => myButton.Label == "Export"));
			// With all regions shown, the path gets a region level first; this one points at the
			// Texas standard, now TX.2.
			Select (myForm, "1:0:0:0:0");
			// OK with no handler confirms the delete dialog.
			Gui.Answer<DialogEx> (ResponseType.Ok);
			Gui.Click (myForm.BtnDelete);
			Assert.Equal (new[] { "OH.1" }, myForm.StandardsData.Standards.Rows.Cast<LessonStandards.StandardsRow> ().Select (myRow => myRow.Standard).ToArray ());
			Assert.False (myForm.BtnEdit.Sensitive || myForm.BtnDelete.Sensitive, "nothing is selected");
			Assert.Equal ("Total: 1", myForm.StandardCount.Text);
			Gui.Answer<FileChooserDialog> (ResponseType.Ok, myDialog => myDialog.SetFilename (Path.Combine (myFolder, "out.lps")));
			Gui.Click (Gui.Find<ToolButton> (myForm).Single (myButton => myButton.Label == "Import"));
			// Import brings TX.2 back and keeps its ID of 2.
			Assert.Equal (new[] { "1 OH.1", "2 TX.2" }, myForm.StandardsData.Standards.Rows.Cast<LessonStandards.StandardsRow> ().Select (myRow => myRow.StandardID + " " + myRow.Standard).ToArray ());
			// Close on the dialog is what stores the list into the current folder, read back
			// below.
			myForm.Respond (ResponseType.Close);
			myForm.Destroy ();

			MainForm myMain = Gui.Start ();
			string myCount = null;
			// Utah is added in the dialog opened from the main window, but Cancel drops it: the
			// saved file keeps only Ohio and Texas.
			Gui.Answer<StandardsForm> (ResponseType.Cancel, myDialog => { myCount = myDialog.StandardCount.Text; AddStandard (myDialog, "Utah", "UT.1"); });
			myMain.ToolsItem.ItemStandardsList.Activate ();
			Assert.Equal ("Total: 2", myCount);
			LessonStandards mySaved = new LessonStandards ();
			mySaved.ReadXml (Path.Combine (myFolder, "userstandards.xml"));
			Assert.Equal (new[] { "Ohio", "Texas" }, mySaved.Regions.Rows.Cast<LessonStandards.RegionsRow> ().Select (myRow => myRow.RegionName).ToArray ());
			Assert.Equal (2, mySaved.Standards.Count);
			// FindOS resolves the bare file name to the current folder set by NewFolder.
			Assert.Equal (Path.Combine (myFolder, "userstandards.xml"), new FindOS ().FullFilename ("userstandards.xml"));
			myMain.Destroy ();
		}

		[Fact]
		public void LessonStandardsAddTheTickedStandards ()
		{
			NewFolder ();
			StandardsForm myLibrary = new StandardsForm (false);
			AddStandard (myLibrary, "Ohio", "OH.1");
			AddStandard (myLibrary, "Ohio", "OH.2");
			myLibrary.Respond (ResponseType.Close);
			myLibrary.Destroy ();
			MainForm myForm = Gui.Start ();

			bool myStillTicked = false;
			Gui.Answer<StandardsForm> (ResponseType.Close, myDialog =>
			{
				myDialog.Tree.ExpandAll ();
				CellRendererToggle myTick = (CellRendererToggle) myDialog.Tree.Columns [4].CellRenderers [0];
				// Ticks the second standard (OH.2) through column 4's toggle, at a path that
				// includes the region level.
				GLib.Signal.Emit (myTick, "toggled", "0:0:0:0:1");
				myDialog.Regions.Active = 1;
				TreeIter myLeaf;
				myDialog.Tree.Model.GetIterFromString (out myLeaf, "0:0:0:1");
				// After choosing region 1 the same standard sits at a four-level path. Its tick is
				// read from model column Columns.Length * 2 + 1.
				myStillTicked = (bool) myDialog.Tree.Model.GetValue (myLeaf, myDialog.Tree.Columns.Length * 2 + 1);
			});
			Gui.Click (myForm.StandardsTreeView.BtnAdd);
			Assert.True (myStillTicked, "a ticked standard stays ticked when the region changes");

			// Closing the dialog adds only the ticked standard to the lesson, with all its fields
			// copied.
			Assert.Equal (new[] { "Ohio Math 3 Numbers OH.2 About OH.2" }, myForm.CurrentRow.GetStandardsRows ()
				.Select (myRow => string.Join (" ", myRow.Region, myRow.Subject, myRow.Level, myRow.Category, myRow.Standard, myRow.Description)).ToArray ());
			Assert.Equal (1, myForm.StandardsTreeView.List.Model.IterNChildren ());
			myForm.Destroy ();
		}
	}
}
