using System;
using System.Drawing;
using System.Drawing.Printing;
using System.Drawing.Text;
using System.Windows.Forms;



namespace LessonPlanGtk
{
	/// <summary>
	/// Winforms code used for printing a weekly plan
	/// </summary>
	public class PrintWeekly
	{
		internal LessonData.ClassPlansDataTable myClassTable;
		internal LessonData.DaysDataTable myDaysTable;
		internal DateTime myMonday;
		internal string myTitle;
		internal int StartClassRow = 0;
		internal int PageNumber = 1;


		/// <summary>
		/// Prints a week as a grid. The constructor stores the tables, Monday and title, then opens
		/// the print dialog. Nothing prints if the user cancels.
		/// </summary>
		public PrintWeekly(LessonData.ClassPlansDataTable ClassTable, LessonData.DaysDataTable DaysTable,
			DateTime Monday, string Title)
		{
			myClassTable = ClassTable;
			myMonday = Monday;
			myTitle = Title;
			myDaysTable = DaysTable;

			PrinterSettings myPrinterSettings = new PrinterSettings();
			PrintDocument printDoc = new PrintDocument();
			printDoc.PrinterSettings = myPrinterSettings;
			PrintContents(printDoc);

			PrintDialog printDialog1 = new PrintDialog();
			printDialog1.Document = printDoc;
			printDoc.DocumentName = "Weekly Plan";
			printDialog1.PrinterSettings = myPrinterSettings;
			myPrinterSettings.DefaultPageSettings.Margins.Top = 60;
			myPrinterSettings.DefaultPageSettings.Margins.Left = 80;

			if (printDialog1.ShowDialog() == DialogResult.OK) //Actually prints here
			{
				myPrinterSettings = printDialog1.PrinterSettings;
				printDoc.Print();
			}
			// Windows Forms closes the print dialog and the "Printing" status window only when its
			// messages are processed, which GTK's main loop does not do.
			System.Windows.Forms.Application.DoEvents();
		}


		#region My Print code for use with VS


		public void PrintContents(PrintDocument printDoc)
		{
			printDoc.BeginPrint += new PrintEventHandler(printDoc_BeginPrint);
			printDoc.PrintPage += new PrintPageEventHandler(printDoc_PrintPage);
			printDoc.EndPrint += new PrintEventHandler(printDoc_EndPrint);
		}



		private void printDoc_BeginPrint(object sender, PrintEventArgs e)
		{
			// Each print job starts again at the first class row. Without this reset, a second
			// print from the same dialog would start where the previous job stopped.
			StartClassRow = 0; //used for multiple pages
		}



		private void printDoc_PrintPage(object sender, PrintPageEventArgs e)
		{
			// Mono's printing places text in points whatever the page unit, so the page is drawn
			// in points, scaled to the hundredths of an inch that the layout is measured in.
			e.Graphics.PageUnit = GraphicsUnit.Point;
			e.Graphics.ScaleTransform(0.72f, 0.72f);
			printClasses(e.Graphics, e.MarginBounds.Left, e.MarginBounds.Top, e.MarginBounds.Width, e.MarginBounds.Height);

			e.HasMorePages = false;

			PageNumber++;

			// printClasses moves StartClassRow past the last class drawn. Another page is
			// requested only while class rows remain.
			if (StartClassRow < myClassTable.Rows.Count)
			{
				e.HasMorePages = true; //The print engine may decide not to print this page due to various settings
			}

		}

		//Page length is vertical, page width is horizontal



		private void printDoc_EndPrint(object sender, PrintEventArgs e)
		{


		}


		/// <summary>
		/// Draws one page: the title, the date range, the days column, then as many class columns
		/// as fit. Every page repeats the days column, and StartClassRow carries the next class
		/// across pages.
		/// </summary>
		private void printClasses(Graphics myGraphics, int Left, int Top, int PageWidth, int PageHeight)
		{
			int LeftSide = Left;
			int StartTop = Top;		//Execution point
			int YPoint = StartTop;	//Execution point

			// Each day row is 135 high, so six rows plus the 30-high class header take 840 units
			// below the header lines.
			int Height = 135;
			int ClassWidth = 125;
			int DaysHeight = 30;
			int DateWidth = 40;


			Font myFont = new Font("Cosmic Sans", 10);

			StringFormat format = new StringFormat();
			format.Alignment = StringAlignment.Center;
			format.LineAlignment = StringAlignment.Center;

			// An empty title drops the title line and starts the date range 20 higher.
			if (myTitle != "")
			{
				myGraphics.DrawString(myTitle,  myFont, Brushes.Black, Left + PageWidth/2, YPoint, format);
				YPoint += 20;
			}

			// The range shown runs from Monday to Monday plus 6, for example 3/4 to 3/10.
			myGraphics.DrawString(myMonday.ToShortDateString() + " - " +
				(DateTime.FromOADate(myMonday.ToOADate() + 6)).ToShortDateString(), myFont, Brushes.Black, Left + PageWidth/2, YPoint, format);

			YPoint += 20;

			StartTop = YPoint;
			// The days column starts one header height down, so its rows line up with the plan
			// cells under each class title.
			YPoint += DaysHeight;		//top of column

			#region Print Days Column
			Rectangle myRectangle;
			DateTime myDay;
			string DayData;

			for (int i = 0; i < 6; i++) //6 Day Week 0 - 5 offset from monday
			{
				myDay = DateTime.FromOADate(myMonday.ToOADate() + i);

				// This rectangle is built but the cell is drawn by printDayTitle from the same
				// coordinates.
				myRectangle = new Rectangle(LeftSide, YPoint-1, DateWidth, Height+1);

				DayData = "";

				//Get day data with schooldate = myDay
				for (int LCV1 = 0; LCV1 < myDaysTable.Rows.Count; LCV1++)
				{
					LessonData.DaysRow CurrentDayRow = (LessonData.DaysRow) myDaysTable.Rows[LCV1];

					if (CurrentDayRow.SchoolDate == myDay)
					{
						DayData = CurrentDayRow.Description;
						break;
					}
				}

				printDayTitle(myDay.DayOfWeek + " (" + myDay.ToShortDateString() + ")\n" + DayData,
					myGraphics, LeftSide, YPoint, DateWidth, Height);

				YPoint += Height;
			}

			LeftSide += DateWidth;

			#endregion
			YPoint = StartTop; //reset back to top of column


			#region Print Classes

			// A TextViewEx is used to turn a stored Description into plain text through its
			// buffer.
			TextViewEx tVE = new TextViewEx(null);

			for (int i = StartClassRow; i < myClassTable.Rows.Count; i++)
			{
				// Records the column now being drawn as the resume point.
				StartClassRow = i;

				LessonData.ClassPlansRow CurrentClassRow = (LessonData.ClassPlansRow) myClassTable.Rows[i];
				LessonData.PlansRow[] myPlans =
					(LessonData.PlansRow[]) CurrentClassRow.GetChildRows(myClassTable.ChildRelations["ClassPlans_Plans"]);

				printClassTitle(CurrentClassRow.ClassNames, myGraphics, LeftSide, YPoint, ClassWidth, DaysHeight);

				YPoint += DaysHeight;


				DateTime CurrentDay;

				for (int j = 0; j < 6; j++)	//Loop through the template and make sure everything is in place
				{							//even if day not defined yet for each plan
					CurrentDay = DateTime.FromOADate(myMonday.ToOADate() + j);

					// A cell is drawn for the first plan dated this exact day, in that day's row; a
					// day with no plan leaves its row blank.
					for (int PlanLCV = 0; PlanLCV < myPlans.Length; PlanLCV++)
					{
						LessonData.PlansRow CurrentRow = myPlans[PlanLCV];

						if (CurrentRow.PlanDate == CurrentDay)
						{
							string mystr = "";

							// A null or blank Description prints an empty, outlined cell instead
							// of going through TextViewEx.
							if (!CurrentRow.IsDescriptionNull() && CurrentRow.Description.Trim() != "")
							{
								tVE.SetValue(CurrentRow, "Description");
								mystr = tVE.Buffer.Text;
							}

							printDayPlan(mystr, myGraphics, LeftSide, YPoint, ClassWidth, Height);
							break;
						}
					}

					YPoint += Height;
				}

				LeftSide += ClassWidth;

				// Stops when the next column's right edge would pass the right margin, Left +
				// PageWidth. For example, with Left 80 and a date width of 40, the first class
				// starts at 120 and, once drawn, LeftSide is 245; a second class then needs a right
				// margin of 370 or more.
				if (LeftSide + ClassWidth > Left + PageWidth)
				{
					StartClassRow = i + 1; //leftoff point
					return;
				}

				YPoint = StartTop;
			}

			// Reaching here means every class was drawn. Incrementing past the last row makes the
			// PrintPage check end the job.
			StartClassRow++;
			#endregion
		}




		/// <summary>
		/// Prints day of lesson
		/// </summary>
		/// <param name="PlanData">Data to add to plan</param>
		/// <param name="CellWidth">Width of cell</param>
		/// <param name="CellHeight">Height of cell</param>
		/// <returns>returns plan cell</returns>
		private Bitmap printDayPlan(string PlanData, int CellWidth, int CellHeight)
		{
			Bitmap bmp = new Bitmap(CellWidth, CellHeight);
			Graphics g = Graphics.FromImage(bmp);

			Font myFont = new Font("Cosmic Sans", 8);
			RectangleF myRect = new RectangleF(0, 0, CellWidth - 1, CellHeight);

			g.DrawRectangle(Pens.Black, myRect.X, myRect.Y, myRect.Width, myRect.Height);
			g.DrawString(PlanData, myFont, Brushes.Black, myRect);

			return bmp;
		}

		private void printDayPlan(string PlanData, Graphics myGraphics, int X, int Y,  int CellWidth, int CellHeight)
		{
			Font myFont = new Font("Cosmic Sans", 8);
			RectangleF myRect = new RectangleF(X, Y, CellWidth, CellHeight);

			myGraphics.DrawRectangle(Pens.Black, myRect.X, myRect.Y, myRect.Width, myRect.Height);
			myGraphics.DrawString(PlanData, myFont, Brushes.Black, myRect);
		}





		private void printClassTitle(string Data, Graphics myGraphics, int X, int Y, int CellWidth, int CellHeight)
		{
			Font myFont = new Font("Cosmic Sans", 10);

			StringFormat format = new StringFormat();
			format.Alignment = StringAlignment.Center;
			format.LineAlignment = StringAlignment.Center;

			RectangleF myRect = new RectangleF(X, Y, CellWidth, CellHeight);

			myGraphics.DrawRectangle(Pens.Black, myRect.X, myRect.Y, myRect.Width, myRect.Height);
			myGraphics.DrawString(Data, myFont, Brushes.Black, myRect, format);
		}




		/// <summary>
		/// Prints day titles rotated ninety degrees counterclockwise
		/// </summary>
		/// <param name="Data">What to print</param>
		/// <param name="myRect">Rectangle containing the CellWidth and CellHeight</param>
		/// <returns>Returns Day title as Bitmap</returns>
		private Bitmap printDayTitle(string Data, Rectangle myRect)
		{
			Bitmap bmp = new Bitmap(myRect.Width, myRect.Height);
			Graphics g = Graphics.FromImage(bmp);
			g.DrawRectangle(Pens.Black, 0, 0, myRect.Width, myRect.Height);

			Font myFont = new Font("Cosmic Sans", 9);
			StringFormat format = new StringFormat();

			g.TranslateTransform(0, myRect.Height);
			g.RotateTransform(270);

			format.Alignment = StringAlignment.Center;
			format.LineAlignment = StringAlignment.Center;

			RectangleF myOutLine = new RectangleF(0, 0, myRect.Height, myRect.Width);

			g.DrawString(Data, myFont, Brushes.Black, myOutLine, format);
			g.ResetTransform();

			return bmp;
		}

		/// <summary>
		/// Draws the day label rotated 270 degrees so it reads bottom to top. After translating by
		/// CellHeight and rotating, a rotated point (x', y') lands on the page at (y', CellHeight -
		/// x').
		/// </summary>
		private void printDayTitle(string Data, Graphics myGraphics, int X, int Y, int CellWidth, int CellHeight)
		{
			myGraphics.DrawRectangle(Pens.Black, X, Y, CellWidth, CellHeight);
			System.Drawing.Drawing2D.GraphicsState myPageState = myGraphics.Save();

			Font myFont = new Font("Cosmic Sans", 9);
			StringFormat format = new StringFormat();

			myGraphics.TranslateTransform(0, CellHeight);
			myGraphics.RotateTransform(270);

			format.Alignment = StringAlignment.Center;
			format.LineAlignment = StringAlignment.Center;

			// Starting the outline at -Y maps its length onto page rows Y to Y+CellHeight. For
			// example, with Y 140 and height 135, x' runs from -140 to -5, which gives rows 275
			// down to 140.
			RectangleF myOutLine = new RectangleF(-Y, X, CellHeight, CellWidth);

			myGraphics.DrawString(Data, myFont, Brushes.Black, myOutLine, format);
			// The page's own transform is restored because the Graphics object is shared with the
			// rest of the page, and later cells would otherwise draw rotated.
			myGraphics.Restore(myPageState);
		}

		#endregion

	}
}
