/*
 * Shows one school day as a narrow image with its weekday, date and description drawn sideways,
 * and lets a right-click menu change that description. setText draws with System.Drawing and
 * passes the bitmap through a TIFF stream into a Gdk pixbuf. It is called again whenever a menu
 * action changes the description, so the image follows the row it last received.
 */
using System;
using Gtk;

namespace LessonPlanGtk
{
	public class VerticalText : EventBox
	{
		private LessonData.DaysRow myDay;
        private Image myImage = new Image();
        
		public VerticalText()
		{
            this.Add(myImage);
            this.ButtonReleaseEvent += new ButtonReleaseEventHandler(OnButtonPress);

        }

        public void setText(LessonData.DaysRow Day)
        {
            myDay = Day;
            // The bitmap's height comes from HeightRequest, so that has to be set before this
            // call; a request of 150 gives a 27 by 150 strip.
            System.Drawing.Bitmap b = new System.Drawing.Bitmap(27, this.HeightRequest);
            System.Drawing.Graphics g = System.Drawing.Graphics.FromImage(b);
            System.Drawing.StringFormat sf = new System.Drawing.StringFormat();
            // Moving the origin to the bottom edge and turning 270 degrees makes the text run
            // upward along the strip. x then measures distance up from the bottom, so b.Height / 2
            // with centered alignment centers each line, at 75 for a 150 high strip.
            g.TranslateTransform(0, b.Height);
            g.RotateTransform(270);
            sf.Alignment = System.Drawing.StringAlignment.Center;
            System.Drawing.Font regFont = new System.Drawing.Font("times new roman", 10, System.Drawing.FontStyle.Bold);
            g.DrawString(Day.SchoolDate.DayOfWeek.ToString() + " (" + Day.SchoolDate.ToShortDateString() + ")", regFont, System.Drawing.Brushes.Black, b.Height / 2, 0, sf);
            sf.FormatFlags = System.Drawing.StringFormatFlags.NoWrap;
            regFont = new System.Drawing.Font("sans serif", 8);
            string description = "";
            if (!myDay.IsDescriptionNull())
            {
                description = myDay.Description;
            }
            // The description goes one font height plus 2 below the heading line, without
            // wrapping; a null description draws as empty.
            g.DrawString(description, regFont, System.Drawing.Brushes.DarkBlue, b.Height / 2, regFont.Height + 2, sf);
            System.IO.MemoryStream ms = new System.IO.MemoryStream();
            b.Save(ms, System.Drawing.Imaging.ImageFormat.Tiff);
            // The stream is rewound so the pixbuf reads the TIFF from its start.
            ms.Position = 0;
            myImage.FromPixbuf = new Gdk.Pixbuf(ms);
            ms.Close();
            g.Dispose();
            b.Dispose();
        }


        private void NewPopupMenu(Gdk.EventButton ev)
        {
            System.Console.WriteLine("Popup Menu!");
            Gtk.Menu popupMenu = new Menu();
            AccelGroup agr = new AccelGroup();
            ImageMenuItem menuItem = new ImageMenuItem("Edit Day Label");
            menuItem.Image = new Image(Stock.Convert, IconSize.SmallToolbar);
            menuItem.Activated += new EventHandler(EditLabel);
            popupMenu.Append(menuItem);
            menuItem = new ImageMenuItem("No School");
            menuItem.Image = new Image(Stock.No, IconSize.SmallToolbar);
            menuItem.Activated += new EventHandler(NoSchool);
            popupMenu.Append(menuItem);
            menuItem = new ImageMenuItem("Half-Day",agr);
            menuItem.Image = new Image(Stock.Remove, IconSize.SmallToolbar);
            menuItem.Activated += new EventHandler(HalfDay);
            popupMenu.Append(menuItem);
            popupMenu.ShowAll();
            // With no event, the button and time are passed as 0.
            popupMenu.Popup(null, null, null, IntPtr.Zero, (ev == null ? 0 : ev.Button), (ev == null ? 0 : ev.Time));
            popupMenu = null;
        }


        private void OnButtonPress(object o, ButtonReleaseEventArgs args)
        {
            System.Console.WriteLine("Pressed button {0}", args.Event.Button);
            // Only button 3, the secondary button, opens the menu; other releases are just logged.
            switch (args.Event.Button)
            {
                case 3:
                    this.NewPopupMenu(args.Event);
                    break;
            }
        }

        private void PopupMenuCb(object o, PopupMenuArgs args)
        {
            System.Console.WriteLine("Popup Menu Called!");
            this.NewPopupMenu(null);
        }

        void EditLabel(object o, EventArgs e)
        {
            DialogEx myDialog = new DialogEx("Days");
            myDialog.Labels[0].Text = myDay.SchoolDate.DayOfWeek.ToString() + " (" + myDay.SchoolDate.ToShortDateString() + ")";
            myDialog.Entries[0].Text = myDay.Description.ToString();
            myDialog.Response += new ResponseHandler(FormResponse);
            myDialog.ShowAll();
            myDialog.Run();
        }
        private void FormResponse(object sender, ResponseArgs args)
        {
            DialogEx myDialog = (DialogEx)sender;

            // Only Ok writes the entry text to the row and redraws, but every response destroys
            // the dialog.
            switch ((Gtk.ResponseType)args.ResponseId)
            {
                case (Gtk.ResponseType.Ok):
                    myDay.Description = myDialog.Entries[0].Text;
                    setText(myDay);
                    break;
                default:
                    break;
            }
            myDialog.Destroy();
        }
        private void NoSchool(object o, EventArgs e)
        {
            // Both shortcuts overwrite the description with fixed text and redraw at once.
            myDay.Description = "No School";
            setText(myDay);
        }
        private void HalfDay(object o, EventArgs e)
        {
            myDay.Description = "Half-Day";
            setText(myDay);
        }
	}
}
