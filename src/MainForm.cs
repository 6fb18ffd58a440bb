/*
 * Builds the main lesson-plan window and runs its editing workflow: a lesson editor page and a
 * weekly page share one notebook, and both work on a single LessonData data set held in Lessons1.
 * The constructor registers stock icons, builds menus, toolbars and pages, and wires their events.
 * Load must run after construction to show the window and start an empty file. Opening reads a
 * backup copy of the XML file, upgrading older layouts by file version. Record navigation moves
 * CurrentRowIndex through the sorted LessonsDataview, and PositionChanged rebinds every editor to
 * that row. Edit, undo and find commands act on ActiveControl, the innermost focused widget, which
 * WidgetCalled tracks.
 */
using System;
using System.IO;
using System.Data;
using System.Collections;
using Gtk;

namespace LessonPlanGtk
{
	public class MainForm : Window
	{

		/// <summary>
		/// Maps each focused Entry or TextView to its undo recorder (UndoEntry or UndoTextView).
		/// WidgetCalled adds an entry the first time a widget gets focus, and Undo_Clicked and
		/// Redo_Clicked look them up. It is static, so every MainForm shares the same map.
		/// </summary>
		public static Hashtable EntryUndos = new Hashtable();

		/// <summary>
		/// The innermost focused widget found by findFocusChild. The clipboard, delete, select-all,
		/// undo and redo handlers all call GetType on it, so one of them run before any widget has
		/// had focus finds it null.
		/// </summary>
		public object ActiveControl;

		public MenuEdit EditItem;
		public MenuFile FileItem;
		public MenuTool ToolsItem;
		internal BarMain Toolbar1;
		internal BarStatus Statusbar1;
		internal ToolButton BtnToggleDirectory;
		internal WeeklyPanel myWeekly;
		/// <summary>
		/// The row shown in the editor, taken from LessonsDataview at CurrentRowIndex by
		/// PositionChanged. It is null when the view is empty, and the widgets are then bound to no
		/// row.
		/// </summary>
		internal LessonData.LessonsRow CurrentRow;
		internal FindReplace FindBar;
		private Clipboard TextViewClipboard;
		
		/// <summary>
		/// Field initializers run before this body, so MainMenu, LessonTabControl, ToolbarRecord,
		/// Lessons1 and the other declared widgets already exist when it uses them.
		/// </summary>
		public MainForm() : base ("Lesson Plan")
		{ 
			// Undos, EntryEx and TextViewEx find the main form by this name.
			Name = "LessonPlanGtk_MainForm";
			//
			//Set Window Size
			//
			Resize (600, 400);

			//
			// Set Window Icon
			//
			IconFactory iconFactory = new IconFactory();
			// Every image below is registered under a stock id. Image("Lesson", ...),
			// TabControlImgLabel and the toolbar buttons look them up by that id, so this block
			// must run before any of them.
			IconSet iconSet = new IconSet(OS.PicStream("BlueLP.ico"));
			iconFactory.Add("LP", iconSet);
			iconSet = new IconSet(OS.PicStream("WeeklyPlan2.tif"));
			iconFactory.Add("Weekly", iconSet); 
			iconSet = new IconSet(OS.PicStream("LessonPlan.tif"));
			iconFactory.Add("Lesson", iconSet);
			iconSet = new IconSet(OS.PicStream("dooropen.ico"));
			iconFactory.Add("DirOpen", iconSet);
			iconSet = new IconSet(OS.PicStream("doorclosed.ico"));
			iconFactory.Add("DirClose", iconSet);
			iconSet = new IconSet(OS.PicStream("bullseye.tif"));
			iconFactory.Add("Bullseye", iconSet);
			iconSet = new IconSet(OS.PicStream("gavel.tif"));
			iconFactory.Add("Gavel", iconSet);
			iconSet = new IconSet(OS.PicStream("KeyQuestions.tif"));
			iconFactory.Add("KeyQuestions", iconSet);
			iconSet = new IconSet(OS.PicStream("methane.tif"));
			iconFactory.Add("Methane", iconSet);
			iconSet = new IconSet(OS.PicStream("next.tif"));
			iconFactory.Add("Next", iconSet);
			iconSet = new IconSet(OS.PicStream("previous.tif"));
			iconFactory.Add("Previous", iconSet);
			iconSet = new IconSet(OS.PicStream("replace.tif"));
			iconFactory.Add("Replace", iconSet);
			iconSet = new IconSet(OS.PicStream("apple1.tif"));
			iconFactory.Add("Apple", iconSet);

			iconSet = new IconSet(OS.PicStream("C.tif"));
			iconFactory.Add("C", iconSet);
			iconSet = new IconSet(OS.PicStream("D.tif"));
			iconFactory.Add("D", iconSet);
			iconSet = new IconSet(OS.PicStream("frown.tif"));
			iconFactory.Add("Frown", iconSet);
			iconSet = new IconSet(OS.PicStream("sidesmile.tif"));
			iconFactory.Add("Sidesmile", iconSet);
			iconSet = new IconSet(OS.PicStream("othermouth.tif"));
			iconFactory.Add("Othermouth", iconSet);
			iconSet = new IconSet(OS.PicStream("star.tif"));
			iconFactory.Add("Star", iconSet);
			iconSet = new IconSet(OS.PicStream("spade.tif"));
			iconFactory.Add("Spade", iconSet);
			iconSet = new IconSet(OS.PicStream("shadedstar.tif"));
			iconFactory.Add("ShadedStar", iconSet);
			iconSet = new IconSet(OS.PicStream("graystar.tif"));
			iconFactory.Add("GrayStar", iconSet);
			
			// AddDefault adds the factory to GTK's default search list. Without it the stock ids
			// above would not resolve, and RenderIcon on the next line would find no "LP" image.
			iconFactory.AddDefault();
			Icon = RenderIcon ("LP", IconSize.Dialog, "LP");
			
			//
			// Create File Menu
			//
			FileItem = new MenuFile (IconSize.Menu);
			// The File menu and the main toolbar call the same handlers. A change to Open_Click,
			// Save_Click, Print_Click or New_Click therefore affects both paths.
			MainMenu.Add (FileItem);
			FileItem.ItemOpen.Activated += new EventHandler (Open_Click);
			FileItem.ItemSave.Activated += new EventHandler (Save_Click);
			FileItem.ItemSaveAs.Activated += new EventHandler (SaveAs_Click);
			FileItem.ItemNew.Activated += new EventHandler (New_Click);
			FileItem.ItemExport.Activated += new EventHandler (Export_Click);
			FileItem.ItemPrint.Activated += new EventHandler (Print_Click);
			FileItem.ItemClose.Activated += new EventHandler (Close_Click);
			FileItem.ItemQuit.Activated += new EventHandler (Quit_Click);
			
			EditItem = new MenuEdit (IconSize.Menu);
			MainMenu.Add (EditItem);
			EditItem.ItemUndo.Activated += new EventHandler (Undo_Clicked);
			EditItem.ItemRedo.Activated += new EventHandler (Redo_Clicked);
			EditItem.ItemCopy.Activated += new EventHandler (Copy_Clicked);
			EditItem.ItemPaste.Activated += new EventHandler (Paste_Clicked);
			EditItem.ItemCut.Activated += new EventHandler (Cut_Clicked);
			EditItem.ItemDelete.Activated += new EventHandler (Delete_Clicked);
			EditItem.ItemSelectAll.Activated += new EventHandler (SelectAll_Clicked);
			EditItem.ItemFind.Activated += new EventHandler (Find_Clicked);
			
			ToolsItem = new MenuTool (Gtk.IconSize.Menu);
			MainMenu.Add (ToolsItem);
			ToolsItem.ItemWeeklyPlans.Activated += new EventHandler (ItemWeekly_Clicked);
			ToolsItem.ItemLessonPlans.Activated += new EventHandler (ItemLessonPlans_Clicked);
			ToolsItem.ItemStandardsList.Activated += new EventHandler (ItemStandardsList_Clicked);
			ToolsItem.ItemEditClasses.Activated += new EventHandler (BtnEditClasses_Clicked);
			
			// The Search and Help menus are built here from declared fields. The search items get
			// no handlers in the code shown, and only About is wired.
			SearchItem.Submenu = SearchMenu;
			SearchMenu.Add (ItemSearchDb);
			AddCheckMenuItem (ItemUseFilter, SearchMenu);
			AddCheckMenuItem (ItemShowFilter, SearchMenu);
			MainMenu.Add (SearchItem);

			HelpItem.Submenu = HelpMenu;
			HelpMenu.Add (ItemAbout);
			MainMenu.Add (HelpItem);
			ItemAbout.Activated += new EventHandler (ItemAbout_Clicked);


			Toolbar1 = new BarMain ();
			Toolbar1.ToolbarStyle = Gtk.ToolbarStyle.Icons;
			Toolbar1.IconSize = IconSize.SmallToolbar;
			Toolbar1.BtnOpenDoc.Clicked += new EventHandler (Open_Click);
			Toolbar1.BtnSaveDoc.Clicked += new EventHandler (Save_Click);
			Toolbar1.BtnPrintDoc.Clicked += new EventHandler (Print_Click);
			Toolbar1.BtnNewDoc.Clicked += new EventHandler (New_Click);

			Toolbar1.ToolCopy.Clicked += new EventHandler (Copy_Clicked);
			Toolbar1.ToolPaste.Clicked += new EventHandler (Paste_Clicked);
			Toolbar1.ToolCut.Clicked += new EventHandler (Cut_Clicked);
			Toolbar1.ToolDelete.Clicked += new EventHandler (Delete_Clicked);
			Toolbar1.ToolSelectAll.Clicked += new EventHandler (SelectAll_Clicked);
			Toolbar1.ToolUndo.Clicked += new EventHandler (Undo_Clicked);
			Toolbar1.ToolRedo.Clicked += new EventHandler (Redo_Clicked);

			// One toolbar button switches the hidden-tab notebook TabControl1 between its two
			// pages. BtnTog_Clicked decides which way by reading the button's current label.
			Toolbar1.BtnTogLessonWeekly.Clicked += new EventHandler (BtnTog_Clicked);
			
			Statusbar1 = new BarStatus ();
			
			Widget TabLabel;
			
			
			//
			// Create Lesson Page
			//
			TabLabel = TabControlImgLabel ("Lesson", "Lesson");
			
			// The lesson notebook's page indices are fixed by these inserts: 0 lesson details, 1
			// goals, questions and standards, 2 materials, 3 evaluation. FindNext walks these
			// pages in index order.
			LessonTabControl.InsertPage (CreateMainPage (), TabLabel, 0);
			
			//
			//  Create Goals Page
			//
			TabLabel = TabControlImgLabel ("Goals", "Bullseye");
			LessonTabControl.InsertPage (CreateGoalsPage (), TabLabel, 1);
			
			//
			// Create Meterials & Assessments Page
			//
			TabLabel = TabControlImgLabel ("Materials", "Methane");
			// Materials list bound to the Materials table. The four columns give its visible
			// fields, and PositionChanged refills it for each lesson, grouped by the materials
			// type column.
			MaterialsTreeView = new TreeViewEx (
				"Materials and Assessments", 
				new Gdk.Color (123,135,169),
				Lessons1.Materials, 
				new DataColumn[]
				{
					Lessons1.Materials.TitleColumn,
					Lessons1.Materials.SourceColumn,
					Lessons1.Materials.LocationColumn,
					Lessons1.Materials.DescriptionColumn
				}, 
				true,
				new Image("Methane", IconSize.SmallToolbar)
			);
			HBox MaterialsBox = new HBox ();
			MaterialsBox.Add (MaterialsTreeView);

			LessonTabControl.InsertPage (MaterialsBox, TabLabel, 2);
			
			//
			// Create Evaluation Page
			//
			TabLabel = TabControlImgLabel ("Evaluation", "Sidesmile");
			LessonTabControl.InsertPage (CreateEvaluationPage (), TabLabel, 3);
			
			//
			// Create LessonTabControlPage
			//
			ToolItem Tilab = new ToolItem ();
			HBox TilabBox = new HBox ();
			Image Timage = new Image ("Lesson", IconSize.SmallToolbar);
			Label Tlabel = new Label ("Lesson Plans");
			Tlabel.SetPadding (7, 5);
			SetLabelSize (Tlabel, "large");
			TilabBox.Add (Timage);
			TilabBox.Add (Tlabel);
			Tilab.Add (TilabBox);
			
			ToolItem RecordPositionCont = new ToolItem ();
			RecordPositionCont.Add (RecordPosition);
			Label IDlab = new Label("ID:");
			ToolItem IDlabCont = new ToolItem ();
			IDlabCont.Add (IDlab);
			ToolItem IDContainer = new ToolItem ();
			ID.WidthRequest = 50;
			IDContainer.Add (ID);
			
			RecordPositionCont.SetTooltip (LessonTips, "The Lesson Record Position", "");
			IDContainer.SetTooltip (LessonTips, "The Current Lesson's ID", "");
			// The directory toggle starts in its open state, matching the visible lesson tree.
			// ShowDirectory and HideDirectory later swap its icon, label and tooltip together.
			BtnToggleDirectory = new ToolButton (new Image ("DirOpen", IconSize.LargeToolbar), "Close");
			BtnToggleDirectory.SetTooltip (LessonTips, "Close Directory", "");
			BtnFirstRecord.SetTooltip (LessonTips, "First Record", "");
			BtnLastRecord.SetTooltip (LessonTips, "Last Record", "");
			BtnPreviousRecord.SetTooltip (LessonTips, "Previous Record", "");
			BtnNextRecord.SetTooltip (LessonTips, "Next Record", "");
			BtnNewRecord.SetTooltip (LessonTips, "New Record", "");
			BtnDeleteRecord.SetTooltip (LessonTips, "Delete Record", "");
			BtnUndoRecordChanges.SetTooltip (LessonTips, "Undo Record Changes", "");
			
			ToolbarRecord.Add (Tilab);
			// A non-drawing separator set to expand pushes everything after it to the right. The
			// second one below does the same, so the title sits left, the navigation buttons in
			// the middle and the ID box on the right.
			SeparatorToolItem SepTools1 = new SeparatorToolItem ();
			SepTools1.Expand = true;
			SepTools1.Draw = false;
			ToolbarRecord.Add (SepTools1);
			ToolbarRecord.Add (BtnToggleDirectory);
			ToolbarRecord.Add (new SeparatorToolItem ());

			ToolbarRecord.Add (BtnFirstRecord);
			ToolbarRecord.Add (BtnPreviousRecord);
			ToolbarRecord.Add (RecordPositionCont);

			ToolbarRecord.Add (BtnNextRecord);
			ToolbarRecord.Add (BtnLastRecord);
			ToolbarRecord.Add (new SeparatorToolItem ());

			ToolbarRecord.Add (BtnNewRecord);
			ToolbarRecord.Add (BtnDeleteRecord);
			ToolbarRecord.Add (BtnUndoRecordChanges);
			SeparatorToolItem SepTools2 = new SeparatorToolItem ();
			SepTools2.Expand = true;
			SepTools2.Draw = false;
			ToolbarRecord.Add (SepTools2);
			ToolbarRecord.Add (IDlabCont);
			ToolbarRecord.Add (IDContainer);
			
			ToolbarRecord.ToolbarStyle = Gtk.ToolbarStyle.Icons;
			ToolbarRecord.Tooltips = true;
			ToolbarRecord.IconSize = IconSize.SmallToolbar;				

			// TabControl1 hides its tabs, so only the toolbar toggle and the Tools menu items can
			// change its page.
			TabControl1.ShowTabs = false;
			
			Widget WeeklyTabLabel = new Label ("Weekly");
			HPaned hpane1;
			
			hpane1 = new HPaned();
			hpane1.Position = 100;
			// This tree replaces the instance created by the field initializer. It lists all
			// lessons grouped by the columns given and is placed in the left pane of the split.
			LessonTreeView = new LessonTree (
				"Lesson Plans", 
				new Gdk.Color (123,135,169),
				Lessons1.Lessons, 
				new DataColumn[]
				{
					Lessons1.Lessons.TitleColumn,
					Lessons1.Lessons.SubjectColumn, 
					Lessons1.Lessons.UnitColumn, 
					Lessons1.Lessons.SectionColumn,
					Lessons1.Lessons.DateColumn
				}, 
				true
			);

			hpane1.Add1 (LessonTreeView);
			hpane1.Add2 (LessonTabControl);
			Widget LessonsTabLabel = new Label ("Lessons");
			LessonTabControlPage.Add (hpane1);
			LessonTabControlPage.Add (ToolbarRecord);
			// Packing the record toolbar with expand and fill off keeps it at its natural height.
			// The split pane above it takes the rest of the page.
			LessonTabControlPage.SetChildPacking(ToolbarRecord, false, false, 0, Gtk.PackType.Start);
			
			TabControl1.InsertPage (LessonTabControlPage, LessonsTabLabel, 0);

			// The weekly panel receives the status label, the class plans and days tables, and the
			// shared text-edit toolbar. CreateWeeklyPage rebuilds it after every open, new file or
			// class edit.
			myWeekly = new WeeklyPanel (
				Statusbar1.lbDisplay, 
				Lessons1.ClassPlans, 
				Lessons1.Days, 
				TextEditToolbar
			);
			
			// Page 1 of TabControl1 is the weekly panel. Print_Click and ItemWeekly_Clicked depend
			// on that index.
			TabControl1.InsertPage (myWeekly, WeeklyTabLabel, 1);

			VBox vb1 = new VBox ();
			Add (vb1);
			
			//Create Toolbar Pane
			
			HBox hb1 = new HBox ();

			
			//
			//Put Items in Box
			//
			hb1.Add (TabControl1);
			
			// The find bar is created visible, but Load hides it after ShowAll. Find_Clicked makes
			// it visible again.
			FindBar = new FindReplace (IconSize.SmallToolbar);
			FindBar.NextBtn.Clicked += new EventHandler (FindNext);
			FindBar.ReplaceBtn.Clicked += new EventHandler (ReplaceWith);
			
			vb1.Add (MainMenu);
			vb1.Add (Toolbar1);
			vb1.Add (TextEditToolbar.MainMenu);
			vb1.Add (TextEditToolbar);
			vb1.Add (hb1);
			vb1.Add (FindBar);
			vb1.Add (Statusbar1);
			// Only the centre box hb1 expands. The menus, the toolbars, the find bar and the status
			// bar keep their natural height.
			vb1.SetChildPacking (Statusbar1, false, false, 0, Gtk.PackType.Start);
			vb1.SetChildPacking (MainMenu, false, false, 0, Gtk.PackType.Start);
			vb1.SetChildPacking (FindBar, false, false, 0, Gtk.PackType.Start);
			vb1.SetChildPacking (Toolbar1, false, false, 0, Gtk.PackType.Start);
			vb1.SetChildPacking (TextEditToolbar.MainMenu, false, false, 0, Gtk.PackType.Start);
			vb1.SetChildPacking (TextEditToolbar, false, false, 0, Gtk.PackType.Start);
			
			//
			// Setup Base DataSet
			//
			// The view sorts by "Lesson ID", so CurrentRowIndex counts positions in ID order, not
			// in table row order.
			LessonsDataview.Table = Lessons1.Lessons;
			// The sort string names the "Lesson ID" column, which is also the name given to the ID
			// entry.
			LessonsDataview.Sort = "Lesson ID";
			
			//
			//Set Events
			//
			BtnToggleDirectory.Clicked += new EventHandler (ToggleDir_Click);
			BtnFirstRecord.Clicked += new EventHandler (BtnFirstRecord_Clicked);
			BtnPreviousRecord.Clicked += new EventHandler (BtnPreviousRecord_Clicked);
			BtnNextRecord.Clicked += new EventHandler (BtnNextRecord_Clicked);
			BtnLastRecord.Clicked += new EventHandler (BtnLastRecord_Clicked);
			BtnNewRecord.Clicked += new EventHandler (BtnNewRecord_Clicked);
			BtnDeleteRecord.Clicked += new EventHandler (BtnDeleteRecord_Clicked);
			// FocusChildSet fires when focus moves among the window's direct children.
			// WidgetCalled then searches down for the real focused widget.
			FocusChildSet += new FocusChildSetHandler (WidgetCalled);
			
		}

		/// <summary>
		/// The widgets below are created at field initialization, before the constructor body runs.
		/// The constructor only arranges them and connects their events.
		/// </summary>
		internal MenuBar MainMenu = new MenuBar ();
		internal MenuItem SearchItem = new MenuItem ("_Search");
		internal Menu SearchMenu = new Menu ();
		internal ImageMenuItem ItemSearchDb = new ImageMenuItem ("Search Database");
		internal CheckMenuItem ItemUseFilter = new CheckMenuItem ("Use Filter");
		internal CheckMenuItem ItemShowFilter = new CheckMenuItem ("Show Filter");
		internal MenuItem HelpItem = new MenuItem ("_Help");
		internal Menu HelpMenu = new Menu ();
		internal ImageMenuItem ItemAbout = new ImageMenuItem ("About Lesson Plan");
		internal TextViewEditor TextEditToolbar = new TextViewEditor ();
		public Notebook LessonTabControl = new Notebook ();
		internal VBox LessonTabControlPage = new VBox ();
		internal Tooltips LessonTips = new Tooltips ();
		/// <summary>
		/// A three-string-column tree store. In the code shown it is not attached to any view.
		/// </summary>
		internal TreeStore LessonStore = new TreeStore (typeof (string), typeof (string), typeof (string));
		internal LessonTree LessonTreeView = new LessonTree ();
		internal EntryEx LessonTitle = new EntryEx ();
		internal TreeViewEx GoalsTreeView = new TreeViewEx ();
		internal TreeViewEx StandardsTreeView = new TreeViewEx ();
		internal TreeViewEx QuestionsTreeView = new TreeViewEx ();
		internal TreeViewEx MaterialsTreeView = new TreeViewEx ();
		internal Toolbar ToolbarRecord = new Toolbar ();
		internal ToolButton BtnFirstRecord = new ToolButton (Stock.GotoFirst);
		internal ToolButton BtnLastRecord = new ToolButton (Stock.GotoLast);
		internal ToolButton BtnPreviousRecord = new ToolButton (Stock.GoBack);
		internal ToolButton BtnNextRecord = new ToolButton (Stock.GoForward);
		internal ToolButton BtnNewRecord = new ToolButton (Stock.New);
		internal ToolButton BtnDeleteRecord = new ToolButton (Stock.Delete);
		internal ToolButton BtnUndoRecordChanges = new ToolButton (Stock.Undo);
		internal Label RecordPosition = new Label ("Record Position");
		internal EntryEx ID = new EntryEx ();
		internal Notebook TabControl1 = new Notebook ();
		/// <summary>
		/// Set false after every open, save and new file. CloseFile consults it, and while it is
		/// true the open, new, close and quit commands stop without acting.
		/// </summary>
		internal bool IsEdited=false;
		internal LessonData Lessons1 = new LessonData();
		internal DataView LessonsDataview = new System.Data.DataView();
		/// <summary>
		/// Position within the sorted LessonsDataview, not within the Lessons table. It ranges from
		/// 0 to Count-1 when rows exist and is reset to 0 when the view is empty.
		/// </summary>
		internal int CurrentRowIndex = 0;
		/// <summary>
		/// myWidgets holds the fixed editors that changeTextEntries rebinds on every record change.
		/// myCustoms holds the TextViewPlus editors made for custom fields, and it is cleared
		/// whenever CustomBox is emptied.
		/// </summary>
		internal System.Collections.ArrayList myWidgets = new System.Collections.ArrayList();
		internal System.Collections.ArrayList myCustoms = new System.Collections.ArrayList();
		/// <summary>
		/// Holds one row of label and editor per custom field of the current lesson. It sits
		/// between the fixed fields and the Add Field button on the lesson page.
		/// </summary>
		internal VBox CustomBox = new VBox();
		/// <summary>
		/// An empty string means the data has no file yet. Save_Click and SaveFile then fall back
		/// to the Save As dialog, and SetStatusBar shows the unsaved state.
		/// </summary>
		internal string FileName = "";
		internal string ProductName = "Lesson Plan 101";
		/// <summary>
		/// SaveFile writes this into the About row. OpenFile reads it back to choose a loader, so
		/// files saved here take the default branch.
		/// </summary>
		internal string ProductVersion = "101.4.1.2";
		internal string ProductWebsite = "www.lessonplan.example";
		public FindOS OS = new FindOS ();
		
		/// <summary>
		/// Builds a notebook tab label from a registered stock image and a text label. The box is
		/// shown before it is returned so the image and text appear once the tab is inserted.
		/// </summary>
		private HBox TabControlImgLabel (string TabLabel, string Image_Stock_Id)
		{
			Label LabelMarkup = new Label (TabLabel);
			Image Pic = new Image(Image_Stock_Id, IconSize.SmallToolbar);
			
			Pic.Xpad = 3;
			
			HBox hb = new HBox ();
			
			hb.Add (Pic);
			hb.Add (LabelMarkup);
			
			hb.ShowAll ();
			
			return hb;
		}
		
		private void AddCheckMenuItem (CheckMenuItem NewItem, Menu SetMenu)
		{
			SetMenu.Add (NewItem);
		}
		
		/// <summary>
		/// ShowAll would also reveal the find bar and progress bar, so they are hidden again
		/// straight after. DoEvents lets the window draw before NewFile fills it with an empty
		/// lesson.
		/// </summary>
		public void Load () //Used to display the form after it has been initialized
                {
                        ShowAll();
                        FindBar.Visible = false;
                        Statusbar1.Progress1.Hide();
                        DoEvents();
			NewFile ();
		}
		
		/// <summary>
		/// Runs GTK iterations until no events are pending, so queued redraws and status label
		/// changes appear during long operations without returning to the main loop.
		/// </summary>
		public void DoEvents ()
		{
			while (Gtk.Application.EventsPending ())
			{
				Gtk.Application.RunIteration ();
			}
		}
		
		private void ItemQuit_Clicked (object sender, EventArgs e)
		{
			Destroy ();
			Gtk.Application.Quit ();
		}

		/// <summary>
		/// Builds the lesson details page. Each fixed widget's Name is set to the data column it
		/// edits, and changeTextEntries uses that name when binding. The page is wrapped in a
		/// viewport inside a scrolled window so it can scroll when custom fields make it tall.
		/// </summary>
		private ScrolledWindow CreateMainPage ()
		{
			EntryEx EntrySource = new EntryEx();
			EntryEx txtCategory = new EntryEx();
			EntryEx EntryUnit = new EntryEx();
			EntryEx txtSection = new EntryEx();
			EntryEx txtClassName = new EntryEx();
			EntryEx txtSubject = new EntryEx();
			EntryEx txtLength = new EntryEx();
			ChooseDate Cal = new ChooseDate(0, false);
			
			LessonTitle.Name = "Title";
			EntrySource.Name = "Source";
			txtCategory.Name = "Category";
			EntryUnit.Name = "Unit";
			txtSection.Name = "Section";
			txtClassName.Name = "Class Name";
			txtSubject.Name = "Subject";
			ID.Name = "Lesson ID";
			Cal.Name = "Date";
			txtLength.Name = "Length";
			
			// Registration order here and in CreateEvaluationPage sets the order changeTextEntries
			// binds in. Only widgets added to myWidgets are rebound when the record changes.
			myWidgets.Add (LessonTitle);	
			myWidgets.Add (EntrySource);			
			myWidgets.Add (txtCategory);			
			myWidgets.Add (EntryUnit);			
			myWidgets.Add (txtSection);			
			myWidgets.Add (txtClassName);			
			myWidgets.Add (txtSubject);			
			myWidgets.Add (ID);			
			myWidgets.Add (Cal);			
			myWidgets.Add (txtLength);			
			
			ScrolledWindow sw = new ScrolledWindow ();
			
			Viewport vp = new Viewport ();
			
			VBox vb = new VBox ();
			
			
			HBox hb1 = new HBox ();
			Label lblTitle = new Label ("Title");
			lblTitle.WidthRequest = 60;
			lblTitle.Xalign = 0;
			Cal.WidthRequest = 100;
			hb1.Add (lblTitle);
			hb1.Add (LessonTitle);
			hb1.Add (Cal);
			hb1.SetChildPacking (lblTitle, false, false, 3, Gtk.PackType.Start);
			hb1.SetChildPacking (LessonTitle, true, true, 3, Gtk.PackType.Start);
			hb1.SetChildPacking (Cal, false, false, 3, Gtk.PackType.Start);

			HBox hb2 = new HBox ();
			Label lblSource = new Label ("Source");
			lblSource.WidthRequest = 60;
			lblSource.Xalign = 0;
			
			hb2.Add (lblSource);
			hb2.Add (EntrySource);
			hb2.SetChildPacking (lblSource, false, false, 3, Gtk.PackType.Start);
			hb2.SetChildPacking (EntrySource, true, true, 3, Gtk.PackType.Start);
			
			HBox hb3 = new HBox ();
			Label lblSection = new Label ("Chapter/Section");
			lblSection.WidthRequest = 60;
			lblSection.Xalign = 0;
			Label lblUnit = new Label ("Unit");
			lblUnit.WidthRequest = 50;
			
			hb3.Add (lblSection);
			hb3.Add (txtSection);
			hb3.Add (lblUnit);
			hb3.Add (EntryUnit);
			hb3.SetChildPacking (lblSection, false, false, 3, Gtk.PackType.Start);
			hb3.SetChildPacking (txtSection, true, true, 3, Gtk.PackType.Start);
			hb3.SetChildPacking (lblUnit, false, false, 3, Gtk.PackType.Start); 
			hb3.SetChildPacking (EntryUnit, true, true, 3, Gtk.PackType.Start);
			
			HBox hb4 = new HBox ();
			Label lblClassName = new Label ("Class Name");
			lblClassName.WidthRequest = 60;
			lblClassName.Xalign = 0;
			Label lblSubject = new Label ("Subject");
			lblSubject.WidthRequest = 50;
			
			hb4.Add (lblClassName);
			hb4.Add (txtClassName);
			hb4.Add (lblSubject);
			hb4.Add (txtSubject);
			hb4.SetChildPacking (lblClassName, false, false, 3, Gtk.PackType.Start);
			hb4.SetChildPacking (txtClassName, true, true, 3, Gtk.PackType.Start);
			hb4.SetChildPacking (lblSubject, false, false, 3, Gtk.PackType.Start); 
			hb4.SetChildPacking (txtSubject, true, true, 3, Gtk.PackType.Start);
			
			HBox hb5 = new HBox ();
			Label lblCategory = new Label ("Category");
			lblCategory.WidthRequest = 60;
			lblCategory.Xalign = 0;
			Label lblLength = new Label ("Length");
			lblLength.WidthRequest = 50;
			
			hb5.Add (lblCategory);
			hb5.Add (txtCategory);
			hb5.Add (lblLength);
			hb5.Add (txtLength);
			hb5.SetChildPacking (lblCategory, false, false, 3, Gtk.PackType.Start);
			hb5.SetChildPacking (txtCategory, true, true, 3, Gtk.PackType.Start);
			hb5.SetChildPacking (lblLength, false, false, 3, Gtk.PackType.Start); 
			hb5.SetChildPacking (txtLength, true, true, 3, Gtk.PackType.Start);
			
			
			Button btnAddField = new Button ();
			HBox BtnHb = new HBox ();
			Gtk.Image Image5 = new Gtk.Image (Gtk.Stock.Add, IconSize.LargeToolbar);
			BtnHb.Add (Image5);
			BtnHb.Add (new Label ("Add Field"));
			BtnHb.SetChildPacking (Image5, false, false, 0, Gtk.PackType.Start);
			btnAddField.Add (BtnHb);
			
			// Rows are added with the class and subject row above the section and unit row.
			// CustomBox comes after the fixed rows, so custom fields appear just above the Add
			// Field button.
			vb.Add (hb1);
			vb.Add (hb2);
			vb.Add (hb4);
			vb.Add (hb3);
			vb.Add (hb5);
			vb.Add (CustomBox);
			vb.Add (btnAddField);
			// Only the fixed rows and the button get packing without expand. CustomBox keeps the
			// default packing, so extra height goes to the custom field editors.
			vb.SetChildPacking (hb1, false, false, 3, PackType.Start);
			vb.SetChildPacking (hb2, false, false, 3, PackType.Start);
			vb.SetChildPacking (hb3, false, false, 3, PackType.Start);
			vb.SetChildPacking (hb4, false, false, 3, PackType.Start);
			vb.SetChildPacking (hb5, false, false, 3, PackType.Start);
			vb.SetChildPacking (btnAddField, false, false, 3, PackType.Start);
			
			vp.Add (vb);
			
			sw.Add (vp);
			
			vb.RedrawOnAllocate = true;
			sw.RedrawOnAllocate = true;
			
			//
			//  Add New Field Event
			//
			btnAddField.Clicked += new EventHandler (AddField_Clicked);
			
			
			return sw;
			
		}
	
		
		/// <summary>
		/// Stacks the goals, key questions and standards lists for the current lesson.
		/// PositionChanged refills each one from its own table whenever the record changes.
		/// </summary>
		private VBox CreateGoalsPage ()
		{
			VBox VB1;
			
			VB1 = new VBox();
			
			GoalsTreeView = new TreeViewEx (
				"Goals", 
				new Gdk.Color (221,112,97),
				Lessons1.Goals, 
				new DataColumn[]
				{
					Lessons1.Goals.DescriptionColumn
				}, 
				false,
				new Image("Bullseye", IconSize.SmallToolbar)
			);
			
			QuestionsTreeView = new TreeViewEx (
				"Key Questions", 
				new Gdk.Color (218,220,97),
				Lessons1.Questions, 
				new DataColumn[]
				{
					Lessons1.Questions.AnswerColumn
				}, 
				false,
				new Image("KeyQuestions", IconSize.SmallToolbar)
			);

			StandardsTreeView = new TreeViewEx (
				"Standards", 
				new Gdk.Color (93,187,65),
				Lessons1.Standards, 
				new DataColumn[]
				{
					Lessons1.Standards.RegionColumn,
					Lessons1.Standards.SubjectColumn,
					Lessons1.Standards.LevelColumn,
					Lessons1.Standards.CategoryColumn,
					Lessons1.Standards.StandardColumn,
					Lessons1.Standards.DescriptionColumn
				}, 
				true,
				new Image("Gavel", IconSize.SmallToolbar)
			);

			// The open button is hidden on the goals and standards lists but left on key
			// questions.
			GoalsTreeView.BtnOpen.Hide();
			StandardsTreeView.BtnOpen.Hide();
			VB1.Add (GoalsTreeView);
			VB1.Add (QuestionsTreeView);
			VB1.Add (StandardsTreeView);
			
			return VB1;
		}
		
		/// <summary>
		/// Builds the evaluation page: a coloured header toolbar with the star rating, an overall
		/// rating combo, and three rich-text notes editors tied to the shared text-edit toolbar.
		/// </summary>
		private VBox CreateEvaluationPage ()
		{
			VBox vb1 = new VBox ();
			
			Toolbar tb = new Toolbar ();
			Gdk.Color myColor = new Gdk.Color (221,112,97);
			tb.ModifyBg (Gtk.StateType.Normal, myColor);
			Label myLabel = new Label ("Evaluation");
			myLabel.SetPadding (7, 0);
			myLabel.Xalign = 0;
			myLabel.WidthRequest = 100;
			SetLabelSize (myLabel, "large");
			ToolItem myLabelCont = new ToolItem ();
			myLabelCont.Add (myLabel);
			
			StarChoice StarChbox;
			StarChbox = new StarChoice (myColor);
			Tooltips myTips = new Tooltips();
			myLabelCont.SetTooltip (myTips, "Evaluation", "");
			StarChbox.SetTooltip (myTips, "Scaled Rating", "");
			tb.Add (myLabelCont);
			tb.Add (StarChbox);
			tb.ToolbarStyle = Gtk.ToolbarStyle.Icons;
			tb.Tooltips = true;

			ComboBoxEntryEx cbxOverall;
			cbxOverall = new ComboBoxEntryEx() ;
			// The combo's entry holds free text, and these nine phrases are only suggestions. Its
			// Name "Rating" links it to its column when changeTextEntries binds it.
			cbxOverall.AppendText ("Terrible");
			cbxOverall.AppendText ("Needs Improvement");
			cbxOverall.AppendText ("Could Be Better");
			cbxOverall.AppendText ("Decent");
			cbxOverall.AppendText ("Good");
			cbxOverall.AppendText ("Excellent");
			cbxOverall.AppendText ("Sweet");
			cbxOverall.AppendText ("Incredible");
			cbxOverall.AppendText ("Most Amazing Lesson Imaginable");
			
			HBox hbEvalTop = new HBox ();
			Label lblOverall = new Label ("Overall Rating");
			hbEvalTop.Add (lblOverall);
			hbEvalTop.Add (cbxOverall);
			hbEvalTop.SetChildPacking (lblOverall, false, false, 4, Gtk.PackType.Start);

			HBox hbEval = new HBox ();

			VBox VBbad = new VBox();
			HBox HBbad = new HBox();
			Label lblBad = new Label ("the BAD");
			lblBad.Xalign = 0;
			Image Pic = new Image("Frown", IconSize.LargeToolbar);
			TextViewPlus txtBad = new TextViewPlus(TextEditToolbar);
			
			HBbad.Add(Pic);
			HBbad.Add(lblBad);
			HBbad.SetChildPacking (Pic, false, false, 2, Gtk.PackType.Start);
			VBbad.Add (HBbad);
			VBbad.Add (txtBad);
			VBbad.SetChildPacking (HBbad, false, false, 2, Gtk.PackType.Start);
			hbEval.Add (VBbad);
			
			VBox VBgood = new VBox();
			Label lblGood = new Label ("the GOOD");
			HBox HBgood = new HBox();
			lblGood.Xalign = 0;
			Pic = new Image("Sidesmile", IconSize.LargeToolbar);
			HBgood.Add(Pic);
			HBgood.Add(lblGood);
			HBgood.SetChildPacking (Pic, false, false, 2, Gtk.PackType.Start);
			TextViewPlus txtGood = new TextViewPlus(TextEditToolbar);
			
			VBgood.Add (HBgood);
			VBgood.Add (txtGood);
			VBgood.SetChildPacking (HBgood, false, false, 2, Gtk.PackType.Start);

			hbEval.Add (VBgood);
			
			VBox VBnote = new VBox();
			Label lblNote = new Label ("Other Notes");
			HBox HBnote = new HBox();
			lblNote.Xalign = 0;
			Pic = new Image("Othermouth", IconSize.LargeToolbar);
			HBnote.Add(Pic);
			HBnote.Add(lblNote);
			HBnote.SetChildPacking (Pic, false, false, 2, Gtk.PackType.Start);
			TextViewPlus txtOther = new TextViewPlus(TextEditToolbar);
			
			VBnote.Add(HBnote);
			VBnote.Add(txtOther);
			VBnote.SetChildPacking (HBnote, false, false, 2, Gtk.PackType.Start);
			
			// These names double as the column names that changeTextEntries passes to SetValue, so
			// renaming a widget changes which column it edits.
			cbxOverall.Name = "Rating";
			txtBad.Name = "Bad Notes";
			txtGood.Name = "Good Notes";
			txtOther.Name = "Other Notes";
			
			myWidgets.Add (cbxOverall);
			myWidgets.Add (txtBad);
			myWidgets.Add (txtGood);
			myWidgets.Add (txtOther);
			myWidgets.Add (StarChbox);
			
			vb1.Add(tb);
			vb1.Add (hbEvalTop);
			vb1.Add (hbEval);
			vb1.Add (VBnote);
			vb1.SetChildPacking (tb, false, false, 0, PackType.Start);
			// The header toolbar and the rating row keep a fixed height, while the notes boxes
			// share the remaining space.
			vb1.SetChildPacking (hbEvalTop, false, true, 4, PackType.Start);
			
			return vb1;
		}
		
		/// <summary>
		/// Clears the combo's cell layout and adds one text renderer per store column, mapping
		/// renderer i to model column i. The column type of each is written to the console.
		/// </summary>
		private void AddComboBoxColumns (ComboBoxEntry SetCombo, ListStore Store)
		{
			
			SetCombo.Clear ();
			for (int i=0; i<=Store.NColumns - 1; i++)
			{
				CellRendererText Renderer = new CellRendererText ();
				SetCombo.PackStart (Renderer, true);
				//Additional attribute code needed.  .NET and GTK+ are not compatible here.  
				System.Console.WriteLine (Store.GetColumnType (i).Val.ToString ());
				SetCombo.AddAttribute (Renderer, "text", i);
				
			}
			
		}
		
		/// <summary>
		/// Loads a lesson plan file into Lessons1, replacing what is there, and then refreshes the
		/// status bar, weekly page, lesson tree and current record. It does nothing if the path
		/// does not exist. The data is read from a backup copy made first, and the About row's
		/// ProductVersion picks the loader.
		/// </summary>
		private void OpenFile (string OrigFileName)
		{

			if (System.IO.File.Exists (OrigFileName))
			{
				// When switching to another file, or from a new unsaved one, the load is abandoned
				// if CloseFile reports unsaved edits. Reopening the current file skips this check.
				if (FileName != OrigFileName)
				{
					if (! CloseFile (FileName))
					{
						return;
					}
					
				}
				
				Statusbar1.lbDisplay.Text = "Opening..." + OrigFileName;
				FileName = OrigFileName;
				//
				// Create backup Copy
				//
				// The backup is always a new file beside the opened one, whatever its extension.
				string BackupName = FileName.Replace (".lp1", "") + DateTime.Now.ToShortDateString ().Replace ("/", "_") + "_backup.xml";
				
				if (System.IO.File.Exists (BackupName))
				{
					System.IO.File.SetAttributes (BackupName, System.IO.FileAttributes.Normal);
				}
				
				// The backup is a plain text copy of the whole file. Every loader below reads from
				// BackupName rather than FileName.
				System.IO.StreamReader MyFile = new System.IO.StreamReader (FileName);
				System.IO.StreamWriter Bkup = new System.IO.StreamWriter (BackupName);
				Bkup.Write (MyFile.ReadToEnd ());
				Bkup.Close ();
				MyFile.Close ();

				//
				//File Version
				//
			
				string FileVersion = "0";
				System.Data.DataSet Data1 = new System.Data.DataSet();
				try
				{
					using (System.Xml.XmlTextReader AboutFile = new System.Xml.XmlTextReader (FileName))
					{
						AboutFile.DtdProcessing = System.Xml.DtdProcessing.Prohibit;
						Data1.ReadXml (AboutFile);
					}
				
					DataRow rowAbout = Data1.Tables ["About"].Rows [0];
					if (rowAbout != null)
					{
						if (! rowAbout.IsNull ("ProductVersion"))
						{
							FileVersion = rowAbout ["ProductVersion"].ToString ();
						}
					}
				}
				catch (Exception e)
				{
					System.Console.WriteLine (e.Message);
				}
				//
				// Open files
				//
				Lessons1.Clear ();
				switch (FileVersion)
				{
					// Version "0" loads nothing, so Lessons1 stays empty, and PositionChanged
					// later shows "No Records".
					case "0":
						//
						// Open non-dataset files
						//
						break;
					// The oldest layout stored these eight text fields as lesson columns. Adding
					// them first gives ReadXml columns to load their elements into. Each value is
					// then moved to a custom field or a fixed column, and the temporary columns
					// are removed.
					case "101.4.1.0":
					{
						System.IO.FileStream fStream;
						fStream = new System.IO.FileStream (BackupName, System.IO.FileMode.Open);
						System.Xml.XmlTextReader XMLfile;
						XMLfile = new System.Xml.XmlTextReader (fStream);
						XMLfile.DtdProcessing = System.Xml.DtdProcessing.Prohibit;
						
						Lessons1.Lessons.Columns.Add ("Purpose");
						Lessons1.Lessons.Columns.Add ("Unit Name");
						Lessons1.Lessons.Columns.Add ("Unit Number");
						Lessons1.Lessons.Columns.Add ("Time");
						Lessons1.Lessons.Columns.Add ("Introduction");
						Lessons1.Lessons.Columns.Add ("Lesson");
						Lessons1.Lessons.Columns.Add ("Wrap Up");
						Lessons1.Lessons.Columns.Add ("Assessment Plan");

						Lessons1.ReadXml (XMLfile);
						
						//Add Custom Rows From other files
						
						string DocType = "";
						// One scratch buffer is reused for every conversion. Each RTF value goes
						// through rtf2html3 to HTML, DecodeHTML fills the buffer, and CodeXML
						// turns the buffer into the stored custom field text. Setting Text to ""
						// empties the buffer for the next field.
						TVTagTable EditTags = new TVTagTable();
						TextBuffer hold = new TVBuffer(EditTags);
						for (int i = 0; i < Lessons1.Lessons.Rows.Count; i++)
						{
							LessonData.LessonsRow row = (LessonData.LessonsRow) Lessons1.Lessons.Rows [i];
							// A field is carried over only if it is neither null nor empty, so
							// blank legacy fields produce no custom row.
							if (!row.IsNull ("Purpose") && row ["Purpose"].ToString () != "")
							{
								TVBufferArchiver.DecodeHTML(hold, rtf2htmlNET.ConvertText.rtf2html3(row["Purpose"].ToString(), ref DocType));
								AddCustomRow (row, "Purpose", TVBufferArchiver.CodeXML(hold));
  								hold.Text = "";	
							}

							// Plain values are copied as they are: Unit Name goes to Section, Unit
							// Number to Unit, and Time to Length.
							if (!row.IsNull ("Unit Name") && row ["Unit Name"].ToString () != "")
							{
                                                                row.Section =  row ["Unit Name"].ToString ();
                                                        }

							if (!row.IsNull ("Unit Number") && row ["Unit Number"].ToString () != "")
							{
                                                                row.Unit =  row ["Unit Number"].ToString ();
                                                        }

							if (!row.IsNull ("Time") && row ["Time"].ToString () != "")
							{
                                                                row.Length =  row ["Time"].ToString ();
                                                        }

							if (!row.IsNull ("Introduction") && row ["Introduction"].ToString () != "")
							{
								TVBufferArchiver.DecodeHTML(hold, rtf2htmlNET.ConvertText.rtf2html3(row["Introduction"].ToString(), ref DocType));
                                                                AddCustomRow (row, "Introduction", TVBufferArchiver.CodeXML(hold));
  								hold.Text = "";
                                                        }

							if (!row.IsNull ("Lesson") && row ["Lesson"].ToString () != "")
							{
								TVBufferArchiver.DecodeHTML(hold, rtf2htmlNET.ConvertText.rtf2html3(row["Lesson"].ToString(), ref DocType));
                                                                AddCustomRow (row, "Lesson", TVBufferArchiver.CodeXML(hold));
  								hold.Text = "";
                                                        }

							if (!row.IsNull ("Wrap Up") && row ["Wrap Up"].ToString () != "")
							{
								TVBufferArchiver.DecodeHTML(hold, rtf2htmlNET.ConvertText.rtf2html3(row["Wrap Up"].ToString(), ref DocType));
                                                                AddCustomRow (row, "Wrap Up", TVBufferArchiver.CodeXML(hold));
  								hold.Text = "";
                                                        }

							if (!row.IsNull ("Assessment Plan") && row ["Assessment Plan"].ToString () != "")
							{
								TVBufferArchiver.DecodeHTML(hold, rtf2htmlNET.ConvertText.rtf2html3(row["Assessment Plan"].ToString(), ref DocType));
                                                                AddCustomRow (row, "Assessment Plan", TVBufferArchiver.CodeXML(hold));
  								hold.Text = "";
                                                        }
						}
						
						//Remove Obsolete Colums
						Lessons1.Lessons.Columns.Remove ("Purpose");
						Lessons1.Lessons.Columns.Remove ("Unit Name");
						Lessons1.Lessons.Columns.Remove ("Unit Number");
						Lessons1.Lessons.Columns.Remove ("Time");
						Lessons1.Lessons.Columns.Remove ("Introduction");
						Lessons1.Lessons.Columns.Remove ("Lesson");
						Lessons1.Lessons.Columns.Remove ("Wrap Up");
						Lessons1.Lessons.Columns.Remove ("Assessment Plan");

						//Clean Plan descriptions
						
						for (int i = 0; i < Lessons1.Plans.Rows.Count; i++)
						{
							LessonData.PlansRow row = Lessons1.Plans[i];
							// A plan without a description has nothing to convert.
							if (! row.IsDescriptionNull ())
							{
								TVBufferArchiver.DecodeHTML(hold, rtf2htmlNET.ConvertText.rtf2html3(row.Description.ToString(), ref DocType));
								row.Description = TVBufferArchiver.CodeXML(hold);
							}
						}

						
						// This layout has no field options, so the default Options row and its six
						// default fields are added here. The other branches rely on options stored
						// in the file.
						AddOptions();
						
						XMLfile.Close();
						break;
					}

					case "101.4.1.1":
					{
						System.IO.FileStream fStream;
						fStream = new System.IO.FileStream (BackupName, System.IO.FileMode.Open);
						System.Xml.XmlTextReader XMLfile;
						XMLfile = new System.Xml.XmlTextReader (fStream);
						XMLfile.DtdProcessing = System.Xml.DtdProcessing.Prohibit;
						
						try
						{
							Lessons1.Lessons.Columns.Add ("Purpose");
							Lessons1.Lessons.Columns.Add ("Unit Name");
							Lessons1.Lessons.Columns.Add ("Unit Number");
							Lessons1.Lessons.Columns.Add ("Time");
							Lessons1.Lessons.Columns.Add ("Introduction");
							Lessons1.Lessons.Columns.Add ("Lesson");
							Lessons1.Lessons.Columns.Add ("Wrap Up");
							Lessons1.Lessons.Columns.Add ("Assessment Plan");
							Lessons1.ReadXml (XMLfile);
							//Add Custom Rows From other files
							
							string DocType = "";
							TVTagTable EditTags = new TVTagTable();
							TextBuffer hold = new TVBuffer(EditTags);
							for (int i = 0; i < Lessons1.Lessons.Rows.Count; i++)
							{
								LessonData.LessonsRow LessRow = (LessonData.LessonsRow) Lessons1.Lessons.Rows [i];
								if (!LessRow.IsNull ("Purpose") && LessRow ["Purpose"].ToString () != "")
								{
									TVBufferArchiver.DecodeHTML(hold, rtf2htmlNET.ConvertText.rtf2html3(LessRow["Purpose"].ToString(), ref DocType));
									AddCustomRow (LessRow, "Purpose", TVBufferArchiver.CodeXML(hold));
									hold.Text = "";	
								}

								if (!LessRow.IsNull ("Unit Name") && LessRow ["Unit Name"].ToString () != "")
								{
									LessRow.Section =  LessRow ["Unit Name"].ToString ();
								}

								if (!LessRow.IsNull ("Unit Number") && LessRow ["Unit Number"].ToString () != "")
								{
									LessRow.Unit =  LessRow ["Unit Number"].ToString ();
								}

								if (!LessRow.IsNull ("Time") && LessRow ["Time"].ToString () != "")
								{
									LessRow.Length =  LessRow ["Time"].ToString ();
								}

								if (!LessRow.IsNull ("Introduction") && LessRow ["Introduction"].ToString () != "")
								{
									TVBufferArchiver.DecodeHTML(hold, rtf2htmlNET.ConvertText.rtf2html3(LessRow["Introduction"].ToString(), ref DocType));
									AddCustomRow (LessRow, "Introduction", TVBufferArchiver.CodeXML(hold));
									hold.Text = "";
								}

								if (!LessRow.IsNull ("Lesson") && LessRow ["Lesson"].ToString () != "")
								{
									TVBufferArchiver.DecodeHTML(hold, rtf2htmlNET.ConvertText.rtf2html3(LessRow["Lesson"].ToString(), ref DocType));
									AddCustomRow (LessRow, "Lesson", TVBufferArchiver.CodeXML(hold));
									hold.Text = "";
								}

								if (!LessRow.IsNull ("Wrap Up") && LessRow ["Wrap Up"].ToString () != "")
								{
									TVBufferArchiver.DecodeHTML(hold, rtf2htmlNET.ConvertText.rtf2html3(LessRow["Wrap Up"].ToString(), ref DocType));
									AddCustomRow (LessRow, "Wrap Up", TVBufferArchiver.CodeXML(hold));
									hold.Text = "";
								}

								if (!LessRow.IsNull ("Assessment Plan") && LessRow ["Assessment Plan"].ToString () != "")
								{
									TVBufferArchiver.DecodeHTML(hold, rtf2htmlNET.ConvertText.rtf2html3(LessRow["Assessment Plan"].ToString(), ref DocType));
									AddCustomRow (LessRow, "Assessment Plan", TVBufferArchiver.CodeXML(hold));
									hold.Text = "";
								}
								
							}
						
							//Remove Obsolete Colums
							Lessons1.Lessons.Columns.Remove ("Purpose");
							Lessons1.Lessons.Columns.Remove ("Unit Name");
							Lessons1.Lessons.Columns.Remove ("Unit Number");
							Lessons1.Lessons.Columns.Remove ("Time");
							Lessons1.Lessons.Columns.Remove ("Introduction");
							Lessons1.Lessons.Columns.Remove ("Lesson");
							Lessons1.Lessons.Columns.Remove ("Wrap Up");
							Lessons1.Lessons.Columns.Remove ("Assessment Plan");
						}
						catch (Exception e)
						{
							System.Console.WriteLine (e.Message);
							// What was read is shown, but a Save asks for a name rather than
							// overwriting the file that failed to load.
							FileName = "";
						}
						finally
						{
						        XMLfile.Close();
						}
						break;
					}
					
					default:
					{
						System.IO.FileStream fStream;
						fStream = new System.IO.FileStream (BackupName, System.IO.FileMode.Open);
						System.Xml.XmlTextReader XMLfile;
						XMLfile = new System.Xml.XmlTextReader (fStream);
						XMLfile.DtdProcessing = System.Xml.DtdProcessing.Prohibit;
						
						try
						{
							Lessons1.ReadXml (XMLfile);
						}
						catch (Exception e)
						{
							System.Console.WriteLine (e.Message);
							// What was read is shown, but a Save asks for a name rather than
							// overwriting the file that failed to load.
							FileName = "";
						}
						finally
						{
						        XMLfile.Close();
						}
						
						break;
						
					}
				}
								
				SetStatusBar ();
				Statusbar1.lbDisplay.Text = "";
				myWeekly.CreateWeeklyPage ();
			
				// The tree is filled from all lessons, grouped by the class name column.
				LessonTreeView.FillList (null, Lessons1.Lessons.Class_NameColumn.ColumnName, false);
				// An opened file starts at its first lesson.
				CurrentRowIndex = 0;
				PositionChanged (this, new EventArgs ());
				IsEdited = false;
			}
		}
		
		/// <summary>
		/// Creates a custom field row for a lesson during legacy import. The row is added to the
		/// Custom table first and then linked to its lesson through SetParentRow.
		/// </summary>
		private LessonData.CustomRow AddCustomRow (DataRow myRow, string FieldName, string FieldString)
		{
			LessonData.CustomRow Row = Lessons1.Custom.NewCustomRow();
			Row.FieldName = FieldName;
			Row.FieldString = FieldString;
			Lessons1.Custom.AddCustomRow (Row);
			Row.SetParentRow (myRow);

			return Row;
		}

		/// <summary>
		/// Returns true when there are no unsaved edits. Open, new, close and quit all stop when it
		/// returns false, and no prompt is shown.
		/// </summary>
		private bool CloseFile (string OrigFileName)
		{
			if (IsEdited)
			{
				return false;
			}
			else
			{
				return true;
			}
		}
		

		/// <summary>
		/// Shows the file name and size, and sets the window title, when FileName names an existing
		/// file. Otherwise it shows the unsaved state. Size uses integer division by 1000: a
		/// 2,500-byte file shows "Size: 2kb" and a 999-byte file "Size: 0kb".
		/// </summary>
		private void SetStatusBar ()
		{
			if (System.IO.File.Exists (FileName))
			{
					
				System.IO.FileInfo Info = new System.IO.FileInfo (FileName);
				Statusbar1.lbFileName.Text = System.IO.Path.GetFileName (FileName);
				Statusbar1.lbFileSize.Text = "Size: " + Convert.ToInt32 (Info.Length / 1000) + "kb";
				Title = System.IO.Path.GetFileName (FileName) + " - Lesson Plan 101";
			}
			else
			{
				Statusbar1.lbFileName.Text = "File NOT Saved!";
				Statusbar1.lbFileSize.Text = "";
				Title = "Lesson Plan 101";
			}
			DoEvents ();
		}
		
		/// <summary>
		/// Writes Lessons1 as XML to the given path and makes it the current file. An empty path,
		/// or one whose parent folder does not exist, opens the Save As dialog instead. The status
		/// bar is refreshed in every case.
		/// </summary>
		private void SaveFile (string OrigFileName)
		{
			if (OrigFileName != "")
			{
				if (System.IO.Directory.GetParent (OrigFileName).Exists)
				{
					Statusbar1.lbDisplay.Text = "Saving..." + OrigFileName;
					// The data set keeps one About row. If it exists, its modified time and
					// product fields are updated. Otherwise it is created with an empty author and
					// matching creation and modified times.
					if (Lessons1.About.Rows.Count > 0)
					{
						LessonData.AboutRow RowAbout = Lessons1.About[0];
						RowAbout.LastModified = DateTime.Now;
						RowAbout.ProductName = ProductName;
						RowAbout.ProductVersion = ProductVersion;
					}
					else
					{
						LessonData.AboutRow RowAbout = (LessonData.AboutRow) Lessons1.About.NewRow ();
						RowAbout.Author = "";
						RowAbout.DateCreated = DateTime.Now;
						RowAbout.LastModified = DateTime.Now;
						RowAbout.ProductName = ProductName;
						RowAbout.ProductVersion = ProductVersion;			
						Lessons1.About.Rows.Add (RowAbout);
					}
					
					FileName = OrigFileName;
					
					// Example: "plans.lp1" maps to "plans" followed by the date with underscores,
					// then ".xml". Only an existing file of that name is touched, and it is marked
					// hidden.
					string BackupName = FileName.Replace (".lp1", DateTime.Now.ToShortDateString().Replace ("/","_") + ".xml");
					
					if (System.IO.File.Exists (BackupName))
					{
						System.IO.File.SetAttributes (BackupName, System.IO.FileAttributes.Hidden);
					}
					
					Lessons1.WriteXml (FileName);
	
					IsEdited = false;
				}
				else
				{
					// This branch passes an EventArgs, and the empty-name branch below passes
					// null. SaveAs_Click does not read either argument.
					SaveAs_Click (this, new EventArgs ());
				}
			}
			else
			{
				SaveAs_Click (this, null);
			}
			Statusbar1.lbDisplay.Text = "";
			SetStatusBar ();

		}


		/// <summary>
		/// Deletes plan rows that have no date or no description, or whose description is empty,
		/// then asks the weekly panel to redraw its current dates.
		/// </summary>
		private void CleanNullPlans(LessonData myLessons)
		{
			for (int j = 0; j < myLessons.Plans.Rows.Count; j++)
			{
				LessonData.PlansRow thPlan = (LessonData.PlansRow) myLessons.Plans.Rows[j];

				if (thPlan.IsPlanDateNull () |  thPlan.IsDescriptionNull () ||  thPlan.Description=="" )
				{
					thPlan.Delete ();
					j--;
				}
                        }
                        myWeekly.ChangeDateTime (myWeekly, new EventArgs());
		}

		/// <summary>
		/// Tries to create an automation object by its ProgID. If that fails, it throws a new
		/// exception carrying the original exception text.
		/// </summary>
		private void Export_Click (object sender, EventArgs e)
		{
			try
			{
				object MyServiceObject = System.Activator.CreateInstance ("com.sun.star.ServiceManager", "object");
			}
			catch (Exception x)
			{
				throw new Exception ("OpenOffice is not installed\r\n" + x.ToString ());
			}
		}

		
		/// <summary>
		/// Opens a file chooser filtered to .lp1 and .lps files, with an all-files option.
		/// OpenFileResponse handles the result while Run blocks.
		/// </summary>
		private void Open_Click (object sender, EventArgs e)
		{
			FileChooserDialog filechooser =
			new FileChooserDialog(
        	        "Choose Lesson Plan File",
               		this,
               		FileChooserAction.Open,
               		"Cancel",   ResponseType.Cancel,
               		"OK", ResponseType.Ok);
			FileFilter LPFilter = new FileFilter();
        		LPFilter.Name = "Lesson Plan Files";
        		LPFilter.AddPattern("*.lp1");
        		LPFilter.AddPattern("*.lps");
        		filechooser.AddFilter(LPFilter);
			FileFilter AllFilter = new FileFilter();
			AllFilter.Name = "All files";
			AllFilter.AddPattern("*");
			filechooser.AddFilter(AllFilter);
        		filechooser.Response += new ResponseHandler(OpenFileResponse);
			filechooser.Run ();
			
		}
		
		#region DialogResponse
		
		/// <summary>
		/// Hides the chooser, opens the chosen file only on OK, and then destroys the dialog.
		/// Cancel or closing the dialog leaves the current data unchanged.
		/// </summary>
		private void OpenFileResponse (object sender, ResponseArgs args)
   		{
        		FileChooserDialog chooser = (FileChooserDialog)sender;
        		chooser.Hide();
        		
        		if (args.ResponseId == Gtk.ResponseType.Ok)
        			OpenFile(chooser.Filename);
        		
        		chooser.Destroy();
    		}
		#endregion DialogResponse
		
		private void SaveAs_Click (object sender, EventArgs e)
		{
			FileChooserDialog filechooser =
			new FileChooserDialog(
        	        "Choose Lesson Plan File",
               		this,
               		FileChooserAction.Save,
               		"Cancel",   ResponseType.Cancel,
               		"OK", ResponseType.Ok);
               		
			FileFilter LPFilter = new FileFilter();
        		LPFilter.Name = "Lesson Plan Files";
        		LPFilter.AddPattern("*.lp1");
        		LPFilter.AddPattern("*.lps");
        		filechooser.AddFilter(LPFilter);
			FileFilter AllFilter = new FileFilter();
			AllFilter.Name = "All files";
			AllFilter.AddPattern("*");
			filechooser.AddFilter(AllFilter);
        		filechooser.Response += new ResponseHandler(SaveFileResponse);
			filechooser.Run ();
		}
		
		
		/// <summary>
		/// Saves to the chosen path only on OK. SaveFile makes that path the current file name.
		/// </summary>
		private void SaveFileResponse (object sender, ResponseArgs args)
   		{
        		FileChooserDialog chooser = (FileChooserDialog)sender;
        		chooser.Hide();
        		
        		if (args.ResponseId == Gtk.ResponseType.Ok)
        			SaveFile(chooser.Filename);
        		
        		chooser.Destroy();
    		}
		/// <summary>
		/// An existing file is overwritten in place. An unsaved file, or one whose file has gone
		/// missing, goes to Save As.
		/// </summary>
		private void Save_Click (object sender, EventArgs e)
		{
			if (System.IO.File.Exists (FileName))
			{
				SaveFile (FileName);
			}
			else
			{
				SaveAs_Click (null, null);
			}
		}
		
		private void Quit_Click (object sender, EventArgs e)
		{
			if (CloseFile (FileName))
			{
				Gtk.Application.Quit ();
			}
		}
		
		private void Close_Click (object sender, EventArgs e)
		{
			if (CloseFile (FileName))
			{
				NewFile ();
			}
		}
		
		/// <summary>
		/// Cancels the closing event when CloseFile reports unsaved edits.
		/// </summary>
		private void MainForm_Closing (object sender, System.ComponentModel.CancelEventArgs e)
		{
			if (! CloseFile (FileName))
			{
				e.Cancel = true;
			}
		}
		
		private void New_Click (object sender, EventArgs e)
		{
			if (CloseFile (FileName))
			{
				NewFile ();
			}
			
		}
		
		/// <summary>
		/// Resets to an empty plan with one new lesson. AddOptions must come before
		/// BtnNewRecord_Clicked, because PositionChanged then reads the first Options row to lay
		/// out the custom fields.
		/// </summary>
		private void NewFile ()
		{
			// Clears Out Old Lesson Plan File

			Lessons1.Clear ();
			//
			//  Clear Lessons Tree
			//
			
			TreeStore Ts = (TreeStore) LessonTreeView.List.Model;
			// The lesson tree may not have a model yet, so the clear happens only when one is set.
			if (Ts != null)
			{
				Ts.Clear ();
			}
			AddOptions ();
			BtnNewRecord_Clicked (this, new EventArgs ());

			
			FileName = "";
			SetStatusBar ();
			myWeekly.CreateWeeklyPage ();
			IsEdited = false;
		}
		
		/// <summary>
		/// Adds one Options row and the six default fields under it: Purpose, Abstract,
		/// Introduction, Lesson, Wrap Up and Assessment Plan. With an empty Fields table they get
		/// Order 0 to 5.
		/// </summary>
		private void AddOptions ()
		{
			LessonData.OptionsRow Ops = Lessons1.Options.NewOptionsRow ();
			Lessons1.Options.AddOptionsRow (Ops);
			AddDefaultField("Purpose", Ops);
			AddDefaultField("Abstract", Ops);
			AddDefaultField("Introduction", Ops);
			AddDefaultField("Lesson", Ops);
			AddDefaultField("Wrap Up", Ops);
			AddDefaultField("Assessment Plan", Ops);
			
		}
		
		private void AddDefaultField (string FieldName, LessonData.OptionsRow ParentRow)
		{
			LessonData.FieldsRow SetField = Lessons1.Fields.NewFieldsRow ();
			SetField.FieldName = FieldName;
			SetField.Custom = false;
			SetField.Visible = true;
			// Order is the row count before adding, so fields get consecutive order values.
			// Example: the third field added to an empty table gets Order 2.
			SetField.Order = Lessons1.Fields.Rows.Count;
			Lessons1.Fields.AddFieldsRow (SetField);
			SetField.SetParentRow (ParentRow);
		}
		
		private void SetLabelSize (Label ChangeLabel, string TextSize)
		{
			// Rebuilds the label as Pango markup from its own text. For example "Lesson Plans"
			// with size "large" becomes bold text in a large span.
			ChangeLabel.Markup = "<b><span size='" + TextSize + "'>" + ChangeLabel.Text + "</span></b>";
		}			

		#region RecordTravel
		/// <summary>
		/// Makes the row at CurrentRowIndex current. It refills the goals, questions, standards and
		/// materials lists and the custom fields, then rebinds the fixed widgets. With no rows the
		/// label says so, the custom boxes are removed and the widgets are bound to no row.
		/// </summary>
		private void PositionChanged (object sender, EventArgs e)
		{
			if (LessonsDataview.Count > 0)
			{
				// The index is into the sorted view, so position 2 is the third lesson by ID. With
				// three rows the label reads "3 of 3".
				CurrentRow = (LessonData.LessonsRow) LessonsDataview [CurrentRowIndex].Row;
				RecordPosition.Text = (CurrentRowIndex + 1).ToString () + " of " + LessonsDataview.Count.ToString ();
				
				GoalsTreeView.FillList (LessonsDataview [CurrentRowIndex].Row, Lessons1.Goals.TypeColumn.ColumnName, false);
				QuestionsTreeView.FillList (LessonsDataview [CurrentRowIndex].Row, Lessons1.Questions.QuestionColumn.ColumnName, false);
				// Standards are filled without a grouping column, while the other lists pass the
				// column they group by.
				StandardsTreeView.FillList (LessonsDataview [CurrentRowIndex].Row, "", false);	
				MaterialsTreeView.FillList (LessonsDataview [CurrentRowIndex].Row, Lessons1.Materials.TypeColumn.ColumnName, false);
				AddCustomFields ();
			}
			else
			{
				// CurrentRowIndex is reset to 0 here, so a Last press on an empty view, which sets
				// it to -1, ends at 0 again.
				CurrentRowIndex = 0;
				CurrentRow = null;
				RecordPosition.Text = "No Records";
				RemoveALLcustom ();
			}

			// Runs for both branches, so with no rows every fixed widget is bound to a null row.
			changeTextEntries ();
		}
		#endregion RecordTravel
		
		/// <summary>
		/// Opens the field chooser for the current lesson only when a record exists, because the
		/// dialog and its response both need CurrentRow.
		/// </summary>
		private void AddField_Clicked (object sender, EventArgs e)
		{
			//Bring dialog to select fields
			if (LessonsDataview.Count > 0)
			{
				FieldsForm myFields = new FieldsForm (Lessons1, CurrentRow);
				
				myFields.Parent = this;
				myFields.Response += new ResponseHandler (AddFieldResponse);
				myFields.Run ();
			}	
		}
		
		private void AddFieldResponse (object sender, ResponseArgs args)
		{
			FieldsForm fd = (FieldsForm) sender;
			fd.HideAll ();
			
			if (args.ResponseId == Gtk.ResponseType.Ok)
			{
				// Every existing custom editor is destroyed before rebuilding. Editors are always
				// recreated from the dialog's list rather than updated in place.
				while (CustomBox.Children.Length > 0)
				{
					CustomBox.Children [0].Destroy ();
				}
				myCustoms.RemoveRange (0, myCustoms.Count);
				
				Gtk.ListStore Model = (ListStore) fd.tv.Model;
				// Column 1 of the dialog's list holds the field's row and column 2 its check
				// state. A field's position in the list becomes its Order, so reordering in the
				// dialog reorders the boxes.
				for (int i = 0; i < Model.IterNChildren(); i++)
				{
					Gtk.TreeIter returnIter;
					
					Model.IterNthChild(out returnIter, i);
					LessonData.FieldsRow Fields = (LessonData.FieldsRow) Model.GetValue(returnIter, 1);
					bool Checked = (bool) Model.GetValue(returnIter, 2);
					Fields.Order = i;
					
					//Ignore Fields that shouldn't be show
					if (Checked)
					{
						
						LessonData.CustomRow[] Rows;
						// The relation name is built as "<Lessons table>_<Custom table>", the same
						// pattern AddCustomFields and AddAbnormalFields use.
						Rows = (LessonData.CustomRow[]) CurrentRow.GetChildRows (Lessons1.Lessons.ChildRelations [Lessons1.Lessons.TableName + "_" + Lessons1.Custom.TableName]);

						bool Found = false;
                                                for (int j = 0; j < Rows.Length; j++)
                                                {
                                                        if (Rows [j].FieldName == Fields.FieldName)
                                                        {
                                                                AddCustomBox (Fields.FieldName, Rows [j]);
								Found = true;
								break;
                                                        }
                                                }

						// A checked field with no stored value gets a new empty custom row linked
						// to the current lesson, so it can be edited and saved.
						if (! Found)
						{
							LessonData.CustomRow Custom = Lessons1.Custom.NewCustomRow ();
							Custom.FieldName = Fields.FieldName;
							Lessons1.Custom.AddCustomRow (Custom);
							Custom.SetParentRow (CurrentRow);
							AddCustomBox (Custom.FieldName, Custom);
						}
					}
					
				}
			
				// Any custom row of the lesson not yet shown also gets a box, including rows whose
				// field was left unchecked.
				AddAbnormalFields ();
				
				
			}
			fd.Destroy ();
		}
		
		/// <summary>
		/// Removes every custom editor from the page and forgets them. AddCustomFields and the
		/// empty-record branch of PositionChanged depend on this running first.
		/// </summary>
		private void RemoveALLcustom ()
		{
			while (CustomBox.Children.Length > 0)
			{
				CustomBox.Children [0].Destroy ();
			}
			myCustoms.RemoveRange (0, myCustoms.Count);
		}
			
		/// <summary>
		/// Lays out the current lesson's custom fields in the Order given by the first Options
		/// row's fields. For each order value i it takes the field with that order: a stored value
		/// gets its box, and a visible field with none gets a new row.
		/// </summary>
		private void AddCustomFields ()
		{
			
			RemoveALLcustom ();
			
			if (LessonsDataview.Count > 0)
			{
				LessonData.FieldsRow[] Fields = (LessonData.FieldsRow[]) Lessons1.Options [0].GetChildRows (Lessons1.Options.ChildRelations [Lessons1.Options.TableName + "_" + Lessons1.Fields.TableName]);
				
				LessonData.CustomRow[] Rows;
				Rows = (LessonData.CustomRow[]) CurrentRow.GetChildRows (Lessons1.Lessons.ChildRelations [Lessons1.Lessons.TableName + "_" + Lessons1.Custom.TableName]);
				
				
				for (int i = 0; i < Fields.Length; i++)
				{
					
					// For order i, the inner loop stops at the first field with that order that
					// produces a box. A hidden field with no stored row lets the loop go on to any
					// other field with the same order.
					for (int j = 0; j < Fields.Length; j++)
					{
						if (Fields[j].Order == i)
						{
							bool Found = false;
							for (int x = 0; x < Rows.Length; x++)
							{
								if (Rows [x].FieldName == Fields [j].FieldName)
								{
									AddCustomBox (Fields [j].FieldName, Rows [x]);
									Found = true;
									break;
								}
							
							}
							if (Found)
							{
								break;
							}
							
							if (Fields[j].Visible)
							{
								LessonData.CustomRow Custom = Lessons1.Custom.NewCustomRow ();
								Custom.FieldName = Fields [j].FieldName;
								Lessons1.Custom.AddCustomRow (Custom);
								Custom.SetParentRow (CurrentRow);
								AddCustomBox (Custom.FieldName, Custom);
								break;
							}
						}
					}
				}
			
				// Stored custom rows that match no field option, such as ones imported from old
				// files, are added after the ordered ones.
				AddAbnormalFields ();
			}
			
		}
		
		/// <summary>
		/// Adds a box for each of the current lesson's custom rows that no editor in myCustoms
		/// shows yet. It matches editors by row reference, not by field name.
		/// </summary>
		private void AddAbnormalFields ()
		{
			//Adds Fields that are not accounted for by the options
				LessonData.CustomRow[] Rows;
				Rows = (LessonData.CustomRow[]) CurrentRow.GetChildRows (Lessons1.Lessons.ChildRelations [Lessons1.Lessons.TableName + "_" + Lessons1.Custom.TableName]);
				
				for (int x = 0; x < Rows.Length; x++)
				{
					bool Found = false;
					for (int y = 0; y < myCustoms.Count; y++)
					{
						TextViewPlus TextViewParent = (TextViewPlus) myCustoms[y];
						if (TextViewParent.TextView.myRow == Rows[x])
						{
							Found = true;
							break;
						}
					}
					if (! Found)
					{
						AddCustomBox (Rows [x].FieldName, Rows [x]);
					}
				}
			
		}
		
		/// <summary>
		/// Adds a labelled rich-text editor for one custom row. The editor edits the row's
		/// FieldString column, and its myRow is set so AddAbnormalFields can tell the row is
		/// already shown.
		/// </summary>
		private void AddCustomBox (string ColumnName, System.Data.DataRow myRow)
		{
			HBox hb = new HBox();
			
			Label lblTitle = new Label (ColumnName);
			
			lblTitle.WidthRequest = 60;
			lblTitle.Wrap = true;
			TextViewPlus Editor = new TextViewPlus (TextEditToolbar);
			Editor.Name = ColumnName;
			Editor.TextView.myColumnName = "FieldString";
			Editor.BorderWidth = 1;
			
			hb.Add (lblTitle);
			hb.Add (Editor);
			hb.SetChildPacking (lblTitle, false, false, 3, Gtk.PackType.Start);
			hb.SetChildPacking (Editor, true, true, 3, Gtk.PackType.Start);
			
			Editor.TextView.SetValue (myRow, "FieldString");
			
			//Add to Controls array for later use in Save/Output
			myCustoms.Add (Editor);
			
			//Add to Tab Page
			CustomBox.Add (hb);
			// Each custom row may expand, so the space in CustomBox is shared among the custom
			// editors.
			CustomBox.SetChildPacking (hb, true, true, 2, PackType.Start);

			Editor.TextView.myRow = myRow;
			
			CustomBox.ShowAll ();
		}
		
		/// <summary>
		/// Rebinds each fixed widget to CurrentRow. The match is on the exact type name, so a
		/// subclass of one of these widget types is skipped. Text views pass their Name as the
		/// column, while the others take only the row.
		/// </summary>
		private void changeTextEntries ()
		{
			for (int i= 0; i<=myWidgets.Count - 1; i++)
			{
				switch (myWidgets[i].GetType().FullName)
				{
					case "LessonPlanGtk.EntryEx":
						EntryEx Box0 = (EntryEx) myWidgets [i];
						Box0.SetValue (CurrentRow);
						break;
					case "LessonPlanGtk.TextViewEx":
						TextViewEx Box1 = (TextViewEx) myWidgets [i];
						Box1.SetValue (CurrentRow, Box1.Name);
						break;
					case "LessonPlanGtk.TextViewPlus":
						TextViewPlus Box5 = (TextViewPlus) myWidgets [i];
						Box5.TextView.SetValue (CurrentRow, Box5.Name);
						break;
					case "LessonPlanGtk.ChooseDate":
						ChooseDate Box2 = (ChooseDate) myWidgets [i];
						Box2.SetValue (CurrentRow);
						break;
					case "LessonPlanGtk.ComboBoxEntryEx":
						ComboBoxEntryEx Box3 = (ComboBoxEntryEx) myWidgets [i];
						Box3.SetValue (CurrentRow);
						break;
					case "LessonPlanGtk.StarChoice":
						StarChoice Box4 = (StarChoice) myWidgets [i];
						Box4.SetValue (CurrentRow);
						break;
				}
			}
			
		}
		
		
		
		#region RecordTraveling
		
		
		/// <summary>
		/// The four travel handlers only move CurrentRowIndex. PositionChanged does the rebinding.
		/// </summary>
		private void BtnFirstRecord_Clicked (object sender, EventArgs e)
		{
			CurrentRowIndex = 0;
			PositionChanged (sender, new EventArgs ());
		}
		
		private void BtnPreviousRecord_Clicked (object sender, EventArgs e)
		{
			if (CurrentRowIndex > 0)
			{
				CurrentRowIndex = CurrentRowIndex - 1;

				PositionChanged (sender, new EventArgs ());
			}
		}
		
		private void BtnNextRecord_Clicked (object sender, EventArgs e)
		{
			// The bound stops at Count-1. Example: with 4 lessons, Next from index 3 does nothing.
			if (CurrentRowIndex < LessonsDataview.Count - 1)
			{
				CurrentRowIndex = CurrentRowIndex + 1;
				
				PositionChanged (sender, new EventArgs ());
			}
		}
		
		private void BtnLastRecord_Clicked (object sender, EventArgs e)
		{
			CurrentRowIndex = LessonsDataview.Count - 1;
			
			PositionChanged (sender, new EventArgs ());
		}
		#endregion RecordTraveling
		
		/// <summary>
		/// Appends a lesson and makes it current. Its ID is the last table row's Lesson_ID plus
		/// one, or 1 for an empty table. Example: if the last row added has ID 7, the new one gets
		/// 8.
		/// </summary>
		private void BtnNewRecord_Clicked (object sender, EventArgs e)
		{
			long NewId = 1;
			if (Lessons1.Lessons.Count > 0)
			{
				LessonData.LessonsRow LastRow = (LessonData.LessonsRow) Lessons1.Lessons.Rows[Lessons1.Lessons.Count - 1];
				NewId = LastRow.Lesson_ID + 1;
			}
			// The view filter is cleared first so the new row is counted in the view.
			ToggleFilter (false);
			LessonData.LessonsRow Row = Lessons1.Lessons.NewLessonsRow ();
			Lessons1.Lessons.Rows.Add (Row);
			CurrentRowIndex = LessonsDataview.Count - 1;

			CurrentRow = Row;
			CurrentRow.Lesson_ID = NewId;
			PositionChanged (sender, new EventArgs ());
		}
		
		/// <summary>
		/// Passing false clears the view's row filter. Passing true changes nothing.
		/// </summary>
		private void ToggleFilter (bool SetFilter)
		{
			if (! SetFilter)
			{
				LessonsDataview.RowFilter = "";
			}
		}
		
		/// <summary>
		/// Deletes the lesson at the current view position and steps back one, unless it is already
		/// at the first. Example: deleting index 2 of 3 leaves index 1 of 2. If the view is then
		/// empty, a fresh lesson is added, so one always exists.
		/// </summary>
		private void BtnDeleteRecord_Clicked (object sender, EventArgs e)
		{
			if (LessonsDataview.Count > 0)
			{
				LessonsDataview.Delete (CurrentRowIndex);
				if (CurrentRowIndex > 0)
				{
					CurrentRowIndex = CurrentRowIndex - 1;
				}
				
			}
			if (LessonsDataview.Count < 1)
			{
				BtnNewRecord_Clicked (sender, e);
			}
			else
			{
				PositionChanged (sender, new EventArgs ());
			}
		}
		
		/// <summary>
		/// The label shows the target page, so "Weekly Plans" means the lesson page is on screen
		/// now.
		/// </summary>
		private void BtnTog_Clicked (object sender, EventArgs e)
		{
			//
			//Used to toggle the Weekly/Lesson Page Selection on the Main Tool Bar
			//
			if (Toolbar1.BtnTogLessonWeekly.Label == "Weekly Plans")
			{
				ItemWeekly_Clicked (sender, e);
			}
			else
			{
				ItemLessonPlans_Clicked (sender, e);
			}
		}
		
		//
		// Special Menu Item Definitions
		//
		public void ItemAbout_Clicked (object sender, EventArgs e)
		{
			FormAbout FormAbout1 = new FormAbout (ProductName, ProductVersion, ProductWebsite,OS);
			FormAbout1.Parent = this;
			FormAbout1.ShowAll ();
		}
		
		/// <summary>
		/// Switches to page 1 and relabels the toggle to offer the way back.
		/// ItemLessonPlans_Clicked does the reverse for page 0.
		/// </summary>
		public void ItemWeekly_Clicked (object sender, EventArgs e)
		{
			//
			// Swap to Weekly tab Page
			//
			Toolbar1.BtnTogLessonWeekly.IconWidget = new Image ("Lesson", IconSize.LargeToolbar);
			Toolbar1.BtnTogLessonWeekly.Label = "Lesson Plans";
			Toolbar1.BtnTogLessonWeekly.SetTooltip (Toolbar1.ToolBar1tips, "switch to Lesson Plans", "");
			TabControl1.CurrentPage = 1;
			Toolbar1.BtnTogLessonWeekly.ShowAll ();
		}
		
		public void ItemLessonPlans_Clicked (object sender, EventArgs e)
		{
			//
			//Swap to Lessons Tab Page
			//
			Toolbar1.BtnTogLessonWeekly.IconWidget = new Image ("Weekly", IconSize.LargeToolbar);
			Toolbar1.BtnTogLessonWeekly.Label = "Weekly Plans";
			Toolbar1.BtnTogLessonWeekly.SetTooltip (Toolbar1.ToolBar1tips, "switch to Weekly Plans", "");
			TabControl1.CurrentPage = 0;
			Toolbar1.BtnTogLessonWeekly.ShowAll ();
		}
		
		/// <summary>
		/// Chooses by the tree's current visibility, so the button keeps in step with the tree even
		/// if the tree is shown or hidden elsewhere.
		/// </summary>
		private void ToggleDir_Click (object sender, EventArgs e)
		{
			if (! LessonTreeView.Visible)
			{
				ShowDirectory (sender, e);
			}
			else
			{
				HideDirectory (sender, e);
			}
		}
		
		public void ShowDirectory (object sender, EventArgs e)
		{
			BtnToggleDirectory.IconWidget = new Image ("DirOpen", IconSize.LargeToolbar);
			BtnToggleDirectory.Label = "Close";
			BtnToggleDirectory.SetTooltip (LessonTips, "Close Directory", "");
			BtnToggleDirectory.ShowAll ();
			LessonTreeView.ShowAll ();
			
			
		}
		
		public void HideDirectory (object sender, EventArgs e)
		{
			BtnToggleDirectory.IconWidget = new Image ("DirClose", IconSize.LargeToolbar);
			BtnToggleDirectory.Label = "Open";
			BtnToggleDirectory.SetTooltip (LessonTips, "Open Directory", "");
			BtnToggleDirectory.ShowAll ();
			
			LessonTreeView.HideAll ();
			
		}
		
		private void ItemStandardsList_Clicked (object sender, EventArgs e)
		{
			// The standards editor runs modally and is destroyed as soon as Run returns.
			StandardsForm StandardEd = new StandardsForm (false);
			
			StandardEd.Run ();
			StandardEd.Destroy ();
		}
		
		private void BtnEditClasses_Clicked (object sender, EventArgs e)
		{
			ClassesForm ClassesEd = new ClassesForm (Lessons1.ClassPlans);
			ClassesEd.Response += new ResponseHandler (ClassesDialogResp);
			ClassesEd.Run ();
			
			
		}
		
		/// <summary>
		/// After the classes dialog closes, the weekly page is rebuilt so class changes appear
		/// there.
		/// </summary>
		private void ClassesDialogResp (object sender, ResponseArgs args)
		{
			ClassesForm ClassesEd = (ClassesForm) sender;
			ClassesEd.Destroy ();
			myWeekly.CreateWeeklyPage ();
		}
		
		/// <summary>
		/// Prints the page that is showing: the week's grid on the weekly page, else the lesson.
		/// </summary>
		private void Print_Click (object sender, EventArgs e)
		{
			if (TabControl1.CurrentPage == 1)
			{
				// The weekly printout uses the date selected in the weekly panel's calendar.
				new PrintWeekly (Lessons1.ClassPlans, Lessons1.Days, myWeekly.myDateChoice.WeeklyCalendar.Date, "Weekly Plans");
			}
			else
			{
				new PrintLesson (this);
			}
		}
		
		/// <summary>
		/// Finds the focused leaf under the window's focused child and stores it in ActiveControl.
		/// On first focus it creates an undo recorder for entries and text views. A ComboBoxEntry
		/// returns before the Entry test because its type name also contains "Entry".
		/// </summary>
		private void WidgetCalled(object sender, Gtk.FocusChildSetArgs e)
		{
			Widget HoldChild;
			
			
			if (e.Widget != null)
			{
				
				HoldChild = findFocusChild ((Gtk.Container) e.Widget);
				Console.WriteLine (HoldChild.GetType().FullName + ": " + HoldChild.Name);
				ActiveControl = HoldChild;
				
					//If Control Exists in Hashlist
					if (EntryUndos.Contains (HoldChild))
					{
					}
					else
					{
						if (HoldChild.GetType().FullName.IndexOf ("ComboBoxEntry") != -1)
						{
							return;
						}
						else if (HoldChild.GetType().FullName.IndexOf ("Entry") != -1)
						{
							UndoEntry Hold = new UndoEntry ((Gtk.Entry) HoldChild);
							EntryUndos.Add (HoldChild, Hold);
						}
						else if (HoldChild.GetType().FullName.IndexOf ("TextView") != -1)
						{
							UndoTextView Hold = new UndoTextView ((Gtk.TextView) HoldChild);
							EntryUndos.Add (HoldChild, Hold);
						}
					}
			
			}
			
		}
		
		/// <summary>
		/// Follows the FocusChild chain downward. It stops at the first widget whose type name
		/// contains "Entry", or at a container with no focused child, and returns that widget.
		/// Example: window to box to notebook to scrolled page to EntryEx returns the EntryEx.
		/// </summary>
		private Widget findFocusChild (Gtk.Container Parent)
		{
			Widget Hold;
			
			if (Parent.FocusChild != null)
			{
				if (Parent.FocusChild.GetType().FullName.IndexOf ("Entry") != -1)
				{
					return Parent.FocusChild;
				}
				else
				{
					Hold = Parent.FocusChild;
					return findFocusChild ((Gtk.Container)Hold);
				}
			}
			else
			{
				return Parent;
			}
		}
		
		#region TextEditFunctions
		
		/// <summary>
		/// The type-name tests are substring matches. "Gtk.TextView" also matches LessonPlanGtk
		/// types whose names begin with TextView, and "Entry" matches EntryEx and other entry
		/// subclasses.
		/// </summary>
		private void Copy_Clicked (object sender, EventArgs e)
		{
			if (ActiveControl.GetType().FullName.IndexOf ("Gtk.TextView") != -1)
			{
				Gtk.TextView Control = (Gtk.TextView) ActiveControl;
				// Text views use the system CLIPBOARD selection explicitly. Entries use their own
				// built-in copy.
				TextViewClipboard = Gtk.Clipboard.Get (Gdk.Atom.Intern ("CLIPBOARD", false));
				Control.Buffer.CopyClipboard (TextViewClipboard);
			}
			if (ActiveControl.GetType().FullName.IndexOf ("Entry") != -1)
			{
				Gtk.Entry Control = (Gtk.Entry) ActiveControl;
				Control.CopyClipboard();
			}
			
		}
		
		private void Cut_Clicked (object sender, EventArgs e)
		{
			if (ActiveControl.GetType().FullName.IndexOf ("Gtk.TextView") != -1)
			{
				Gtk.TextView Control = (Gtk.TextView) ActiveControl;
				TextViewClipboard = Gtk.Clipboard.Get (Gdk.Atom.Intern ("CLIPBOARD", false));
				Control.Buffer.CutClipboard (TextViewClipboard, true);
			}
			if (ActiveControl.GetType().FullName.IndexOf ("Entry") != -1)
			{
				Gtk.Entry Control = (Gtk.Entry) ActiveControl;
				Control.CutClipboard();
			}
			
		}
		
		private void Paste_Clicked (object sender, EventArgs e)
		{
			if (ActiveControl.GetType().FullName.IndexOf ("Gtk.TextView") != -1)
			{
				Gtk.TextView Control = (Gtk.TextView) ActiveControl;
				TextViewClipboard = Gtk.Clipboard.Get (Gdk.Atom.Intern ("CLIPBOARD", false));
				Control.Buffer.PasteClipboard (TextViewClipboard);
			}
			if (ActiveControl.GetType().FullName.IndexOf ("Entry") != -1)
			{
				Gtk.Entry Control = (Gtk.Entry) ActiveControl;
				Control.PasteClipboard();
			}
		}
		
		private void Delete_Clicked (object sender, EventArgs e)
		{
			if (ActiveControl.GetType().FullName.IndexOf ("Gtk.TextView") != -1)
			{
				Gtk.TextView Control = (Gtk.TextView) ActiveControl;
				// Deletes the selection as an interactive edit, and respects the view's default
				// editability.
				Control.Buffer.DeleteSelection(false, true);
			}
			if (ActiveControl.GetType().FullName.IndexOf ("Entry") != -1)
			{
				Gtk.Entry Control = (Gtk.Entry) ActiveControl;
				Control.DeleteSelection();
			}
		}
		
		private void SelectAll_Clicked (object sender, EventArgs e)
		{
			if (ActiveControl.GetType().FullName.IndexOf ("Gtk.TextView") != -1)
			{
				Gtk.TextView Control = (Gtk.TextView) ActiveControl;
				Control.Buffer.SelectRange (Control.Buffer.StartIter, Control.Buffer.EndIter);
			}
			if (ActiveControl.GetType().FullName.IndexOf ("Entry") != -1)
			{
				Gtk.Entry Control = (Gtk.Entry) ActiveControl;
				Control.SelectRegion (0, Control.Text.Length);
			}

		}
		
		private void Undo_Clicked (object sender, EventArgs e)
		{
			
			// Undo looks up a recorder only if WidgetCalled made one, so a widget that never
			// received focus through it has nothing to undo.
			if (ActiveControl.GetType().FullName.IndexOf ("TextView") != -1)
			{
				Gtk.TextView Control = (Gtk.TextView) ActiveControl;
				if (EntryUndos.Contains (Control))
				{
					
					UndoTextView myUndo = (UndoTextView) EntryUndos [Control];
					myUndo.Undo ();
				}
			}
			if (ActiveControl.GetType().FullName.IndexOf ("Entry") != -1)
			{
				Gtk.Entry Active_Control = (Gtk.Entry) ActiveControl;
				if (EntryUndos.Contains (Active_Control))
				{
					UndoEntry myUndo = (UndoEntry) EntryUndos [Active_Control];
					myUndo.Undo ();
				}
			
			}
			
		}
		
		private void Redo_Clicked (object sender, EventArgs e)
		{
			if (ActiveControl.GetType().FullName.IndexOf ("TextView") != -1)
			{
				Gtk.TextView Control = (Gtk.TextView) ActiveControl;
				if (EntryUndos.Contains (Control))
				{
					UndoTextView myUndo = (UndoTextView) EntryUndos [Control];
					myUndo.Redo ();
				}
			}
			if (ActiveControl.GetType().FullName.IndexOf ("Entry") != -1)
			{
				Gtk.Entry Active_Control = (Gtk.Entry) ActiveControl;
				if (EntryUndos.Contains (Active_Control))
				{
					UndoEntry myUndo = (UndoEntry) EntryUndos [Active_Control];
					myUndo.Redo ();
				}
			
			}
		}
		#endregion TextEditFunctions

		/// <summary>
		/// Shows the find bar with the replace controls hidden.
		/// </summary>
		private void Find_Clicked (object sender, EventArgs e)
		{
			FindBar.ReplaceVisible (false);
			FindBar.Visible = true;
			
		}

		/// <summary>
		/// Searches from the focused widget onward, moving focus forward with Tab through the
		/// current lesson page. When focus stops moving, the page is finished, and the search
		/// continues on the next page until one finds a match or the last page is done.
		/// </summary>
		private void FindNext (object sender, EventArgs e)
		{
			string FindString = FindBar.SearchString;
			while (LessonTabControl.Page < LessonTabControl.NPages)
			{
				Gtk.Container Parent = (Gtk.Container) LessonTabControl.CurrentPageWidget;
				Widget LastChild = null;
				Widget StartChild = findFocusChild (this);
				Widget LookChild = StartChild;
				// The inner loop ends when a Tab move leaves focus on the same widget as before,
				// which marks the end of the page's focus chain.
				while (LastChild != LookChild)
				{
					LastChild = LookChild;
					switch (LastChild.GetType().FullName)
					{
						case "LessonPlanGtk.EntryEx":
							if (FindinEntry (StartChild, LastChild, FindString))
							{
								return;
							}
							break;
						case "Gtk.TextView":
							if (FindinTextView (StartChild, LastChild, FindString))
							{
								return;
							}
							break;
						case "Gtk.TreeView":
							if (FindinTreeView (StartChild, LastChild, FindString))
							{
								return;
							}
							break;
						case "LessonPlanGtk.TextViewEx":
						case "LessonPlanGtk.ChooseDate":
						case "LessonPlanGtk.ComboBoxEntryEx":
						default:
							break;
					}
					Parent.ChildFocus (Gtk.DirectionType.TabForward);
					LookChild = findFocusChild (this);
				}
				if (LessonTabControl.NPages == LessonTabControl.Page + 1)
				{
					return;
				}
				// With the focus on the notebook itself, the next page does not get back the
				// widget last focused on it, so its search starts at its first widget.
				LessonTabControl.GrabFocus ();
				LessonTabControl.Page += 1;
			}
		}
		
		/// <summary>
		/// Searches an entry's text. In the widget where the search started, it looks from the
		/// cursor onward. Example: text "Photosynthesis", search "syn", cursor 0 gives index 5 and
		/// selects 5 to 8.
		/// </summary>
		private bool FindinEntry (Widget StartWidget, Widget SearchWidget, string FindString)
		{
			EntryEx Parent = (EntryEx) SearchWidget;
			string Hold = Parent.Text;
			int FindIndex = -1;
			// A text shorter than the search string cannot contain it, so it is skipped.
			if (Hold.Length >= FindString.Length)
			{
				if (! FindBar.MatchCase.Active)
				{
					Hold = Hold.ToLower ();
				}
				if (StartWidget == SearchWidget)
				{
					FindIndex = Hold.IndexOf (FindString, Parent.CursorPosition);
				}
				else
				{
					FindIndex = Hold.IndexOf (FindString);
				}
				if (FindIndex != -1)
				{
					Parent.GrabFocus ();
					Parent.SelectRegion (FindIndex, FindIndex + FindString.Length);
					return true;
				}
			}
			return false;
		}
		
		/// <summary>
		/// Searches a text view's buffer and selects the first match. In the starting view it
		/// searches after the current selection's start, so the match just found is skipped.
		/// </summary>
		private bool FindinTextView (Widget StartWidget, Widget SearchWidget, string FindString)
		{
			Gtk.TextView Parent = (Gtk.TextView) SearchWidget;
			string Hold = Parent.Buffer.Text;
			int FindIndex = -1;
			if (Hold.Length >= FindString.Length)
			{
				if (! FindBar.MatchCase.Active)
				{
					Hold = Hold.ToLower ();
				}
				if (StartWidget == SearchWidget)
				{
					Gtk.TextIter TxtStart, TxtEnd;
					Parent.Buffer.GetSelectionBounds (out TxtStart, out TxtEnd);
					// A selection at offset 0 to 0 counts as no selection, so the search covers
					// the whole buffer. Otherwise a selection starting at 10 resumes at 11.
					if (TxtStart.Offset == 0 & TxtEnd.Offset == 0)
					{
						FindIndex  = Hold.IndexOf (FindString);	
					}
					else
					{
						if (TxtStart.Offset >= Hold.Length)
						{
							return false;
						}
						FindIndex = Hold.IndexOf (FindString, TxtStart.Offset + 1);
					}
					
				}
				else
				{
					FindIndex = Hold.IndexOf (FindString);
				}
				if (FindIndex != -1)
				{
					
					Parent.GrabFocus ();
					Gtk.TextIter StartSelect = Parent.Buffer.GetIterAtOffset (FindIndex);
					Gtk.TextIter EndSelect = Parent.Buffer.GetIterAtOffset (FindIndex + FindString.Length);
					Parent.Buffer.SelectRange (StartSelect, EndSelect);
					return true;
				}
			}
			return false;
		
		}
		
		/// <summary>
		/// Walks the tree's rows in pre-order from the first row, or from just after the last
		/// selected row when the search starts here. It returns true once SearchIter selects a
		/// match.
		/// </summary>
		private bool FindinTreeView (Widget StartWidget, Widget SearchWidget, string FindString)
		{
			Gtk.TreeView Parent = (Gtk.TreeView) SearchWidget;
			Gtk.TreeModel myStore = Parent.Model;
			Gtk.TreeIter Iter;
			bool HasNext = myStore.GetIterFirst(out Iter);
			
			if (StartWidget == SearchWidget && Parent.Selection.CountSelectedRows () > 0)
			{
				Iter = GetLastSelectedIter (Parent);
				Gtk.TreeIter ParentIter;
				bool HasParent = GetNextParent (myStore, Iter, out ParentIter);
				HasNext = myStore.IterNext (ref Iter);
				// At the end of a sibling list, the walk climbs to the next sibling of the nearest
				// ancestor that has one.
				if (! HasNext && HasParent)
				{
					Iter = ParentIter;
					HasNext = true;
				}
			}
			while (HasNext)
			{
				if (SearchIter (Parent, myStore, Iter, FindString))
				{
					return true;
				}
				else
				{
					Gtk.TreeIter ParentIter;
					bool HasParent = GetNextParent (myStore, Iter, out ParentIter);
					
					HasNext = myStore.IterNext (ref Iter);
					if (! HasNext && HasParent)
					{
						Iter = ParentIter;
						HasNext = true;
					}
				}
			
			}
			return false;
		}
		
		/// <summary>
		/// Finds the next sibling of the nearest ancestor that has one, climbing as far as needed.
		/// It returns false at the root.
		/// </summary>
		private bool GetNextParent (Gtk.TreeModel myStore, Gtk.TreeIter Iter, out Gtk.TreeIter Parent)
		{
			bool HasParent = myStore.IterParent(out Parent, Iter);
			if (HasParent)
			{
				// A failed IterNext leaves the iter invalid, so the climb goes on from a copy.
				Gtk.TreeIter UpIter = Parent;
				bool HasNextParent = myStore.IterNext (ref Parent);
				if (HasNextParent)
				{
					return true;
				}
				else
				{
					return GetNextParent (myStore, UpIter, out Parent);
				}
			}
			else
			{
				return false;
			}
		}
		
		/// <summary>
		/// Checks the row's text in model column 2i+1 for each view column i, so view column 0
		/// reads model column 1 and column 2 reads model column 5. It then searches the children
		/// depth first. A match is expanded to, focused and selected.
		/// </summary>
		private bool SearchIter (Gtk.TreeView myTreeView, Gtk.TreeModel myStore, Gtk.TreeIter Iter, string FindString)
		{
			string ColText;
			int FindIndex = -1;
			
			for (int i = 0; i < myTreeView.Columns.Length; i++)
			{
				ColText = (string) myStore.GetValue (Iter, i*2 +1);
				if (ColText != null)
				{
					if (FindBar.MatchCase.Active == false)
					{
						ColText = ColText.ToLower ();
					}
					Console.WriteLine (ColText);
					FindIndex = ColText.IndexOf (FindString);
					if (FindIndex != -1)
					{
						myTreeView.ExpandToPath (myStore.GetPath (Iter));
						myTreeView.GrabFocus ();
						myTreeView.Selection.SelectIter (Iter);
						return true;
					}
				}
			}
			//Search Children
			if (myStore.IterHasChild (Iter))
			{
				for (int j = 0; j < myStore.IterNChildren (Iter); j++)
				{
					Gtk.TreeIter ChildIter;
					bool HasChild = myStore.IterNthChild (out ChildIter, Iter, j);
					if (HasChild)
					{
						if (SearchIter (myTreeView, myStore, ChildIter, FindString))
						{
							return true;
						}
					}
				}
			}
			
			return false;
			
			
			
		}
		
		/// <summary>
		/// Returns the iter of the last selected path. With nothing selected it returns a default
		/// iter. It expects the model to be a TreeStore.
		/// </summary>
		private TreeIter GetLastSelectedIter (Gtk.TreeView myTreeView)
		{
			Gtk.TreeIter ReturnIter = new Gtk.TreeIter();
			TreePath [] myPaths = myTreeView.Selection.GetSelectedRows ();
			Gtk.TreeStore myStore = (Gtk.TreeStore) myTreeView.Model;
			if (myPaths.Length > 0)
			{
				myStore.GetIterFromString (out ReturnIter, myPaths [myPaths.Length - 1].ToString());
			}
			return ReturnIter;
			
		}

		/// <summary>
		/// Replaces the current selection in the focused entry or text view, then finds the next
		/// match. Repeated presses therefore replace match after match.
		/// </summary>
		private void ReplaceWith (object sender, EventArgs e)
		{
			Widget Child = findFocusChild (this);
				
					switch (Child.GetType().FullName)
					{
						case "LessonPlanGtk.EntryEx":
							ReplaceinEntry (Child);
							break;
						case "Gtk.TextView":
							ReplaceinTextView (Child);
							break;
						case "Gtk.TreeView":
						case "LessonPlanGtk.TextViewEx":
						case "LessonPlanGtk.ChooseDate":
						case "LessonPlanGtk.ComboBoxEntryEx":
						default:
							break;

					}
	
			FindNext (sender, e);
		}
		
		/// <summary>
		/// Replaces only when the entry has a non-empty selection, inserting the replacement where
		/// the deleted text began.
		/// </summary>
		private void ReplaceinEntry (Widget SearchWidget)
		{
			EntryEx Parent = (EntryEx) SearchWidget;
			string ReplaceString = FindBar.ReplaceEntry.Text;
			if (Parent.SelectionBound != Parent.CursorPosition)
			{
				Parent.DeleteSelection ();
				int InsertOffset = Parent.CursorPosition;
				Parent.InsertText (ReplaceString, ref InsertOffset);
			}
		}

		/// <summary>
		/// Replaces only a non-empty selection. The delete is interactive, and the insert goes at
		/// the cursor, which sits where the deleted text began.
		/// </summary>
		private void ReplaceinTextView (Widget SearchWidget)
		{
			Gtk.TextView Parent = (Gtk.TextView) SearchWidget;
			string ReplaceString = FindBar.ReplaceEntry.Text;
			Gtk.TextIter TxtStart, TxtEnd;
			Parent.Buffer.GetSelectionBounds (out TxtStart, out TxtEnd);
			if (TxtStart.Offset != TxtEnd.Offset)
			{
				Parent.Buffer.DeleteSelection (true, true);
				Parent.Buffer.InsertAtCursor (ReplaceString);
			}
		}
	}
}
