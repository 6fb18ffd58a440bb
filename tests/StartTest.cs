/*
 * Checks the state of a freshly started main window and that Help > About opens a window showing
 * the version. Labels collects the text of every label at any depth so the version can be found
 * wherever it sits in the About layout.
 */
using System.Linq;
using Gtk;
using Xunit;

namespace LessonPlanGtk.Tests
{
	public class StartTest
	{
		[Fact]
		public void MainWindowOpensOnOneBlankLesson ()
		{
			MainForm myForm = Gui.Start ();

			// Menu titles are read from each top-level MenuItem's child Label.
			Assert.Equal (new[] { "File", "Edit", "Tools", "Search", "Help" },
				myForm.MainMenu.Children.Select (myItem => ((Label) ((MenuItem) myItem).Child).Text).ToArray ());
			Assert.True (myForm.Toolbar1.Visible && myForm.TextEditToolbar.Visible);
			Assert.Equal (4, myForm.LessonTabControl.NPages);
			Assert.Equal ("1 of 1", myForm.RecordPosition.Text);
			Assert.Equal ("1", myForm.ID.Text);
			Assert.Equal ("File NOT Saved!", myForm.Statusbar1.lbFileName.Text);
			Assert.Equal (new[] { "Purpose", "Abstract", "Introduction", "Lesson", "Wrap Up", "Assessment Plan" },
				myForm.myCustoms.Cast<TextViewPlus> ().Select (myBox => myBox.Name).ToArray ());
			myForm.Destroy ();
		}

		[Fact]
		public void HelpAboutShowsTheVersion ()
		{
			MainForm myForm = Gui.Start ();

			myForm.ItemAbout.Activate ();

			// Single fails if there is no About window or more than one.
			FormAbout myAbout = Window.ListToplevels ().OfType<FormAbout> ().Single ();
			Assert.True (myAbout.Visible);
			Assert.Contains ("Version: 101.4.1.2", Labels (myAbout));
			myAbout.Destroy ();
			myForm.Destroy ();
		}

		static string[] Labels (Container Parent)
		{
			// Recurses into containers; widgets that are neither labels nor containers add
			// nothing.
			return Parent.Children.SelectMany (myChild => myChild is Label ? new[] { ((Label) myChild).Text }
				: myChild is Container ? Labels ((Container) myChild) : new string[0]).ToArray ();
		}
	}
}
