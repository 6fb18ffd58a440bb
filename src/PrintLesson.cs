using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.Drawing.Printing;
using System.Windows.Forms;


using Gtk;





namespace LessonPlanGtk
{
	public class PrintLesson
	{
		MainForm myForm;
		internal string myTitle;
		internal int StartClassRow = 0;
		internal int PageNumber = 1;
		/// <summary>
		/// The Lesson tab as captured when printing begins.
		/// </summary>
		internal Bitmap LessonBitmap;


		/// <summary>
		/// Prints through Windows Forms while a GTK window is shown. The constructor records the
		/// visible tab, lesson tab and directory state, switches to the lesson view, and restores
		/// that state after printing.
		/// </summary>
		public PrintLesson(MainForm Form)
		{
			myForm = Form;

			int Page = myForm.TabControl1.CurrentPage;
			int LessonPage = myForm.LessonTabControl.CurrentPage;
			bool TreeIsVisible = myForm.LessonTreeView.Visible;


			// BeginPrint steps through every lesson tab, so the lesson view must be active, with
			// the directory hidden, before the dialog appears.
			myForm.ItemLessonPlans_Clicked(this, new EventArgs());
			myForm.LessonTabControl.CurrentPage = 0;
			myForm.HideDirectory(this, new EventArgs());


			//Print out Weekly Plan

			PrinterSettings myPrinterSettings = new PrinterSettings();
			PrintDocument printDoc = new PrintDocument();
			printDoc.PrinterSettings = myPrinterSettings;
			// Handlers are attached before the dialog opens, so that Print raises BeginPrint,
			// PrintPage and EndPrint on this object.
			PrintContents(printDoc);

			PrintDialog printDialog1 = new PrintDialog();
			printDialog1.Document = printDoc;
			printDoc.DocumentName = "Weekly Plan";
			printDialog1.PrinterSettings = myPrinterSettings;
			// The dialog holds the same PrinterSettings object, so margins changed after the
			// assignment still reach the page settings.
			myPrinterSettings.DefaultPageSettings.Margins.Top = 60;
			myPrinterSettings.DefaultPageSettings.Margins.Left = 60;

			if (printDialog1.ShowDialog() == DialogResult.OK)
			{
				myPrinterSettings = printDialog1.PrinterSettings;
				printDoc.Print();
			}
			// Windows Forms closes the print dialog and the "Printing" status window only when its
			// messages are processed, which GTK's main loop does not do.
			System.Windows.Forms.Application.DoEvents();

			//change back

			if (Page == 1)
			{
				myForm.ItemWeekly_Clicked(this, new EventArgs());
			}

			if (TreeIsVisible)
			{
				myForm.ShowDirectory(this, new EventArgs());
			}

			// This runs last because GetAllBitmaps leaves CurrentPage on the final lesson tab.
			myForm.LessonTabControl.CurrentPage = LessonPage;
		}



		#region Bitmap Test Code
		/// <summary>
		/// Steps through every lesson tab in turn, making each one current so its window can be
		/// read, and returns the capture of the scrolled Lesson tab.
		/// </summary>
		Bitmap GetAllBitmaps()
		{
			Bitmap myBitmap = new Bitmap(10, 10);

			for (int MyPage = 0; MyPage < myForm.LessonTabControl.NPages; MyPage++)
			{
				myForm.LessonTabControl.CurrentPage = MyPage;

				Widget myWidget = myForm.LessonTabControl.CurrentPageWidget;

				Adjustment Vadjustment = null;
				Adjustment Hadjustment = null;

				// The type is matched by its full name string, so a subclass of ScrolledWindow
				// takes neither branch.
				if (myWidget.GetType().FullName == "Gtk.ScrolledWindow")
				{
					ScrolledWindow mySW = (ScrolledWindow) myWidget;

					Vadjustment = mySW.Vadjustment;
					Hadjustment = mySW.Hadjustment;

					myBitmap = BitmapofWidget(myWidget, mySW.Children[0].GdkWindow, Vadjustment, Hadjustment);
				}

				else if (myWidget.GetType().FullName.IndexOf("TextViewEx") != -1)
				{
					// A TextViewEx page is treated as a VBox whose second child is its
					// ScrolledWindow.
					VBox myVBox = (VBox) myWidget;

					ScrolledWindow mySW = (ScrolledWindow) myVBox.Children[1];

					Vadjustment = mySW.Vadjustment;
					Hadjustment = mySW.Hadjustment;

					myWidget = mySW;
				}

			}

			return myBitmap;
		}


		/// <summary>
		/// Captures the window area from 0,0 as it shows on screen: as wide as the horizontal
		/// adjustment's page and as high as the vertical one's. The scroll positions are saved
		/// before the capture and put back after it.
		/// </summary>
		Bitmap BitmapofWidget(Widget Widgy, Gdk.Window Window, Adjustment Vadjustment, Adjustment Hadjustment)
		{
			// Lets the closed print dialog leave the screen, then pumps pending GTK events and
			// repaints the widget so the page switch, and what the dialog uncovered, is painted
			// before pixels are read from the window.
			System.Windows.Forms.Application.DoEvents();
			Gdk.Display.Default.Sync();
			DoEvents();
			Widgy.QueueDraw();
			Widgy.GdkWindow.ProcessUpdates(true);
			Gdk.Display.Default.Sync();

			int VUpper = Convert.ToInt32(Vadjustment.PageSize);
			int HUpper = Convert.ToInt32(Hadjustment.PageSize);

			double VValue = Vadjustment.Value;
			double HValue = Hadjustment.Value;

			// The pixels are read from the top-level window at the place where Window shows on
			// it, since reading a child window directly gives the wrong area.
			int myX, myY, myTopX, myTopY;
			Window.GetOrigin(out myX, out myY);
			Widgy.Toplevel.GdkWindow.GetOrigin(out myTopX, out myTopY);
			Gdk.Image TempImage = Widgy.Toplevel.GdkWindow.GetImage(myX - myTopX, myY - myTopY, HUpper, VUpper);

			DoEvents();


			Vadjustment.Value = VValue;
			Hadjustment.Value = HValue;

			Bitmap myBitmap = new Bitmap(HUpper, VUpper);

			for (int k = 0; k < HUpper; k++)
			{
				for (int l = 0; l < VUpper; l++)
				{
					uint pixel = TempImage.GetPixel(k, l);

					// The GDK pixel value holds the RGB colour; it is drawn fully opaque.
					myBitmap.SetPixel(k, l, Color.FromArgb(255, Color.FromArgb(Convert.ToInt32(pixel & 0xFFFFFF))));
				}
			}

			return myBitmap;
		}
		#endregion


		/// <summary>
		/// Runs GTK iterations until the queue is empty. It returns at once if nothing is pending.
		/// </summary>
		public void DoEvents ()
		{
			while (Gtk.Application.EventsPending ())
				Gtk.Application.RunIteration ();
		}




		#region Normal Print code

		public void PrintContents(PrintDocument printDoc)
		{
			printDoc.BeginPrint += new PrintEventHandler(printDoc_BeginPrint);
			printDoc.PrintPage += new PrintPageEventHandler(printDoc_PrintPage);
			printDoc.EndPrint += new PrintEventHandler(printDoc_EndPrint);
		}



		private void printDoc_BeginPrint(object sender, PrintEventArgs e)
		{
			LessonBitmap = GetAllBitmaps();
			// Resets the column cursor so that every print job starts at the first class.
			StartClassRow = 0; //used for multiple pages
		}



		/// <summary>
		/// Prints the captured Lesson tab on one page, scaled to fit inside the margins.
		/// </summary>
		private void printDoc_PrintPage(object sender, PrintPageEventArgs e)
		{
			float myScale = Math.Min(1f, Math.Min((float) e.MarginBounds.Width / LessonBitmap.Width, (float) e.MarginBounds.Height / LessonBitmap.Height));
			e.Graphics.DrawImage(LessonBitmap, e.MarginBounds.Left, e.MarginBounds.Top, LessonBitmap.Width * myScale, LessonBitmap.Height * myScale);

			e.HasMorePages = false;

			PageNumber++;
		}





		private void printDoc_EndPrint(object sender, PrintEventArgs e)
		{


		}
		#endregion
	}
}
