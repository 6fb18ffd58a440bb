/*
 * Exercises the lesson form from start to finish: typed fields and a picked date go into the
 * current row; records are added, visited and deleted; custom fields are managed through their
 * dialog; the evaluation tab keeps its rating, stars and notes; and files are saved, reopened with
 * a backup, refused and closed. Each test starts its own main form with Gui.Start and destroys it
 * at the end. Each dialog is answered by a timeout that is queued before the command that opens
 * it.
 */
using System;
using System.IO;
using System.Linq;
using Gtk;
using Xunit;

namespace LessonPlanGtk.Tests
{
	public class LessonsTest
	{
		/// <summary>
		/// Each name is both the Name of an entry in myWidgets and the column of the lesson row
		/// that entry fills, which the comparison with CurrentRow [myName] relies on.
		/// </summary>
		static readonly string[] Fields = { "Title", "Source", "Category", "Unit", "Section", "Class Name", "Subject", "Length" };

		/// <summary>
		/// Single throws unless exactly one entry has that name.
		/// </summary>
		static EntryEx Field (MainForm Form, string Name)
		{
			return Form.myWidgets.OfType<EntryEx> ().Single (myEntry => myEntry.Name == Name);
		}

		/// <summary>
		/// Click opens the popup calendar, and setting Date and then sending a double click on the
		/// day makes it take that day as a pick.
		/// </summary>
		static void PickDate (ChooseDate Chooser, DateTime Date)
		{
			Chooser.Click ();
			Chooser.WeeklyCalendar.Date = Date;
			GLib.Signal.Emit (Chooser.WeeklyCalendar, "day-selected-double-click");
		}

		[Fact]
		public void TypedFieldsAndThePickedDateGoIntoTheLessonRow ()
		{
			MainForm myForm = Gui.Start ();
			foreach (string myName in Fields)
			{
				Field (myForm, myName).Text = myName + " text";
			}
			ChooseDate myDate = myForm.myWidgets.OfType<ChooseDate> ().Single ();
			bool myCalendarDestroyed = false;
			// The popup's calendar is shared, so it must survive the first pick for the second one
			// to work.
			myDate.WeeklyCalendar.Destroyed += delegate { myCalendarDestroyed = true; };
			PickDate (myDate, new DateTime (2026, 3, 2));
			PickDate (myDate, new DateTime (2026, 3, 4));
			Assert.False (myCalendarDestroyed, "the popup keeps the shared calendar");

			Assert.Equal (Fields.Select (myName => myName + " text"), Fields.Select (myName => myForm.CurrentRow [myName]));
			Assert.Equal (new DateTime (2026, 3, 4), myForm.CurrentRow.Date);
			// The chooser's label shows the picked day in the short date format of the current
			// culture.
			Assert.Equal (new DateTime (2026, 3, 4).ToShortDateString (), myDate.currentDate.Text);
			myForm.Destroy ();
		}

		[Fact]
		public void RecordsAreAddedVisitedAndDeleted ()
		{
			MainForm myForm = Gui.Start ();
			myForm.LessonTitle.Text = "First";
			Gui.Click (myForm.BtnNewRecord);
			// A new record gets the next ID and an empty title, and the position reads "2 of 2".
			Assert.Equal (new[] { "2 of 2", "2", "" }, new[] { myForm.RecordPosition.Text, myForm.ID.Text, myForm.LessonTitle.Text });
			myForm.LessonTitle.Text = "Second";
			Gui.Click (myForm.BtnNewRecord);
			myForm.LessonTitle.Text = "Third";

			Gui.Click (myForm.BtnFirstRecord);
			Assert.Equal (new[] { "1 of 3", "First" }, new[] { myForm.RecordPosition.Text, myForm.LessonTitle.Text });
			Gui.Click (myForm.BtnNextRecord);
			Assert.Equal ("Second", myForm.LessonTitle.Text);
			Gui.Click (myForm.BtnLastRecord);
			Assert.Equal (new[] { "3 of 3", "3", "Third" }, new[] { myForm.RecordPosition.Text, myForm.ID.Text, myForm.LessonTitle.Text });
			Gui.Click (myForm.BtnPreviousRecord);
			// Deleting Second, the middle of three records, leaves the form on First, shown as "1
			// of 2".
			Gui.Click (myForm.BtnDeleteRecord);
			Assert.Equal (new[] { "1 of 2", "First" }, new[] { myForm.RecordPosition.Text, myForm.LessonTitle.Text });
			Gui.Click (myForm.BtnDeleteRecord);
			// Once First and Third are deleted as well, the form shows one empty record as "1 of
			// 1".
			Gui.Click (myForm.BtnDeleteRecord);
			Assert.Equal (new[] { "1 of 1", "" }, new[] { myForm.RecordPosition.Text, myForm.LessonTitle.Text });
			myForm.Destroy ();
		}

		[Fact]
		public void CustomFieldsAreAddedRenamedTickedAndDeleted ()
		{
			MainForm myForm = Gui.Start ();
			Button myAddField = Gui.Find<Button> (myForm.LessonTabControl).Single (myButton => Gui.Find<Label> (myButton).Any (myLabel => myLabel.Text == "Add Field"));
			Gui.Answer<FieldsForm> (ResponseType.Ok, myDialog =>
			{
				Gui.Click (myDialog.BtnAdd);
				// Six fields exist before the add, so the new one is row "6"; its name is edited
				// in the second renderer of column 1.
				GLib.Signal.Emit (myDialog.tv.Columns [1].CellRenderers [1], "edited", "6", "Homework");
				myDialog.tv.Selection.UnselectAll ();
				myDialog.tv.Selection.SelectPath (new TreePath ("6"));
				Gui.Click (myDialog.BtnEdit);
				GLib.Signal.Emit (myDialog.tv.Columns [1].CellRenderers [1], "edited", "6", "Practice");
				GLib.Signal.Emit (myDialog.tv.Columns [0].CellRenderers [0], "toggled", "6");
				((ListStore) myDialog.tv.Model).Reorder (new[] { 6, 0, 1, 2, 3, 4, 5 });
			});
			myAddField.Click ();
			// Row 6 was moved to the front by Reorder, so Practice comes first among the boxes,
			// followed by the six earlier fields in their order.
			Assert.Equal (new[] { "Practice", "Purpose", "Abstract", "Introduction", "Lesson", "Wrap Up", "Assessment Plan" }, myForm.myCustoms.Cast<TextViewPlus> ().Select (myBox => myBox.Name));
			((TextViewPlus) myForm.myCustoms [0]).TextView.Buffer.Text = "Page 4";
			Gui.Click (myForm.BtnNewRecord);
			// The new record has no Practice box, while the first record still shows its "Page 4"
			// text when revisited.
			Assert.DoesNotContain ("Practice", myForm.myCustoms.Cast<TextViewPlus> ().Select (myBox => myBox.Name));
			Gui.Click (myForm.BtnFirstRecord);
			Assert.Equal ("Page 4", ((TextViewPlus) myForm.myCustoms [0]).TextView.Buffer.Text);

			bool myDefaultDeletable = true;
			Gui.Answer<FieldsForm> (ResponseType.Ok, myDialog =>
			{
				myDialog.tv.Selection.SelectPath (new TreePath ("1"));
				// Row 1 is a default field, and its Delete button must stay off while it is
				// selected.
				myDefaultDeletable = myDialog.BtnDelete.Sensitive;
				myDialog.tv.Selection.UnselectAll ();
				myDialog.tv.Selection.SelectPath (new TreePath ("0"));
				GLib.Signal.Emit (myDialog.tv.Columns [2].CellRenderers [1], "toggled", "0");
				GLib.Signal.Emit (myDialog.tv.Columns [2].CellRenderers [1], "toggled", "0");
				// Answering No to the confirmation keeps Practice in the Fields table, as asserted
				// after the dialog closes.
				Gui.Answer<Dialog> (ResponseType.No);
				Gui.Click (myDialog.BtnDelete);
			});
			myAddField.Click ();
			Assert.False (myDefaultDeletable);
			Assert.Equal ("Practice", ((TextViewPlus) myForm.myCustoms [0]).Name);
			Assert.False (myForm.Lessons1.Fields.Rows.Cast<LessonData.FieldsRow> ().Single (myField => myField.FieldName == "Practice").Visible);
			Assert.Contains ("Practice", myForm.Lessons1.Fields.Rows.Cast<LessonData.FieldsRow> ().Select (myField => myField.FieldName));
			Gui.Answer<FieldsForm> (ResponseType.Ok, myDialog =>
			{
				myDialog.tv.Selection.SelectPath (new TreePath ("0"));
				Gui.Answer<Dialog> (ResponseType.Yes);
				Gui.Click (myDialog.BtnDelete);
				// The same flag is reused, now recording whether Edit or Delete stayed on after
				// the delete.
				myDefaultDeletable = myDialog.BtnEdit.Sensitive || myDialog.BtnDelete.Sensitive;
			});
			myAddField.Click ();
			Assert.False (myDefaultDeletable, "nothing is selected after the delete");
			Assert.DoesNotContain ("Practice", myForm.Lessons1.Fields.Rows.Cast<LessonData.FieldsRow> ().Select (myField => myField.FieldName));
			myForm.Destroy ();
		}

		[Fact]
		public void EvaluationRatingStarsAndNotesAreKeptInTheRow ()
		{
			MainForm myForm = Gui.Start ();
			myForm.LessonTabControl.CurrentPage = 3;
			ComboBoxEntryEx myRating = myForm.myWidgets.OfType<ComboBoxEntryEx> ().Single ();
			// Item 5 of the rating list is stored in the row as "Excellent".
			myRating.Active = 5;
			Assert.Equal ("Excellent", myForm.CurrentRow.Rating);
			// Typed text takes the place of the chosen rating, and the row reads "Fun" after
			// returning to the record.
			myRating.myEntry.Text = "Fun";
			StarChoice myStars = myForm.myWidgets.OfType<StarChoice> ().Single ();
			// Hovering over the second star gives the first two stars the GrayStar image, while
			// the third keeps Spade.
			Gui.Cross (myStars.StarBtn2, Gdk.EventType.EnterNotify);
			Assert.Equal (new[] { "GrayStar", "GrayStar", "Spade" }, myStars.StarBtns.Take (3).Select (myStar => Gui.Find<Image> (myStar).Single ().Stock));
			Gui.Cross (myStars.StarBtn2, Gdk.EventType.LeaveNotify);
			// Releasing button 1 over the third star sets three stars: the first three show Star
			// and the fourth shows Spade, and the row later holds 3.
			Gui.Release (myStars.StarBtn3, 1);
			Assert.Equal (new[] { "Star", "Star", "Star", "Spade" }, myStars.StarBtns.Take (4).Select (myStar => Gui.Find<Image> (myStar).Single ().Stock));
			TextViewPlus[] myNotes = myForm.myWidgets.OfType<TextViewPlus> ().ToArray ();
			for (int i = 0; i < 3; i++)
			{
				myNotes [i].TextView.Buffer.Text = "Note " + i;
			}

			Gui.Click (myForm.BtnNewRecord);
			// The new record starts with empty notes, and going back to the first record brings
			// back the rating, the three stars and all three notes.
			Assert.Equal ("", myNotes [0].TextView.Buffer.Text);
			Gui.Click (myForm.BtnFirstRecord);
			Assert.Equal (new object[] { "Fun", 3 }, new[] { myForm.CurrentRow.Rating, (object) myForm.CurrentRow.Star });
			Assert.Equal (new[] { "Note 0", "Note 1", "Note 2" }, myNotes.Select (myNote => myNote.TextView.Buffer.Text));
			Assert.Equal ("Star", Gui.Find<Image> (myStars.StarBtn3).Single ().Stock);
			myForm.Destroy ();
		}

		[Fact]
		public void FilesAreSavedOpenedWithABackupAndClosed ()
		{
			// Each run gets a fresh folder, so exactly one backup can be expected in it later.
			string myFolder = Path.Combine (Path.GetTempPath (), "lp-file-" + Guid.NewGuid ().ToString ("N"));
			Directory.CreateDirectory (myFolder);
			string myFile = Path.Combine (myFolder, "plans.lp1");
			MainForm myForm = Gui.Start ();
			myForm.LessonTitle.Text = "Fractions";
			Field (myForm, "Class Name").Text = "Math";
			Gui.Click (myForm.BtnNewRecord);
			myForm.LessonTitle.Text = "Colours";
			Field (myForm, "Class Name").Text = "Art";
			Gui.Click (myForm.BtnNewRecord);
			myForm.LessonTitle.Text = "Decimals";
			Field (myForm, "Class Name").Text = "Math";

			// Fill points the save dialog at the folder and file name, and Ok saves there; the
			// title and the status bar then name the file.
			Gui.Answer<FileChooserDialog> (ResponseType.Ok, myDialog => { myDialog.SetCurrentFolder (myFolder); myDialog.CurrentName = "plans.lp1"; });
			myForm.FileItem.ItemSaveAs.Activate ();
			Assert.Equal ("plans.lp1 - Lesson Plan 101", myForm.Title);
			Assert.Equal ("plans.lp1", myForm.Statusbar1.lbFileName.Text);
			Assert.StartsWith ("Size: ", myForm.Statusbar1.lbFileSize.Text);
			myForm.LessonTitle.Text = "Decimals and more";
			Gui.Click (myForm.Toolbar1.BtnSaveDoc);
			Gui.Click (myForm.Toolbar1.BtnNewDoc);
			// A new document leaves one empty record and shows the file as unsaved.
			Assert.Equal (new[] { "1 of 1", "", "File NOT Saved!" }, new[] { myForm.RecordPosition.Text, myForm.LessonTitle.Text, myForm.Statusbar1.lbFileName.Text });

			Gui.Answer<FileChooserDialog> (ResponseType.Ok, myDialog => myDialog.SetFilename (myFile));
			Gui.Click (myForm.Toolbar1.BtnOpenDoc);
			Assert.Equal (new[] { "1 of 3", "Fractions" }, new[] { myForm.RecordPosition.Text, myForm.LessonTitle.Text });
			Gui.Click (myForm.BtnLastRecord);
			Assert.Equal ("Decimals and more", myForm.LessonTitle.Text);
			string myOne = Path.Combine (myFolder, "one.lp1");
			// A minimal file in the program's format, with one lesson and only the Purpose field,
			// opens as a single record titled "Only".
			File.WriteAllText (myOne, "<LessonData><Lessons><Lesson_x0020_ID>1</Lesson_x0020_ID><Title>Only</Title></Lessons><Options><Fields><FieldName>Purpose</FieldName>"
				+ "<Custom>false</Custom><Visible>true</Visible><Order>0</Order></Fields></Options><About><ProductVersion>101.4.1.2</ProductVersion></About></LessonData>");
			Gui.Answer<FileChooserDialog> (ResponseType.Ok, myDialog => myDialog.SetFilename (myOne));
			myForm.FileItem.ItemOpen.Activate ();
			Assert.Equal (new[] { "1 of 1", "Only" }, new[] { myForm.RecordPosition.Text, myForm.LessonTitle.Text });
			Gui.Answer<FileChooserDialog> (ResponseType.Ok, myDialog => myDialog.SetFilename (myFile));
			myForm.FileItem.ItemOpen.Activate ();
			Assert.Equal (new[] { "Lesson Plan 101", "101.4.1.2" }, new[] { myForm.Lessons1.About [0].ProductName, myForm.Lessons1.About [0].ProductVersion });
			// Reopening plans.lp1 leaves one backup beside it, whose name starts with "plans" and
			// ends with "_backup.xml".
			Assert.Single (Directory.GetFiles (myFolder, "plans*_backup.xml"));
			TreeModel myTree = myForm.LessonTreeView.List.Model;
			TreeIter myMath;
			myTree.GetIterFirst (out myMath);
			// The lesson tree groups lessons by class name: its first node is "Math", with
			// Fractions and "Decimals and more" as its two children.
			Assert.Equal (new object[] { "Math", 2 }, new[] { myTree.GetValue (myMath, 1), myTree.IterNChildren (myMath) });

			myForm.FileItem.ItemClose.Activate ();
			Assert.Equal (new[] { "1 of 1", "", "File NOT Saved!" }, new[] { myForm.RecordPosition.Text, myForm.LessonTitle.Text, myForm.Statusbar1.lbFileName.Text });
			string myOther = Path.Combine (myFolder, "notes.txt");
			// A well-formed XML file that is not a lesson plan opens as no records and no custom
			// boxes, and its text on disk is left unchanged.
			File.WriteAllText (myOther, "<Notes><Note>Not a lesson plan</Note></Notes>");
			Gui.Answer<FileChooserDialog> (ResponseType.Ok, myDialog => myDialog.SetFilename (myOther));
			myForm.FileItem.ItemOpen.Activate ();
			Assert.Equal ("No Records", myForm.RecordPosition.Text);
			Assert.Equal (0, myForm.Lessons1.Lessons.Count);
			Assert.Equal ("<Notes><Note>Not a lesson plan</Note></Notes>", File.ReadAllText (myOther));
			Assert.Empty (myForm.myCustoms);
			string myBroken = Path.Combine (myFolder, "broken.lp1");
			// The ID "one" is not a number; after trying to open this file, the status bar still
			// reads "File NOT Saved!".
			File.WriteAllText (myBroken, "<LessonData><Lessons><Lesson_x0020_ID>one</Lesson_x0020_ID></Lessons><About><ProductVersion>101.4.1.2</ProductVersion></About></LessonData>");
			Gui.Answer<FileChooserDialog> (ResponseType.Ok, myDialog => myDialog.SetFilename (myBroken));
			myForm.FileItem.ItemOpen.Activate ();
			Assert.Equal ("File NOT Saved!", myForm.Statusbar1.lbFileName.Text);

			// Quit is activated from a timeout inside Application.Run, so the test reaches Destroy
			// only after Quit has ended that loop.
			GLib.Timeout.Add (10, delegate
			{
				myForm.FileItem.ItemQuit.Activate ();
				return false;
			});
			Application.Run ();
			myForm.Destroy ();
		}
	}
}
