/*
 * Drives the weekly planner. Classes are added from its empty page, then plans are typed for one
 * class and day. They must survive moving between weeks, saving and reopening the file,
 * right-click day labels, renaming a class in place and picking a week by date. Day returns the
 * text box for a class and a weekday from the nested boxes.
 */
using System;
using System.IO;
using System.Linq;
using Gtk;
using Xunit;

namespace LessonPlanGtk.Tests
{
	public class WeeklyTest
	{
		static TextView Day (MainForm Form, int Class, int Day)
		{
			// WeeklyBox has one VBox per class, and each VBox holds one TextViewPlus per day.
			return ((TextViewPlus) ((VBox) Form.myWeekly.WeeklyBox.Children [Class]).Children [Day]).TextView;
		}

		[Fact]
		public void PlansAreKeptPerClassAndDayAcrossWeeksAndFiles ()
		{
			MainForm myForm = Gui.Start ();
			Gui.Click (myForm.Toolbar1.BtnTogLessonWeekly);
			Assert.Equal (1, myForm.TabControl1.CurrentPage);
			// Before any class exists the weekly page shows only a prompt and a single button,
			// which opens the classes dialog.
			Assert.Contains ("To begin you must add classes.", Gui.Find<Label> (myForm.myWeekly.HPage).Select (myLabel => myLabel.Text));
			Gui.Answer<ClassesForm> (ResponseType.Ok, myDialog => { Gui.Click (myDialog.BtnAdd); Gui.Click (myDialog.BtnAdd); });
			Gui.Find<Button> (myForm.myWeekly.HPage).Single ().Click ();
			Assert.Equal (2, myForm.myWeekly.WeeklyBox.Children.Length);

			DateTime myMonday = myForm.myWeekly.myDateChoice.WeeklyCalendar.Date;
			Day (myForm, 0, 0).Buffer.Text = "Fractions";
			Day (myForm, 1, 2).Buffer.Text = "Decimals";
			ToolButton[] myWeekButtons = Gui.Find<ToolButton> (myForm.myWeekly.myToolbar);
			// The first two toolbar buttons move to another week and back; the boxes are empty on
			// the other week and filled again on return.
			Gui.Click (myWeekButtons [1]);
			Assert.Equal ("", Day (myForm, 0, 0).Buffer.Text + Day (myForm, 1, 2).Buffer.Text);
			Gui.Click (myWeekButtons [0]);
			Assert.Equal (new[] { "Fractions", "Decimals" }, new[] { Day (myForm, 0, 0).Buffer.Text, Day (myForm, 1, 2).Buffer.Text });

			VerticalText myWednesday = (VerticalText) myForm.myWeekly.lbDayBox.Children [2];
			// Button 3 opens the day label's popup menu; Wednesday is index 2, so its row is keyed
			// by Monday + 2 days.
			Gui.Release (myWednesday, 3);
			Gui.ChoosePopped ("No School");
			Assert.Equal ("No School", myForm.Lessons1.Days.Rows.Cast<LessonData.DaysRow> ().Single (myDay => myDay.SchoolDate == myMonday.AddDays (2)).Description);
			Gui.Release (myWednesday, 3);
			Gui.Answer<DialogEx> (ResponseType.Ok, myDialog => myDialog.Entries [0].Text = "Field trip");
			Gui.ChoosePopped ("Edit Day Label");
			Assert.Equal ("Field trip", myForm.Lessons1.Days.Rows.Cast<LessonData.DaysRow> ().Single (myDay => myDay.SchoolDate == myMonday.AddDays (2)).Description);

			EventBoxEx myTitle = (EventBoxEx) myForm.myWeekly.lbClassBox.Children [0];
			// A button-1 release turns the class title into an Entry. Focusing another box commits
			// the name and puts a Label back.
			Gui.Release (myTitle, 1);
			((Entry) myTitle.Child).Text = "Math";
			Day (myForm, 0, 1).GrabFocus ();
			Assert.Equal ("Math", ((Label) myTitle.Child).Text);
			Assert.Equal ("Math", myForm.Lessons1.ClassPlans [0].ClassNames);

			string myFile = Path.Combine (Path.GetTempPath (), "lp-weekly-" + Guid.NewGuid ().ToString ("N") + ".lp1");
			Gui.Answer<FileChooserDialog> (ResponseType.Ok, myDialog => { myDialog.SetCurrentFolder (Path.GetDirectoryName (myFile)); myDialog.CurrentName = Path.GetFileName (myFile); });
			myForm.FileItem.ItemSaveAs.Activate ();
			myForm.FileItem.ItemNew.Activate ();
			Gui.Answer<FileChooserDialog> (ResponseType.Ok, myDialog => myDialog.SetFilename (myFile));
			myForm.FileItem.ItemOpen.Activate ();
			Assert.Equal (new[] { "Fractions", "Decimals" }, new[] { Day (myForm, 0, 0).Buffer.Text, Day (myForm, 1, 2).Buffer.Text });

			ChooseDate myChooser = myForm.myWeekly.myDateChoice;
			myChooser.Click ();
			// Monday + 10 is a Thursday in the next week; choosing it by double click sets the
			// date to that week's Monday, Monday + 7.
			myChooser.WeeklyCalendar.Date = myMonday.AddDays (10);
			GLib.Signal.Emit (myChooser.WeeklyCalendar, "day-selected-double-click");
			Assert.Equal (myMonday.AddDays (7), myChooser.WeeklyCalendar.Date);
			Assert.Equal ("", Day (myForm, 0, 0).Buffer.Text);

			myForm.ToolsItem.ItemLessonPlans.Activate ();
			Assert.Equal (0, myForm.TabControl1.CurrentPage);
			// BtnToggleDirectory hides the lesson tree, and a second click shows it again.
			Gui.Click (myForm.BtnToggleDirectory);
			Assert.False (myForm.LessonTreeView.Visible);
			Gui.Click (myForm.BtnToggleDirectory);
			Assert.True (myForm.LessonTreeView.Visible);
			myForm.Destroy ();
		}
	}
}
