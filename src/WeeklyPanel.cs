/*
 * Builds the weekly planning tab: a toolbar for moving between weeks and editing classes, and a
 * grid with one column of seven day editors per class, with day labels down the side and class
 * names across the top. CreateWeeklyPage tears down and rebuilds the grid from the class table.
 * ChangeDateTime runs after each rebuild and on date changes, binding each editor to the Plans row
 * for its class and day and adding rows that are missing. Days rows are likewise looked up or
 * created as labels are drawn, so showing a week can add rows to both tables.
 */
using System;

using Gtk;
using System.Data;



namespace LessonPlanGtk
{
    public class WeeklyPanel : VBox
    {
        /// <summary>
        /// Class rows shown as columns; its DataSet is cast to LessonData when new plan rows are
        /// needed.
        /// </summary>
        internal LessonData.ClassPlansDataTable myClasses;
        internal LessonData.DaysDataTable myDaysTable;
        /// <summary>
        /// Sorted by ClassPlansID in the constructor, so class columns appear in that order.
        /// </summary>
        internal DataView ClassPlansDataview = new DataView();
        internal Label StatusDisplay;
        internal TextViewEditor myTextViewToolbar;

        //Instance of Components used in the Weekly Tab
        internal Toolbar myToolbar = new Toolbar();
        internal VBox CenterPage = new VBox();
        /// <summary>
        /// These are only initial instances: CreateWeeklyPage destroys and replaces them, and the
        /// page is added to this box only when that method runs.
        /// </summary>
        internal HBox WeeklyBox = new HBox();
        internal HBox lbClassBox = new HBox();
        internal VBox lbDayBox = new VBox();
        internal ScrolledWindow WeeklyScrWin = new ScrolledWindow();
        internal Viewport lbClassWin = new Viewport();
        internal Viewport lbDaysWin = new Viewport();
        internal HBox HPage = new HBox();
        /// <summary>
        /// Its WeeklyCalendar.Date is used as day offset 0 of the week shown.
        /// </summary>
        internal ChooseDate myDateChoice = new ChooseDate(1, true);
        internal Gtk.Table table = new Gtk.Table(3, 3, false);
        internal Viewport MainBox = new Viewport();


        public WeeklyPanel(Gtk.Label Status, LessonData.ClassPlansDataTable ClassPlansTable, LessonData.DaysDataTable DaysTable, TextViewEditor TextViewToolbar)
        {
            myClasses = ClassPlansTable;
            myDaysTable = DaysTable;
            StatusDisplay = Status;
            ClassPlansDataview.Table = myClasses;
            myTextViewToolbar = TextViewToolbar;

            ClassPlansDataview.Sort = "ClassPlansID";
            Label Title = new Label("Weekly Plans");
            Title.Xpad = 7;
            Title.Xalign = 0;
            SetLabelSize(Title, "large");

            HBox ImageTitle = new HBox();
            Image myIcon = new Image("Weekly", IconSize.SmallToolbar);
            ImageTitle.Add(myIcon);
            ImageTitle.Add(Title);
            ToolItem myTitle = new ToolItem();
            myTitle.Add(ImageTitle);

            myDateChoice.SetMonday(DateTime.Now);
            myDateChoice.changeDate();

            ToolItem AddClasses = new ToolItem();
            Gtk.Button btnAddClasses = MakeAddButton("Edit Classes", "Apple");
            AddClasses.Add(btnAddClasses);

            ToolItem myDateChoiceHolder = new ToolItem();
            myDateChoiceHolder.Add(myDateChoice);


            Gtk.ToolButton btnPrevWeek = new Gtk.ToolButton(new Gtk.Image(Gtk.Stock.GoBack, IconSize.SmallToolbar), "");
            Gtk.ToolButton btnForWeek = new Gtk.ToolButton(new Gtk.Image(Gtk.Stock.GoForward, IconSize.SmallToolbar), "");

            Gtk.Tooltips tts = new Gtk.Tooltips();
            myTitle.SetTooltip(tts, Title.Text, "");
            btnPrevWeek.SetTooltip(tts, "Previous Week", "");
            btnForWeek.SetTooltip(tts, "Next Week", "");
            myDateChoiceHolder.SetTooltip(tts, "Choose Date", "");
            AddClasses.SetTooltip(tts, "Edit Classes", "");

            myToolbar.Add(myTitle);
            SeparatorToolItem tbSep1 = new SeparatorToolItem();
            tbSep1.Expand = true;
            tbSep1.Draw = false;

            myToolbar.Add(tbSep1);
            myToolbar.Add(btnPrevWeek);
            myToolbar.Add(btnForWeek);
            myToolbar.Add(myDateChoiceHolder);
            SeparatorToolItem tbSep2 = new SeparatorToolItem();
            tbSep2.Expand = true;
            tbSep2.Draw = false;
            myToolbar.Add(tbSep2);
            myToolbar.Add(AddClasses);
            myToolbar.ToolbarStyle = ToolbarStyle.Icons;
            myToolbar.Tooltips = true;
            myToolbar.IconSize = IconSize.SmallToolbar;
            this.Add(myToolbar);
            // The toolbar is packed from the end of this box without expanding, so it keeps its
            // natural size beside the page added later.
            this.SetChildPacking(myToolbar, false, false, 0, PackType.End);

            btnPrevWeek.Clicked += new EventHandler(BtnPrevWeek_Clicked);
            btnForWeek.Clicked += new EventHandler(BtnForWeek_Clicked);
            btnAddClasses.Clicked += new EventHandler(BtnEditClasses_Clicked);
        }

        /// <summary>
        /// Makes a button showing the named icon next to a padded text label; the caller connects
        /// its Clicked handler.
        /// </summary>
        private Gtk.Button MakeAddButton(string myTitle, string stock_id)
        {
            Gtk.Button btnMyButton = new Button();
            HBox myBox = new HBox();
            Gtk.Image myImage = new Image(stock_id, IconSize.SmallToolbar);
            Gtk.Label myLabel = new Label(myTitle);
            myLabel.Xpad = 5;
            myBox.Add(myImage);
            myBox.Add(myLabel);
            btnMyButton.Add(myBox);
            return btnMyButton;
        }


        private void BtnPrevWeek_Clicked(object sender, EventArgs e)
        {
            // The date as an OLE Automation day count: subtracting 7 moves exactly one week back
            // and keeps the time of day.
            myDateChoice.changeDate(DateTime.FromOADate(myDateChoice.WeeklyCalendar.Date.ToOADate() - 7));
        }

        private void BtnForWeek_Clicked(object sender, EventArgs e)
        {
            // Same as the previous-week handler, but adding 7 days.
            myDateChoice.changeDate(DateTime.FromOADate(myDateChoice.WeeklyCalendar.Date.ToOADate() + 7));
        }


        /// <summary>
        /// Rebuilds the page from scratch. Old children and containers are destroyed, then a new
        /// page is added and shown: either the full grid for the current classes or, with no
        /// classes, a single large button that opens the class editor.
        /// </summary>
        public void CreateWeeklyPage()
        {
            StatusDisplay.Text = "Updating Weekly Tabs";
            // Children are cleared first, then the containers themselves are destroyed before new
            // ones replace every field.
            RemoveWeeklyClasses();
            RemoveDays();

            //remove old page
            while (HPage.Children.Length > 0)
                HPage.Children[0].Destroy();
            table.Destroy();
            WeeklyBox.Destroy();
            lbClassWin.Destroy();
            lbDaysWin.Destroy();
            lbClassBox.Destroy();
            lbDayBox.Destroy();
            WeeklyScrWin.Destroy();
            MainBox.Destroy();
            HPage.Destroy();
            // The date handler goes with the old page; it is put back below only when there are
            // day labels and plan boxes for it to change.
            myDateChoice.CurrentDateChanged -= new EventHandler(ChangeDateTime);

            //add new page
            if (myClasses.Rows.Count > 0)
            {
                WeeklyBox = new HBox();
                lbClassBox = new HBox();
                lbDayBox = new VBox();
                lbClassWin = new Gtk.Viewport();
                lbDaysWin = new Gtk.Viewport();
                WeeklyScrWin = new ScrolledWindow();

                HPage = new HBox();
                table = new Gtk.Table(3, 3, false);
                MainBox = new Gtk.Viewport();
                // Layout of the 3 by 3 table: plan editors in the center, day labels at the left,
                // class names in the top middle, and scrollbars to the right and below.
                table.Attach(MainBox, 1, 2, 1, 2, AttachOptions.Expand | AttachOptions.Fill, AttachOptions.Expand | AttachOptions.Fill, 0, 0);
                table.Attach(lbDaysWin, 0, 1, 1, 2, AttachOptions.Fill, AttachOptions.Fill, 0, 0);
                table.Attach(lbClassWin, 1, 2, 0, 1, AttachOptions.Fill, AttachOptions.Fill, 0, 0);
                VScrollbar VertSlider = new VScrollbar(null);
                table.Attach(VertSlider, 2, 3, 1, 2, AttachOptions.Fill, AttachOptions.Fill, 0, 0);
                HScrollbar HorzSlider = new HScrollbar(null);
                table.Attach(HorzSlider, 1, 2, 2, 3, AttachOptions.Fill, AttachOptions.Fill, 0, 0);

                // The scrollbars and both label viewports share MainBox's adjustments, so
                // scrolling the plans moves the class names sideways and the day labels up and
                // down with them.
                VertSlider.Adjustment = MainBox.Vadjustment;
                HorzSlider.Adjustment = MainBox.Hadjustment;

                MainBox.Add(WeeklyBox);
                MainBox.ShadowType = ShadowType.EtchedIn;

                lbClassWin.Add(lbClassBox);
                lbClassWin.ShadowType = ShadowType.None;
                lbClassWin.Hadjustment = MainBox.Hadjustment;
                lbClassWin.CanFocus = true;

                lbDaysWin.Add(lbDayBox);
                lbDaysWin.ShadowType = ShadowType.None;
                lbDaysWin.Vadjustment = MainBox.Vadjustment;
                lbDaysWin.CanFocus = true;

                // Small size requests let the table shrink, leaving the rest to the scrollbars.
                MainBox.HeightRequest = 100;
                MainBox.WidthRequest = 100;
                lbDaysWin.HeightRequest = 100;
                lbClassWin.WidthRequest = 100;
                HPage.Add(table);

                myDateChoice.CurrentDateChanged += new EventHandler(ChangeDateTime);

                // MakeDays has to run before the call below, because ChangeDays reads the seven
                // labels it adds to lbDayBox by index.
                MakeWeekly();
                MakeDays();
                // The new boxes are bound to their plans for the week shown.
                ChangeDateTime(this, EventArgs.Empty);
            }
            else
            {
                // With no classes there is nothing to bind, so the date handler stays detached,
                // and the button opens the same editor as the toolbar.
                HPage = new HBox();
                Button AddButton = new Button();
                VBox AddButtonBox = new VBox();
                Label AddLabel = new Label("To begin you must add classes.");
                Label AddLabel2 = new Label("Click me.");


                SetLabelSize(AddLabel, "xx-large");
                SetLabelSize(AddLabel2, "xx-large");

                AddButtonBox.Add(AddLabel);
                AddButtonBox.Add(AddLabel2);
                AddButton.Add(AddButtonBox);
                AddButton.Clicked += new EventHandler(BtnEditClasses_Clicked);

                HPage.Add(AddButton);
            }
            // Either branch leaves HPage as this box's new child; ShowAll is needed because new
            // GTK widgets start hidden.
            this.Add(HPage);
            this.ShowAll();
            StatusDisplay.Text = "";
        }


        private void SetLabelSize(Label ChangeLabel, string TextSize)
        {
            // The label's current text is read, so Text has to be set first. It is escaped before
            // being wrapped in bold span markup, so names containing < or & display as typed;
            // TextSize is a Pango size keyword such as large.
            ChangeLabel.Markup = "<b><span size='" + TextSize + "'>" + GLib.Markup.EscapeText(ChangeLabel.Text) + "</span></b>";
        }

        private void RemoveWeeklyClasses()
        {
            // Children[0] is destroyed until the box is empty, since the array is read again on
            // each pass.
            while (WeeklyBox.Children.Length > 0)
                WeeklyBox.Children[0].Destroy();

            while (lbClassBox.Children.Length > 0)
                lbClassBox.Children[0].Destroy();
        }

        private void RemoveDays()
        {
            while (lbDayBox.Children.Length > 0)
                lbDayBox.Children[0].Destroy();
        }

        /// <summary>
        /// Adds one title and one column per class row, in view order. Each column holds seven
        /// TextViewPlus editors named Day0 to Day6 and tied to that class row; their plans are
        /// bound later by ChangeDateTime.
        /// </summary>
        private void MakeWeekly()
        {

            for (int pk = 0; pk < this.ClassPlansDataview.Count; pk++)
            {
                if (ClassPlansDataview[pk] != null)
                {
                    //create container box for classes week
                    VBox tbClassWeek = new VBox();

                    //create eventbox for editting
                    EventBoxEx evClass = new EventBoxEx(ClassPlansDataview[pk].Row);

                    //create label to describe class title
                    Label tbClassTitle = new Label();
                    tbClassTitle.WidthRequest = 150;
                    tbClassTitle.HeightRequest = 20;
                    //set the value and align
                    if (!ClassPlansDataview[pk].Row.IsNull(myClasses.ClassNamesColumn.ColumnName))
                    {
                        tbClassTitle.Text = ClassPlansDataview[pk].Row[myClasses.ClassNamesColumn.ColumnName].ToString();
                        SetLabelSize(tbClassTitle, "large");
                    }

                    evClass.ButtonReleaseEvent += new ButtonReleaseEventHandler(EditLabel);
                    //add title to event panel
                    evClass.Add(tbClassTitle);
                    //add event panel to class tab
                    lbClassBox.Add(evClass);


                    for (int day = 0; day <= 6; day++)
                    {

                        #region Create Text View Plus object
                        TextViewPlus myTextView = new TextViewPlus(myTextViewToolbar);
                        myTextView.WidthRequest = 150;
                        myTextView.HeightRequest = 150;
                        myTextView.TextView.Name = "Day" + day.ToString();
                        myTextView.TextView.ParentRow = (LessonData.ClassPlansRow)ClassPlansDataview[pk].Row;
                        #endregion

                        tbClassWeek.Add(myTextView);
                        // Pending events are handled after each editor is made, so with 5 classes
                        // this runs 35 times during one build.
                        DoEvents();
                    }
                    WeeklyBox.Add(tbClassWeek);
                }
            }
        }
        /// <summary>
        /// Swaps the title label for an entry of the same size bound to the class row. An EventBox
        /// holds a single child, so the label is destroyed before the entry is added. Focus moves
        /// into the entry so that leaving it triggers EndEditLabel.
        /// </summary>
        void EditLabel(object sender, ButtonReleaseEventArgs e)
        {
            EventBoxEx evSender = (EventBoxEx)sender;
            Label lbforEdit = (Label)evSender.Children[0];
            EntryEx txtTemp = new EntryEx();
            txtTemp.Name = myClasses.ClassNamesColumn.ColumnName;
            txtTemp.WidthRequest = lbforEdit.WidthRequest;
            txtTemp.HeightRequest = lbforEdit.HeightRequest;
            txtTemp.FocusOutEvent += new FocusOutEventHandler(EndEditLabel);
            txtTemp.SetValue(evSender.myRow);
            //remove old label
            lbforEdit.Destroy();
            //put text box there
            evSender.Add(txtTemp);
            txtTemp.Show();
            txtTemp.GrabFocus();

        }

        /// <summary>
        /// Reverses the swap when the entry loses focus: a large bold label with the entry's text
        /// and size replaces it. This method itself writes nothing to the row.
        /// </summary>
        private void EndEditLabel(object sender, FocusOutEventArgs e)
        {
            EntryEx txtSender = (EntryEx)sender;
            EventBoxEx evforEdit = (EventBoxEx)txtSender.Parent;
            Label lbSave = new Label();
            lbSave.WidthRequest = txtSender.WidthRequest;
            lbSave.HeightRequest = txtSender.HeightRequest;
            lbSave.Text = txtSender.Text;
            txtSender.Destroy();
            evforEdit.Add(lbSave);
            SetLabelSize(lbSave, "large");
            lbSave.Show();
            lbSave.GrabFocus();

        }

        /// <summary>
        /// Creates seven day labels, named 0 to 6, for the calendar date plus 0 to 6 days. The
        /// height is set before setText because the label's image is drawn at that height.
        /// </summary>
        private void MakeDays()
        {
            RemoveDays();
            VerticalText DayLabel = new VerticalText();
            for (int day = 0; day <= 6; day++)
            {
                DayLabel = new VerticalText();
                DayLabel.Name = Convert.ToString(day);
                DayLabel.WidthRequest = 27;
                DayLabel.HeightRequest = 150;
           
                // For example, offset 3 is the calendar date plus three days, and its Days row is
                // found or created here.
                DateTime TestDate = myDateChoice.WeeklyCalendar.Date.Add(new TimeSpan(day, 0, 0, 0));
                DayLabel.setText(GetDateDescription(TestDate));
                lbDayBox.Add(DayLabel);
            }
            DoEvents();
        }

        /// <summary>
        /// Redraws the existing labels in place for the newly chosen week; it expects the seven
        /// children in lbDayBox that MakeDays leaves.
        /// </summary>
        private void ChangeDays()
        {
            for (int day = 0; day <= 6; day++)
            {
                VerticalText DayLabel1 = (VerticalText)lbDayBox.Children[day];
                DateTime TestDate = myDateChoice.WeeklyCalendar.Date.Add(new TimeSpan(day, 0, 0, 0));
                DayLabel1.setText(GetDateDescription(TestDate));
            }
        }

        /// <summary>
        /// First redraws the day labels. Then, for every editor, it finds or creates the Plans row
        /// for its class and date and binds the editor to that row's Description.
        /// </summary>
        public void ChangeDateTime(object sender, EventArgs e)
        {
            ChangeDays();
            // Each class column holds one box per day offset, 0 to 6 as in MakeWeekly.
            for (int classColumn = 0; classColumn < WeeklyBox.Children.Length; classColumn++)
            {
                VBox tbClassTab1 = (VBox)WeeklyBox.Children[classColumn];
                for (int day = 0; day < tbClassTab1.Children.Length; day++)
                {
                    TextViewPlus tvPoint = (TextViewPlus)tbClassTab1.Children[day];
                    LessonData.PlansRow[] myPlans = (LessonData.PlansRow[])tvPoint.TextView.ParentRow.GetChildRows(myClasses.ChildRelations["ClassPlans_Plans"]);

                    DateTime myDate = myDateChoice.WeeklyCalendar.Date.Add(new TimeSpan(day, 0, 0, 0));

                    bool found = false;
                    int counter;
                    for (counter = 0; counter < myPlans.Length; counter++)
                    {
                        LessonData.PlansRow myRow = myPlans[counter];
                        // Dates must match exactly, time of day included; rows with no date are
                        // skipped, and the first match wins.
                        if (!myRow.IsPlanDateNull() && myRow.PlanDate == myDate)
                        {
                            tvPoint.TextView.SetValue(myRow, "Description");
                            found = true;
                            break;
                        }
                        DoEvents();
                    }
                    // With no match, a new plan is made: the row is added to Plans, given its date
                    // and linked to the class row, then bound, so every editor ends up with a row
                    // to edit.
                    if (!found)
                    {
                        LessonData d = (LessonData)myClasses.DataSet;


                        LessonData.PlansRow newRow = d.Plans.NewPlansRow();
                        d.Plans.Rows.Add(newRow);
                        newRow.PlanDate = myDate;
                        newRow.SetParentRow(tvPoint.TextView.ParentRow);
                        tvPoint.TextView.SetValue(newRow, "Description");
                    }
                }
            }
        }

        /// <summary>
        /// Run shows the class editor modally; its response handler destroys it and rebuilds the
        /// page, so class changes show at once.
        /// </summary>
        void BtnEditClasses_Clicked(object sender, EventArgs e)
        {
            #region Open Edit Class Dialog
            ClassesForm myClassForm = new ClassesForm(myClasses);
            myClassForm.Response += new ResponseHandler(ClassesDialogResp);
            myClassForm.Run();
            #endregion

        }
        private void ClassesDialogResp(object sender, ResponseArgs args)
        {
            // Any response, Ok or not, leads to a full rebuild.
            ClassesForm myForm = (ClassesForm)sender;
            myForm.Destroy();
            //Refresh screen
            CreateWeeklyPage();
        }

        public void DoEvents()
        {
            // Handles every pending GTK event and returns once none are left; called inside the
            // long build loops.
            while (Application.EventsPending())
                Application.RunIteration();
        }

        /// <summary>
        /// Returns the days row for the given date, adding a new one if none exists.
        /// </summary>
        /// <param name="myDate">day to test</param>
        private LessonData.DaysRow GetDateDescription(DateTime myDate)
        {
            //search rows and return description
            int counter;
            // A linear scan with exact DateTime equality, so a date carrying a time of day gets
            // its own row. A new row starts with an empty description and is added to the table
            // before it is returned.
            for (counter = 0;counter < myDaysTable.Rows.Count; counter++)
            {
                if (myDaysTable[counter].SchoolDate == myDate)
                    return myDaysTable[counter];
            }
            LessonData.DaysRow dRow = myDaysTable.NewDaysRow();
            dRow.SchoolDate = myDate;
            dRow.Description = "";
            myDaysTable.AddDaysRow(dRow);
            return dRow;
        }

    }
}
