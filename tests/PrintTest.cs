/*
 * Prints through the app and checks the PDF that the print queue writes into ~/PDF. PrintToPDF
 * notes the files already there and starts a Windows Forms timer that presses a visible OK button
 * once the print dialog appears. It runs the print action, then waits for a new file. Run starts
 * command-line tools (xdotool, pdfinfo, pdftoppm, pdftotext) and returns their standard output,
 * which the tests inspect.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Threading;
using Gtk;
using Xunit;
using Forms = System.Windows.Forms;

namespace LessonPlanGtk.Tests
{
	/// <summary>
	/// Prints to the CUPS queue that writes each job as a PDF in ~/PDF (see .ci/run).
	/// </summary>
	public class PrintTest
	{
		/// <summary>
		/// Flattens the control tree depth-first, each child followed by all of its descendants, so
		/// buttons nested in panels are found too.
		/// </summary>
		static Forms.Control[] Controls (Forms.Control Parent)
		{
			return Parent.Controls.Cast<Forms.Control> ().SelectMany (myChild => new[] { myChild }.Concat (Controls (myChild))).ToArray ();
		}

		/// <summary>
		/// Runs Print, answers its print dialog with OK, checks that no "Printing" status window is
		/// left on screen and returns the PDF the job wrote.
		/// </summary>
		static string PrintToPDF (System.Action Print)
		{
			string myFolder = Path.Combine (Environment.GetFolderPath (Environment.SpecialFolder.Personal), "PDF");
			// Files present before printing are excluded later, so only the file this job writes
			// counts.
			string[] myBefore = Directory.Exists (myFolder) ? Directory.GetFiles (myFolder) : new string[0];
			// A Forms.Timer ticks on the Windows Forms message loop. It can therefore fire while
			// Print is blocked inside the modal print dialog.
			Forms.Timer myTimer = new Forms.Timer ();
			myTimer.Interval = 200;
			myTimer.Tick += delegate
			{
				Forms.Button myOK = Forms.Application.OpenForms.Cast<Forms.Form> ().SelectMany (myForm => Controls (myForm))
					.OfType<Forms.Button> ().FirstOrDefault (myButton => myButton.Text == "OK" && myButton.Visible);
				if (myOK != null)
				{
					// Stopping before the click keeps a later tick from pressing OK a second time.
					myTimer.Stop ();
					myOK.PerformClick ();
				}
			};
			myTimer.Start ();
			Print ();
			// xdotool prints the IDs of matching visible windows. The anchored pattern matches
			// only the exact title "Printing", so empty output means no such window remains.
			Assert.Equal ("", Run ("xdotool", "search --onlyvisible --name ^Printing$"));
			// Polls up to 300 times at 100 ms, about 30 seconds, before giving up.
			for (int i = 0; i < 300; i++)
			{
				string myNew = Directory.Exists (myFolder) ? Directory.GetFiles (myFolder).Except (myBefore).FirstOrDefault () : null;
				if (myNew != null)
				{
					// The file can appear before it is fully written, so this waits a little
					// longer before returning it.
					Thread.Sleep (500);
					return myNew;
				}
				Thread.Sleep (100);
			}
			throw new TimeoutException ("no PDF in " + myFolder);
		}

		static string Run (string Program, string Arguments)
		{
			// Standard output is read to the end before WaitForExit; waiting first could stall
			// once the child fills the pipe.
			Process myProcess = Process.Start (new ProcessStartInfo (Program, Arguments) { UseShellExecute = false, RedirectStandardOutput = true });
			string myOutput = myProcess.StandardOutput.ReadToEnd ();
			myProcess.WaitForExit ();
			return myOutput;
		}

		[Fact]
		public void LessonPagePrintsTheLessonTabOnOnePage ()
		{
			MainForm myForm = Gui.Start ();
			myForm.LessonTitle.Text = "Print me";
			// A new record followed by First returns to record 1; the position check below expects
			// "1 of 2".
			Gui.Click (myForm.BtnNewRecord);
			Gui.Click (myForm.BtnFirstRecord);
			((TextViewPlus) myForm.myCustoms [0]).TextView.Buffer.Text = "A purpose";

			string myPDF = PrintToPDF (() => Gui.Click (myForm.Toolbar1.BtnPrintDoc));

			Assert.Contains ("Pages:           1", Run ("pdfinfo", "\"" + myPDF + "\""));
			string myImage = Path.ChangeExtension (myPDF, null);
			// -gray with -singlefile makes pdftoppm write one grayscale page to myImage + ".pgm"
			// at 30 dpi.
			Run ("pdftoppm", "-r 30 -gray -singlefile \"" + myPDF + "\" \"" + myImage + "\"");
			Gdk.Pixbuf myPage = new Gdk.Pixbuf (myImage + ".pgm");
			byte[] myPixels = myPage.SaveToBuffer ("png");
			// A blank page compresses to a very small PNG, so more than 2000 bytes is taken as a
			// sign that the tab image is on the page.
			Assert.True (myPixels.Length > 2000, "the page holds a picture of the tab");
			// Printing must not hide the lesson tree or move the record position.
			Assert.True (myForm.LessonTreeView.Visible);
			Assert.Equal ("1 of 2", myForm.RecordPosition.Text);
			myForm.Destroy ();
		}

		[Fact]
		public void WeeklyPagePrintsTheWeeksGrid ()
		{
			MainForm myForm = Gui.Start ();
			// Two classes are added through the classes dialog, which opens when Edit Classes is
			// activated below.
			Gui.Answer<ClassesForm> (ResponseType.Ok, myDialog => { Gui.Click (myDialog.BtnAdd); Gui.Click (myDialog.BtnAdd); });
			myForm.ToolsItem.ItemEditClasses.Activate ();
			myForm.Lessons1.ClassPlans [0].ClassNames = "Math";
			myForm.Lessons1.ClassPlans [1].ClassNames = "Art";
			myForm.ToolsItem.ItemWeeklyPlans.Activate ();
			((TextViewPlus) ((VBox) myForm.myWeekly.WeeklyBox.Children [0]).Children [0]).TextView.Buffer.Text = "Fractions";
			((TextViewPlus) ((VBox) myForm.myWeekly.WeeklyBox.Children [1]).Children [1]).TextView.Buffer.Text = "Painting";
			DateTime myMonday = myForm.myWeekly.myDateChoice.WeeklyCalendar.Date;

			// pdftotext with "-" writes the text to standard output, which Run returns.
			string myText = Run ("pdftotext", "\"" + PrintToPDF (() => myForm.FileItem.ItemPrint.Activate ()) + "\" -");

			// The page must show the first two days of the week (in the current culture's short
			// date format), both class names and both plans.
			foreach (string myPart in new[] { myMonday.ToShortDateString (), myMonday.AddDays (1).ToShortDateString (), "Math", "Art", "Fractions", "Painting" })
			{
				Assert.Contains (myPart, myText);
			}
			myForm.Destroy ();
		}
	}
}
