//
// This is a composite widget consisting of: a text entry box for
// the a filename, and a button for invoking the file chooser dialog.

using System;
using System.IO;

// Events
using Gdk;
using Gtk;


// regular expressions

namespace LessonPlanGtk
{
	/// <summary>
	/// A filename entry with a "..." button that opens a file dialog to fill it in.
	/// </summary>
	public class FileChooser : HBox
	{
		internal Entry FileName = new Entry();

		public FileChooser() : base()
		{
			FileName.Name = "FileName";
			
			Button button = new Button();
			button.Label = "...";
			button.Clicked += new EventHandler(FileChoose_Clicked);
			
			Add(FileName);
			Add(button);
			SetChildPacking(FileName, true, true, 3, PackType.Start);
			SetChildPacking(button, false, false, 3, PackType.Start);
		}

		private void FileChoose_Clicked(object sender, EventArgs e)
		{
			FileChooserDialog fc = new FileChooserDialog("Choose File", null, FileChooserAction.Open,
				ButtonsType.Ok);
			
			// filters
			FileFilter filt = new FileFilter();
			filt.Name = "Word Document";
			filt.AddPattern("*.doc");
			fc.AddFilter(filt);
			filt = new FileFilter();
			filt.Name = "Lesson Plan 101";
			filt.AddPattern("*.lp1");
			fc.AddFilter(filt);
			filt = new FileFilter();
			filt.Name = "Lesson Plan Standards";
			filt.AddPattern("*.lps");
			fc.AddFilter(filt);

			filt = new FileFilter();
			filt.Name = "Text";
			filt.AddPattern("*.txt");
			fc.AddFilter(filt);

			filt = new FileFilter();
			filt.Name = "All files";
			filt.AddPattern("*");
			fc.AddFilter(filt);

			// Buttons
			fc.AddButton("Cancel", ResponseType.Cancel);
			fc.AddButton("OK", ResponseType.Ok);
			fc.Response += new ResponseHandler(FileChoose_Response);

			// Init filename
			if (File.Exists(FileName.Text))
			{
				// The dialog is preselected only when the current text names an existing file.
				fc.SelectFilename(FileName.Text);
			}


			fc.ShowAll();
			// Run blocks until a response arrives. The Response handler hides and destroys the
			// dialog.
			fc.Run();
		}

		// This is called when the file dialog has finished
		private void FileChoose_Response(object sender, ResponseArgs args)
		{
		   	FileChooserDialog fc = (FileChooserDialog)sender;
			// The dialog is hidden first, so it disappears even when the filename is rejected.
			fc.Hide();
		  	 
			// If OK and the file exists, take the specified file name
			if (args.ResponseId == ResponseType.Ok && File.Exists(fc.Filename))
			{
				// Set the file name
				FileName.Text = fc.Filename;
			}
			// The dialog is destroyed whether the response was OK or not.
			fc.Destroy();
		}
	}
}
