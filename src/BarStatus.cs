/*
 * Status bar row: a fixed-size progress bar at the left, a status label that takes the spare
 * width, and file size and file name labels packed from the right end.
 */
using Gtk;
namespace LessonPlanGtk
	{
		public class BarStatus : HBox
			{	
				public Label lbDisplay = new Label("Loading");
				public ProgressBar Progress1 = new ProgressBar();
				public Label lbFileName = new Label();
				public Label lbFileSize = new Label();
				public BarStatus()
				{
					HBox xBox = new HBox();
					Progress1.HeightRequest = 15;
					Progress1.WidthRequest = 80;
					xBox.BorderWidth=2;
					xBox.Add(Progress1);
					lbFileSize.Xpad=3;
					lbFileName.Xpad =3;
					lbDisplay.WidthRequest =100;
					lbDisplay.SetPadding(2,0);
					Add(xBox);
					Add(lbDisplay);
					Add(lbFileSize);
					Add(lbFileName);
					// Only lbDisplay expands and fills, so resizing changes its width alone.
					SetChildPacking(xBox,false,false,1,Gtk.PackType.Start);
					SetChildPacking(lbDisplay,true,true,0,Gtk.PackType.Start);
					SetChildPacking(lbFileName,false,false,1,Gtk.PackType.End);
					SetChildPacking(lbFileSize,false,false,1,Gtk.PackType.End);
				}
			}
	}
