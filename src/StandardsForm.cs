/*
 * Shows the standards held in a LessonStandards data set, loaded from userstandards.xml, as a tree
 * grouped by region, subject, level and category, with each standard as a leaf that carries its
 * DataRow. The region combo box drives FillList, which filters a DataView and rebuilds the tree
 * model through SetupCheckedList and the recursive AddRow methods. Tree column titles are the data
 * column names, so tree cells and DataRow fields are matched by name throughout. Add, edit and
 * delete go through DialogEx dialogs whose responses update both the table and the tree in place.
 * Import merges another file's regions and standards, and a Close response writes the whole data
 * set back to userstandards.xml.
 */
using System;
using System.Collections;
using System.Data;
using System.IO;
using Gtk;

namespace LessonPlanGtk
{
	/// <summary>
	/// A dialog that both lists and edits standards; the constructor argument decides whether leaf
	/// rows show a tick box for picking standards into SelectedRows.
	/// </summary>
	public class StandardsForm : Gtk.Dialog
	{
		/// <summary>
		/// True when leaf rows get a visible tick box; it is set once from the constructor argument
		/// and read by AddRow.
		/// </summary>
		internal bool CheckBoxesVisible;
		/// <summary>
		/// Holds the Standards and Regions tables; leaf rows in the tree reference rows of these
		/// tables, so edits made through the tree change this data set directly.
		/// </summary>
		internal LessonStandards StandardsData = new LessonStandards();
		internal Gtk.TreeView Tree = new Gtk.TreeView(); 
		internal Gtk.ComboBox Regions = new Gtk.ComboBox();
		/// <summary>
		/// Single string column behind the region combo box; BuildRegions puts "All Regions" first,
		/// then one row per region name, and AddRegion appends new names.
		/// </summary>
		internal Gtk.ListStore RegionsList = new Gtk.ListStore(typeof(string));
		/// <summary>
		/// Index of the tree store column that holds each leaf's DataRow, set by SetupCheckedList
		/// to twice the grouping column count plus 6: 14 with four grouping columns, 12 with three.
		/// </summary>
		internal int myRowStore;
		/// <summary>
		/// Current view of the Standards table; FillList sets its RowFilter to one region or clears
		/// it, and its rows are the ones put in the tree.
		/// </summary>
		internal DataView StandardsDataView = new DataView();
		internal Gtk.Label StandardCount = new Gtk.Label();
		internal Gtk.ToolButton BtnAdd = new Gtk.ToolButton(Gtk.Stock.Add);
		internal Gtk.ToolButton BtnEdit = new Gtk.ToolButton(new Gtk.Image(Stock.Convert, IconSize.SmallToolbar), "Edit");
		internal Gtk.ToolButton BtnDelete = new Gtk.ToolButton(Gtk.Stock.Delete);

		/// <summary>
		/// Set each time the pop-up menu is built, so AddClicked can tell the menu's Add item from
		/// the Edit item that shares the same handler.
		/// </summary>
		internal Gtk.ImageMenuItem MenuItemAdd;
		/// <summary>
		/// DataRows whose tick box is on; CellToggled adds and removes them, and AddRow reads the
		/// list so ticks survive a tree rebuild.
		/// </summary>
		internal ArrayList SelectedRows = new ArrayList();
		/// <summary>
		/// How many levels AddRow recurses below the top level: 3 when all regions are shown
		/// (region, subject, level, category) and 2 when one region is filtered and the region
		/// level is dropped.
		/// </summary>
		internal int NumofParents = 3;
        internal bool Showit = true;

        /// <summary>
        /// Builds the toolbar, tree and buttons, wires the handlers and only then calls
        /// BuildRegions, which fills the tree; a standards file that exists but cannot be read
        /// makes the constructor throw.
        /// </summary>
        public StandardsForm(bool AddStandardsDialogType)
		{
			CheckBoxesVisible = AddStandardsDialogType;
			FindOS LessonPlanFileName = new FindOS();

			this.Icon = this.RenderIcon("LP", IconSize.Dialog, "LP");

			string StandardsFile = LessonPlanFileName.FullFilename("userstandards.xml");

			// With no saved file the data set stays empty and the tree starts with no rows.
			if(File.Exists(StandardsFile) == true)
			{
				try
				{
					StandardsData.ReadXml(StandardsFile);
				}
				catch(Exception e)
				{	
					// The read error is rethrown with the original exception kept as the inner
					// exception.
					throw new StrongTypingException("Cannot get value because it is DBNull.", e);
				}
			}

			Title = "Standards List";
			// The view is bound to the table before any rows are shown; the filters FillList sets
			// later apply to this view.
			StandardsDataView.Table = StandardsData.Standards;

			// Replaces the field's initial combo box with one bound to RegionsList before it is
			// placed in the toolbar; BuildRegions and every region lookup use this instance.
			Regions = new Gtk.ComboBox (RegionsList);
			
			AddComboBoxColumns(Regions, RegionsList);

			
			Gtk.Label titleLabel = new Gtk.Label ("Standards");
			titleLabel.Xpad = 7;
			titleLabel.Xalign = 0.0f;
			SetLabelSize(titleLabel, "large");

			Gtk.HBox TitleBox = new HBox();
			Gtk.Image GavelIcon = new Image("Gavel", IconSize.SmallToolbar);
			TitleBox.Add(GavelIcon);
			TitleBox.Add(titleLabel);
			
			Gtk.Toolbar TitleToolBar = new Gtk.Toolbar ();
			Gtk.ToolItem iconItem = new Gtk.ToolItem ();
			iconItem.Add (TitleBox);

			Gtk.ToolItem RegionsItem = new Gtk.ToolItem ();
			RegionsItem.Add (Regions);

			Gtk.ToolItem CountItem = new Gtk.ToolItem ();
			StandardCount.Xpad = 3;
			CountItem.Add(StandardCount);
			Gtk.ToolButton ImportButton = new Gtk.ToolButton(new Gtk.Image(Stock.Open, IconSize.SmallToolbar), "Import");
			Gtk.ToolButton ExportButton = new Gtk.ToolButton(new Gtk.Image(Stock.SaveAs, IconSize.SmallToolbar), "Export");

			
			Gtk.Tooltips StaffTips = new Gtk.Tooltips ();
			iconItem.SetTooltip (StaffTips, this.Title, "");
			RegionsItem.SetTooltip (StaffTips, "Choose Your Region", "");
			CountItem.SetTooltip (StaffTips, "Standard Count", "");
			BtnAdd.SetTooltip (StaffTips, "Add Item", "");
			BtnEdit.SetTooltip (StaffTips, "Edit Item", "");
			BtnDelete.SetTooltip (StaffTips, "Delete Item", "");
			ImportButton.SetTooltip (StaffTips, "Import Standards", "");
			ExportButton.SetTooltip (StaffTips, "Export Standards", "");
			
			// The title toolbar gets a pale goldenrod background built from the red, green and
			// blue channels of the System.Drawing named colour.
			TitleToolBar.ModifyBg(Gtk.StateType.Normal, new Gdk.Color(System.Drawing.Color.PaleGoldenrod.R, System.Drawing.Color.PaleGoldenrod.G, System.Drawing.Color.PaleGoldenrod.B));
			
			TitleToolBar.Add (iconItem);
			
			// Expanding, undrawn separators act as flexible gaps that push the button group, the
			// region chooser and the count apart across the toolbar's width.
			Gtk.SeparatorToolItem SepA = new Gtk.SeparatorToolItem ();
			SepA.Expand = true;
			SepA.Draw = false;
			TitleToolBar.Add (SepA);
			TitleToolBar.Add (BtnAdd);
			TitleToolBar.Add (BtnEdit);
			TitleToolBar.Add (BtnDelete);
			Gtk.SeparatorToolItem SepB = new Gtk.SeparatorToolItem ();
			TitleToolBar.Add (SepB);
			TitleToolBar.Add (ImportButton);
			TitleToolBar.Add (ExportButton);
			Gtk.SeparatorToolItem SepC = new Gtk.SeparatorToolItem();
			SepC.Expand = true;
			SepC.Draw = false;
			TitleToolBar.Add (SepC);
			TitleToolBar.Add (RegionsItem);
			Gtk.SeparatorToolItem SepD = new Gtk.SeparatorToolItem ();
			SepD.Expand = true;
			SepD.Draw = false;
			TitleToolBar.Add (SepD);
			TitleToolBar.Add (CountItem);
			
			TitleToolBar.ToolbarStyle = Gtk.ToolbarStyle.Icons;
			TitleToolBar.Tooltips = true;
			TitleToolBar.IconSize = IconSize.SmallToolbar;
			
			
			
			WidthRequest = 500;
			HeightRequest = 400;
			Gtk.ScrolledWindow scrolledwindow = new Gtk.ScrolledWindow ();
			scrolledwindow.Add (Tree); 
	
			// pack into top of vbox of pop up dialog.
			VBox.Add (TitleToolBar);
			// The scrolled tree sits below the toolbar; the next statements stop the toolbar from
			// expanding or filling, so extra height goes to the tree.
			VBox.Add (scrolledwindow);
			
			((Gtk.Box.BoxChild)(this.VBox[TitleToolBar])).Expand = false;
			((Gtk.Box.BoxChild)(this.VBox[TitleToolBar])).Fill = false;
			
			// Both modes answer their second button with ResponseType.Close, so either "Add
			// Selected" or "Close & Save" leads DialogResp to save the data set, while Cancel only
			// hides.
			AddButton("Cancel", Gtk.ResponseType.Cancel);

			if (CheckBoxesVisible == true)
			{
				// it's being called from manage standards lesson (so "Add an object")
				AddButton("Add Selected", Gtk.ResponseType.Close);
			}
			else
			{
				// it's being called from Standards toolbar button (so just a list)
				AddButton("Close & Save", Gtk.ResponseType.Close);
			}

			WindowPosition = WindowPosition.CenterOnParent;
			// Every response hides the dialog rather than destroying it, so the object and its
			// fields, SelectedRows included, stay in place afterwards.
			Response += new Gtk.ResponseHandler(DialogResp);
			
			Tree.HeadersVisible = true;
			Tree.HeadersClickable = true;
			Tree.Selection.Changed += new EventHandler(SelectionChanged);
			// The context menu opens on button release, and the PopupMenu signal covers the
			// keyboard route; both end in NewPopupMenu.
			Tree.ButtonReleaseEvent += new ButtonReleaseEventHandler(OnTreeViewButtonPressEvent);
			Tree.PopupMenu += new Gtk.PopupMenuHandler(PopupMenuCb);
			
			// add event handler for buttons
			BtnAdd.Clicked += new EventHandler(AddClicked);
			// Edit shares AddClicked with Add; AddClicked tells them apart by which widget sent
			// the event.
			BtnEdit.Clicked += new EventHandler(AddClicked);
			BtnDelete.Clicked += new EventHandler(DeleteClicked);
			ImportButton.Clicked += new EventHandler(ImportClicked);
			ExportButton.Clicked += new EventHandler(ExportClicked);

			// BuildRegions runs last because FillList needs the tree, its handlers and the combo
			// box in place, and it creates the first tree model.
			BuildRegions();
			LessonPlanFileName = null;

			
			ShowAll();
		}
		
		// Try to Hide Dialog all the time...
		private void DialogResp(object sender, Gtk.ResponseArgs args)
		{
			// On Close the dialog is hidden and pending events are run so it disappears before the
			// file write, then the whole data set, not only the filtered view, is written to
			// userstandards.xml.
			if (args.ResponseId == Gtk.ResponseType.Close)
			{
                this.HideAll();
                DoEvents();
				FindOS LessonPlanFileName = new FindOS();
				String StandardsFile = LessonPlanFileName.FullFilename("userstandards.xml");
				StandardsData.WriteXml(StandardsFile);
				LessonPlanFileName = null;
			}
			else
            {
				// Any other response, Cancel included, hides without writing the file; changes
				// stay in StandardsData in memory.
				this.HideAll();
			}
		}

		/// <summary>
		/// Rebuilds the tree store and columns for the given grouping columns. The store keeps a
		/// bool and a string for each tree column at 2i and 2i+1, where the bool feeds the cell's
		/// editable attribute and the string its text, followed by a tick box pair and the DataRow.
		/// With four grouping columns the store has 15 columns: pairs 0 to 7 for the groups, 8 and
		/// 9 for Standard, 10 and 11 for Description, 12 and 13 for the tick box's visible and
		/// active flags, and 14 for the DataRow.
		/// </summary>
		private void SetupCheckedList(DataColumn[] myColumns)
		{
			Type[] myHeaderColumns = new Type[myColumns.Length * 2 + 7];
			for(int i = 0; i < myColumns.Length; i++)
			{
				myHeaderColumns[i*2] = typeof(bool);
				myHeaderColumns[(i*2)+1] = typeof(string);
			}

			int nCel = myColumns.Length*2;
			myHeaderColumns [nCel]	 = typeof (bool);		// checker (top level row) - visible	
			myHeaderColumns [nCel+1] = typeof (string);		// content (top level row) - text
			myHeaderColumns [nCel+2] = typeof (bool);		// Checker (All other rows) - active
			myHeaderColumns [nCel+3] = typeof(string);		// content (all other rows) - editable
			myHeaderColumns [nCel+4] = typeof (bool);		// is editable row? - visible
			myHeaderColumns [nCel+5] = typeof (bool);		// toggle (all other rows) - active
			myHeaderColumns [nCel+6] = typeof (DataRow);	// contains DataRow - data

			myRowStore = nCel+6;

			TreeStore myModel = new TreeStore (myHeaderColumns);
			if (Tree.Model != null)
			{
				((TreeStore)Tree.Model).Clear();
			}
			Tree.Model = myModel;

			Tree.Selection.Mode = SelectionMode.Multiple;
			// A fresh model has no selection, so Edit and Delete start disabled.
			BtnEdit.State = StateType.Insensitive;
			BtnDelete.State = StateType.Insensitive;

			// Every old column is removed so the column list matches the new store layout exactly;
			// AddRow and CellToggled derive store indices from Tree.Columns.Length.
			while(Tree.Columns.Length > 0)
			{
				Tree.Columns[0].Destroy();
				Tree.RemoveColumn(Tree.Columns[0]);
			}
			
			for(int i = 0; i < myColumns.Length; i++)
			{
				// Each grouping column's title is the data column name, which AddRow later uses to
				// read the DataRow field.
				Tree.AppendColumn(MakeCol(myColumns[i].ColumnName, i*2, i*2+1));
			}

			int j = myColumns.Length*2;
			TreeViewColumn myCheck = new TreeViewColumn ();

			myCheck.Title = StandardsData.Standards.StandardColumn.ColumnName;

			CellRendererToggle myTog = new CellRendererToggle();
			myTog.Activatable = true;
			myCheck.PackStart(myTog, true);
			myTog.Toggled += new ToggledHandler(CellToggled);
			// The tick box uses store columns j+4 and j+5, which equal Tree.Columns.Length*2 and
			// Tree.Columns.Length*2+1 once the two final columns are appended; AddRow and
			// CellToggled rely on that equality.
			myCheck.AddAttribute (myTog, "visible", (j+4));
			myCheck.AddAttribute (myTog, "active", (j+5));

			CellRendererText myCel = new CellRendererText();
			myCel.Editable = false;
			myCel.Edited += new EditedHandler(CellEdited);
			myCheck.PackStart (myCel, true);
			myCheck.AddAttribute(myCel, "editable", (j+0));	// editable
			myCheck.AddAttribute(myCel, "text", (j+1));		// text
			myCheck.Resizable = false;
			myCheck.Visible = true;
			// Sorting by this column orders rows by the standard text in store column j+1.
			myCheck.SortColumnId = j+1;
			// if Clickable = true but no event then sorting doesn't work :(
			myCheck.Clickable = true;
			myCheck.Clicked += new EventHandler(ColumnClickedCb);

			Tree.AppendColumn (myCheck);
			
			// Description is appended last, so in both layouts Standard and Description are the
			// two final tree columns.
			Tree.AppendColumn(MakeCol(StandardsData.Standards.DescriptionColumn.ColumnName, (j+2), (j+3)));
		}
		
		/// <summary>
		/// Makes a sortable, resizable text column whose editable flag and text come from the given
		/// store columns; a cell becomes editable only on rows where that bool column was set true,
		/// and edits go to CellEdited.
		/// </summary>
		private TreeViewColumn MakeCol(string Name, int Editable, int Text)
		{
			TreeViewColumn myCol = new TreeViewColumn ();
			myCol.Title = Name;
			CellRendererText myCel = new CellRendererText();
			myCel.Editable = false;
			myCel.Edited += new EditedHandler(CellEdited);
			myCol.PackStart (myCel, true);
			myCol.AddAttribute (myCel, "editable", Editable);
			myCol.AddAttribute (myCel, "text", Text);
			myCol.Resizable = true;
			myCol.Visible = true;
			myCol.SortColumnId = Text;
			myCol.Clickable = true;
			myCol.Clicked += new EventHandler(ColumnClickedCb);

			return myCol;
		}

		/// <summary>
		/// Flips the tick on a leaf row and keeps SelectedRows in step with it. The store indices
		/// come from Tree.Columns.Length: with six tree columns the active flag is at 13 and the
		/// DataRow at 14.
		/// </summary>
		private void CellToggled(object sender, ToggledArgs e)
		{
			TreeIter myIter;
			TreeStore myStore = (TreeStore)Tree.Model;
			myStore.GetIter (out myIter, new TreePath (e.Path));
			// An iter still equal to the default value means the path did not resolve, and nothing
			// is changed.
			if (( myIter.Equals(default(TreeIter))) == false)
			{
				DataRow myRow = (DataRow)myStore.GetValue(myIter, (Tree.Columns.Length*2+2));

				bool Tog = (bool)myStore.GetValue(myIter, (Tree.Columns.Length*2+1));
				if (Tog == true)
				{
					myStore.SetValue (myIter, (Tree.Columns.Length*2+1), false);
					this.SelectedRows.Remove(myRow);
				}
				else
				{
					myStore.SetValue (myIter, (Tree.Columns.Length*2+1), true);
					this.SelectedRows.Add(myRow);
				}
			}
		}

		/// <summary>
		/// Writes an edited cell's text to the tree and to the data. It finds the tree column that
		/// owns the sending renderer, so that column's text lives at store column nCel*2+1, then
		/// pushes the new text into the DataRow field named by the column title. The row changed is
		/// the first selected row, read from the selection rather than from e.Path.
		/// </summary>
		private void CellEdited(object sender, EditedArgs e)
		{
			int nCel = 0;
			CellRendererText myCell = (CellRendererText)sender;
			bool found = false;
			// The outer loop stops once found is set; if no column owns the renderer, nCel stays
			// 0.
			for (int i = 0; i < Tree.Columns.Length && found == false; i++)
			{
				for (int j = 0; j < Tree.Columns[i].CellRenderers.Length; j++)
				{
					if (Tree.Columns[i].CellRenderers[j].Equals(myCell))
					{
						nCel = i;
						found = true;
						break;
					}
				}
			}

			TreeIter myIter = GetFirstSelectedIter();
			if (myIter.Equals(default(TreeIter)) == false)
			{
				TreeStore myStore = (TreeStore) Tree.Model; 
				myStore.SetValue (myIter, nCel*2+1, e.NewText);
				SetDataRowChildren(myIter, Tree.Columns[nCel].Title, e.NewText);
			}
		}

		/// <summary>
		/// Writes NewText into the named field of every standard under iter. A group node passes
		/// the value to each child in turn, so renaming a subject group changes the subject of all
		/// standards beneath it; a node without children writes into its own DataRow.
		/// </summary>
		private void SetDataRowChildren(TreeIter iter, string ColumnName, string NewText)
		{
			if (Tree.Model.IterHasChild (iter) == true)
			{
				for (int i = 0; i < Tree.Model.IterNChildren (iter); i++)
				{
					TreeIter myIter;
					Tree.Model.IterNthChild(out myIter, iter, i);
					SetDataRowChildren(myIter, ColumnName, NewText);
				}
				return;
			}

			DataRow myRow = (DataRow)Tree.Model.GetValue(iter, myRowStore);
			myRow[ColumnName] = NewText;
		}


		/// <summary>
		/// Rebuilds the tree for the region chosen in the combo box. "All Regions" and "Choose
		/// Region" both mean no filter and four grouping levels; any other name filters to that
		/// region and drops the region level. If the combo box has no active row, the filter and
		/// layout are left as they were and the view's rows are added to the existing model.
		/// </summary>
		public void FillList()
		{
			// get current selected value from regions combo
			TreeIter myIter;
			if (Regions.GetActiveIter(out myIter))
			{
				string RegionValue = (string)Regions.Model.GetValue (myIter, 0);
				if (RegionValue == "All Regions" | RegionValue == "Choose Region")
				{
					StandardsDataView.RowFilter = "";

					DataColumn[] myColumns2 = new DataColumn[4];
					myColumns2[0] = StandardsData.Standards.RegionColumn;
					myColumns2[1] = StandardsData.Standards.SubjectColumn;
					myColumns2[2] = StandardsData.Standards.LevelColumn;
					myColumns2[3] = StandardsData.Standards.CategoryColumn;

					SetupCheckedList(myColumns2);
					this.NumofParents = 3;
				}
				else
				{
					// The region name is put in a quoted literal with each single quote doubled,
					// so names containing an apostrophe still form a valid filter.
					StandardsDataView.RowFilter = "[" + StandardsData.Standards.RegionColumn.ColumnName + "] Like '" + RegionValue.Replace("'", "''") + "'";
					DataColumn[] myColumns2 = new DataColumn[3];
					myColumns2[0] = StandardsData.Standards.SubjectColumn;
					myColumns2[1] = StandardsData.Standards.LevelColumn;
					myColumns2[2] = StandardsData.Standards.CategoryColumn;

					SetupCheckedList(myColumns2);
					this.NumofParents = 2;
				}
			}

			// update standards count...
			ShowCount();
			
			// loop through standards dataview and add appropriately
			for(int i = 0; i < this.StandardsDataView.Count; i++)
			{
				// Each standard starts at the top level with tree column 0 and recurses
				// NumofParents levels down, reusing group nodes that already exist.
				AddRow(StandardsDataView[i].Row, Tree.Columns[0], 0, NumofParents);				
			}
		}

		/// <summary>
		/// Shows how many standards there are, and how many of them the region filter shows.
		/// </summary>
		private void ShowCount()
		{
			// For example, a filter showing 12 of 40 rows gives "Viewing 12 out of 40"; with no
			// filter both counts match and "Total: 40" is shown.
			if (StandardsDataView.Count == StandardsData.Standards.Count)
			{
				StandardCount.Text = "Total: " + StandardsData.Standards.Count.ToString();
			}
			else
			{
				StandardCount.Text = "Viewing " + StandardsDataView.Count.ToString() + " out of " + StandardsData.Standards.Count.ToString();
			}
		}

		
		/// <summary>
		/// Finds or creates the child of ParentIter whose text in tree column ColumnNumber (store
		/// column ColumnNumber*2+1) equals the row's field of that name, then recurses one level
		/// deeper while NumberChildren is above zero. At the last grouping level it appends a new
		/// leaf for the standard and returns it, so the caller gets the leaf just added. With four
		/// grouping columns the top-level overload handles column 0, and this method builds the
		/// subject, level and category nodes with ColumnNumber 1 to 3.
		/// </summary>
		public TreeIter AddRow(DataRow Row, TreeViewColumn ParentColumn, TreeIter ParentIter, int ColumnNumber, int NumberChildren)
		{
			// used for adding new tree rows
			TreeStore myStore = (TreeStore)Tree.Model;
			TreeIter myIter = new TreeIter();
			bool found = false;
			
			for (int i = 0; i < myStore.IterNChildren (ParentIter); i++ )
			{
				TreeIter myParentIter = new TreeIter();
				myStore.IterNthChild(out myParentIter, ParentIter, i);
				
				// Matching is by exact string, so two standards share a group node only when their
				// field text is identical.
				if (Row[ParentColumn.Title].ToString() == myStore.GetValue(myParentIter, ColumnNumber*2+1).ToString())
				{
					myIter = myParentIter;
					found = true;
					break;
				}
			}
			
			if (found == false)
			{
				myIter = myStore.AppendNode (ParentIter);
				
				// select correct radio
				myStore.SetValue (myIter, ColumnNumber*2, true);
				myStore.SetValue (myIter, ColumnNumber*2+1, Row[ParentColumn.Title]);
			}
			
			if (NumberChildren > 0)
			{
				// then recursivly add children...
				return AddRow(Row, Tree.Columns[ColumnNumber+1], myIter, ColumnNumber+1, NumberChildren-1);
			}
			else
			{
				// The leaf is made only when a tree column follows the last grouping column, which
				// holds for both layouts that SetupCheckedList builds.
				if ((ColumnNumber+1) < Tree.Columns.Length)
				{
					// create a new iter for the row...
					TreeIter myIter3 = myStore.AppendNode (myIter);
					
					// Starting at index 3 fills exactly the columns after the grouping ones in
					// both layouts: with three grouping columns, indices 3 and 4 are Standard and
					// Description; with four, index 3 is Category, which equals ParentColumn at
					// the last level and is skipped, leaving 4 and 5.
					for (int i = 3; i < Tree.Columns.Length; i++) // start at "3" (skip columns 0, 1, and 2) cause spacer trick...
					{
						if (Tree.Columns[i].Title != ParentColumn.Title)
						{
							myStore.SetValue (myIter3, i*2, true);
							myStore.SetValue (myIter3, i*2+1, Row[Tree.Columns[i].Title]);
						}
						// Pending events are run after each cell so the window keeps responding
						// during long fills.
						DoEvents();
					}
					
					// fill in the standard itself
					int nCel = Tree.Columns.Length*2;
					if (CheckBoxesVisible == true)
					{
						myStore.SetValue (myIter3, nCel, true);
						// A standard ticked before the tree was rebuilt shows ticked, in step with
						// SelectedRows.
						myStore.SetValue (myIter3, nCel+1, SelectedRows.Contains(Row));
					}
					
					// Only leaf rows get a DataRow; group rows leave this column null, which
					// SelectionChanged, FillAllItems and NewPopupMenu use to tell a standard from
					// a group.
					myStore.SetValue (myIter3, myRowStore, Row); // column for DataRow
					
					return myIter3;  // return this iter if it's the last
				}
				else
				{
					// or die...
					return myIter;
				}
			}
		}

		/// <summary>
		/// Top-level form of AddRow: it finds or creates the root node for the row's value in tree
		/// column ColumnNumber, then hands off to the five-argument overload for the levels below.
		/// Callers pass column 0, and with NumberChildren above zero the returned iter is the new
		/// leaf.
		/// </summary>
		public TreeIter AddRow(DataRow Row, TreeViewColumn ParentColumn, int  ColumnNumber, int NumberChildren)
		{
			// used for updating standards tree
			TreeStore myStore = (TreeStore)Tree.Model;
			TreeIter myIter = new TreeIter();
			bool found = false;
											
			for (int i = 0; i < myStore.IterNChildren(); i++)
			{
				TreeIter myParentIter = new TreeIter();
				myStore.IterNthChild(out myParentIter, i);
				
				if (myStore.GetValue(myParentIter, ColumnNumber) != null)
				{
					if (Row[ParentColumn.Title].ToString() == myStore.GetValue(myParentIter, ColumnNumber*2+1).ToString())
					{
						myIter = myParentIter;
						found = true;
						break;
					}
				}
			}
			
			if (found == false)
			{
				// A root with no match is appended at the end of the top level.
				myIter = myStore.AppendNode ();
				
				// select correct radio
				myStore.SetValue (myIter, ColumnNumber*2, true);
				myStore.SetValue (myIter, ColumnNumber*2+1, Row[ParentColumn.Title]);
			}
			
			if (NumberChildren > 0)
			{
				// then recursivly add children...
				return AddRow(Row, Tree.Columns[ColumnNumber+1], myIter, ColumnNumber+1, NumberChildren-1);
			}
			else
			{
				// or die...
				return myIter;
			}
		}
		
		/// <summary>
		/// Enables Edit and Delete only when the first selected row is a leaf, recognised by its
		/// non-null DataRow; a group row or an empty selection disables them.
		/// </summary>
		void SelectionChanged (object sender, EventArgs args)
		{
			TreeIter myIter = GetFirstSelectedIter();
			if (myIter.Equals(default(TreeIter)) == false)
			{
				TreeStore myStore = (TreeStore)Tree.Model;
				DataRow myRow = (DataRow) myStore.GetValue(myIter, myRowStore);

				if (myRow == null)
				{
					BtnEdit.State = StateType.Insensitive;
					BtnDelete.State = StateType.Insensitive;
				}
				else
				{
					BtnEdit.Sensitive = true;
					BtnDelete.Sensitive = true;
				}
			}
			else
			{
				// Nothing is selected, so there is no standard to edit or delete.
				BtnEdit.State = StateType.Insensitive;
				BtnDelete.State = StateType.Insensitive;
			}
		}
		
		/// <summary>
		/// Packs one text renderer per store column, so each column of the list shows as text in
		/// the combo box; RegionsList has one column, so one renderer is packed.
		/// </summary>
		private void AddComboBoxColumns(Gtk.ComboBox SetCombo, Gtk.ListStore Store)
		{
			// clear out that combobox...
			SetCombo.Clear();
			
			// Create a cell renderer...
			for(int i = 0; i < Store.NColumns; i++)
			{
				CellRendererText myRenderer = new CellRendererText();
				SetCombo.PackStart(myRenderer, true);
				
				// Tell the renderer which column of the tree model to render.
				SetCombo.AddAttribute(myRenderer, "text", i);
			}
		}
		
		/// <summary>
		/// Refills the region list with "All Regions" followed by each region row's name, makes
		/// "All Regions" active and fills the tree. The active row is set before the Changed
		/// handler is attached, so that selection does not run FillList; the explicit call at the
		/// end does it once.
		/// </summary>
		private void BuildRegions()
		{
			RegionsList.Clear ();
			TreeIter ActiveIter = RegionsList.Append();
			RegionsList.SetValue (ActiveIter, 0, "All Regions");
			
			Regions.SetActiveIter(ActiveIter);
			for(int i = 0; i < StandardsData.Regions.Rows.Count; i++)
			{
				TreeIter TmpIter = RegionsList.Append ();
				RegionsList.SetValue(TmpIter, 0, StandardsData.Regions[i].RegionName.ToString());
			}
			Regions.Changed += new EventHandler (RegionChanged);

			FillList();
		}


		/// <summary>
		/// Returns the combo box row for NewRegion, adding the region to both the Regions table and
		/// the combo box when no row has that exact name. A name already listed, "All Regions"
		/// included, is returned without touching the table.
		/// </summary>
		private TreeIter AddRegion(string NewRegion)
		{
			for (int i = 0; i < this.RegionsList.IterNChildren(); i++)
			{
				TreeIter myIter;
				this.RegionsList.IterNthChild (out myIter, i);
				string myRegion = (string)this.RegionsList.GetValue(myIter, 0);
				if (NewRegion == myRegion)
				{
					return myIter;
				}
			}

			// add new row to regions table
			LessonStandards.RegionsRow Region = StandardsData.Regions.NewRegionsRow();
			Region.RegionName = NewRegion;
			StandardsData.Regions.Rows.Add(Region);

			// add new row to regions combobox (must be done in this order...)
			TreeIter myIter2 = this.RegionsList.Append();
			RegionsList.SetValue (myIter2, 0, NewRegion);

			return myIter2;
		}
		
		/// <summary>
		/// Each change of the active region, whether made by the user or by AddDialogResp, rebuilds
		/// the tree.
		/// </summary>
		private void RegionChanged(object sender, EventArgs e)
		{
			FillList();
		}
		
		// ---------------------------------------------------------------------
		
		private void AddClicked(object sender, EventArgs args)
		{
			// Opens the add or edit dialog for a standard. The sender decides the mode: the Add
			// toolbar button or the menu's Add item gives "Add Standard" prefilled from the
			// selection, and any other sender gives "Edit Standard" filled from the selected leaf.
			// Run blocks until the dialog answers; AddDialogResp acts on the answer and destroys
			// the dialog.
			DialogEx AddStandard = new DialogEx("StandardsList");

			AddStandard.Icon = this.Icon;
			AddStandard.Parent = this;
			AddStandard.WindowPosition = Gtk.WindowPosition.CenterOnParent;
			if (sender.Equals(BtnAdd) || sender.Equals(MenuItemAdd))
			{
				AddStandard.Title = "Add Standard";
				AutoFillItem(AddStandard);
			}
			else
			{
				AddStandard.Title = "Edit Standard";
				FillAllItems(AddStandard);
			}

			AddStandard.Response += new ResponseHandler (this.AddDialogResp);
			AddStandard.ShowAll();
			AddStandard.Run();
		}

		/// <summary>
		/// Prefills an add dialog from the selected node. A group node works as well:
		/// GetFirstLowestChild walks to its first leaf, and that standard's fields named by
		/// AutofillEntries are copied, so the new standard can start from the same values.
		/// </summary>
		private void AutoFillItem(DialogEx myDialog)
		{
			TreeIter myIter = GetFirstSelectedIter();
			if (myIter.Equals(default(TreeIter)) == false)
			{
				TreeStore myStore = (TreeStore)Tree.Model;
				TreeIter myIter2 = GetFirstLowestChild(myStore, myIter);
				DataRow myRow = (DataRow)myStore.GetValue(myIter2, myRowStore);
				if (myRow != null)
				{
					for(int i = 0; i < myDialog.AutofillEntries.Length; i++)
					{
						myDialog.AutofillEntries[i].Text = myRow[myDialog.AutofillEntries[i].Name].ToString();
					}
				}
			}

			// The proposed ID is one more than the ID of the last row in table order. For example,
			// a last ID of 41 gives 42; the first standard of an empty list gets 1.
			myDialog.Labels[0].Text = Convert.ToString(StandardsData.Standards.Count == 0 ? 1 : StandardsData.Standards[StandardsData.Standards.Count - 1].StandardID + 1);
		}

		/// <summary>
		/// Follows first children down from Piter until a node has none; for a category node this
		/// is its first standard, and a leaf returns itself.
		/// </summary>
		private TreeIter GetFirstLowestChild(TreeStore myStore, TreeIter Piter)
		{
			if (myStore.IterHasChild(Piter) == true)
			{
				TreeIter myIter;
				myStore.IterNthChild (out myIter, Piter, 0);
				return GetFirstLowestChild (myStore, myIter);
			}
			return Piter;
			
		}
		
		/// <summary>
		/// Copies the selected leaf's fields into every label, entry and text view of the dialog,
		/// matching each widget's Name to a data column; a group node has no DataRow and leaves the
		/// dialog unfilled.
		/// </summary>
		private void FillAllItems(DialogEx myDialog)
		{
			TreeIter myIter = GetFirstSelectedIter();
			if (myIter.Equals(default(TreeIter)) == false)
			{
				TreeStore myStore = (TreeStore)Tree.Model;
				DataRow myRow = (DataRow)myStore.GetValue(myIter, myRowStore);
				if (myRow != null)
				{
					// set all label titles
					for(int i = 0; i < myDialog.Labels.Length; i++)
					{
						myDialog.Labels[i].Text = myRow[myDialog.Labels[i].Name].ToString();
					}

					for(int i = 0; i < myDialog.Entries.Length; i++)
					{
						myDialog.Entries[i].Text = myRow[myDialog.Entries[i].Name].ToString();
					}

					for(int i = 0; i < myDialog.TextViews.Length; i++)
					{
						myDialog.TextViews[i].Buffer.Text = myRow[myDialog.TextViews[i].Name].ToString();
					}
				}
			}
		}
		
		/// <summary>
		/// Applies an accepted add or edit dialog to the data and the tree. A new standard is added
		/// to the table; an edited one has its DataRow updated in place and its leaf removed. The
		/// standard then goes back into the tree when its region is shown, or the combo box
		/// switches to its region, which rebuilds the tree. Any other response only destroys the
		/// dialog.
		/// </summary>
		private void AddDialogResp(object sender, Gtk.ResponseArgs args)
		{
			DialogEx AddStandard = (DialogEx)sender;
			AddStandard.HideAll();

			if(args.ResponseId == Gtk.ResponseType.Ok)  // OK was pressed
			{
                LessonStandards.StandardsRow myStandards;
				
				// The group an edited standard leaves, pruned once the standard is back in the tree.
				TreeIter Top = new TreeIter();
				bool HasParent = false;
				// The mode is read back from the title that AddClicked set.
				if (AddStandard.Title.IndexOf("Add") != -1)
				{
					// add new entry to database
					myStandards = StandardsData.Standards.NewStandardsRow();
					SetRowValues(myStandards, AddStandard);
					StandardsData.Standards.Rows.Add(myStandards);
				}
				else
				{
					// get current row, set its values and remove it (then add it back);
					TreeIter myRowIter =  GetFirstSelectedIter();
					TreeStore myStore = (TreeStore)this.Tree.Model;
					myStandards = (LessonStandards.StandardsRow)myStore.GetValue(myRowIter, myRowStore);
					SetRowValues(myStandards, AddStandard);
					// remove node...
					HasParent = myStore.IterParent(out Top, myRowIter);
					// The parent is recorded before the leaf is removed, since the removed iter
					// can no longer be asked for it.
					myStore.Remove(ref myRowIter);
					myRowIter.Free();
				}


				// check too see if region exists in combobox. If so, select. if not, add to combobox and
				// select, return.
				TreeIter myIter;
				if (Regions.GetActiveIter (out myIter) == true)
				{
					string RegionValue = (string)Regions.Model.GetValue (myIter, 0);
					// The standard's region is the one shown, so it joins the current tree and its
					// new leaf is selected.
					if (RegionValue == myStandards.Region.ToString())
					{
						TreeIter myIter2 = AddRow(myStandards, Tree.Columns[0], 0, NumofParents);
						Tree.Selection.SelectIter (myIter2);
						
					}
					else
					{
						// With all regions shown, the region is registered first so that a new
						// region name reaches the combo box and the Regions table.
						if (RegionValue == "All Regions" | RegionValue == "Choose Region")
						{
							AddRegion (myStandards.Region.ToString());
							TreeIter myIter2 = AddRow(myStandards, Tree.Columns[0], 0, NumofParents);
							Tree.Selection.SelectIter (myIter2);
						}
						else
						{
							// A standard in a region other than the one shown switches the combo
							// box to that region; the Changed handler then rebuilds the tree, so
							// no AddRow is needed here.
							Regions.SetActiveIter (AddRegion(myStandards.Region.ToString()));
						}
					}
				}
				// A tree rebuilt for another region holds no empty groups, and Top is not in it.
				if (HasParent == true && ((TreeStore)this.Tree.Model).IterIsValid(Top) == true)
				{
					// Pruning runs after re-adding: a standard whose groups did not change lands
					// under Top again, so Top has a child and stays; otherwise the emptied chain
					// of groups is removed.
					RemoveEmptyParentIters(Top);
				}
				ShowCount();
			}
			AddStandard.Destroy();
		}
		
		// Handle Delete Button being pressed
		private void DeleteClicked(object sender, EventArgs args)
		{
			// Opens a confirmation dialog filled from the selected leaf; DeleteDialogResp removes
			// the standard on OK.
			DialogEx DeleteStandard = new DialogEx("DeleteStandards");

			DeleteStandard.Title = "Delete Standard";
			FillAllItems(DeleteStandard);
			DeleteStandard.Parent = this;
			DeleteStandard.WindowPosition = Gtk.WindowPosition.Center;
			DeleteStandard.Response += new ResponseHandler (this.DeleteDialogResp);
			DeleteStandard.ShowAll();
			DeleteStandard.Run();
		}

		private void DeleteDialogResp(object sender, Gtk.ResponseArgs args)
		{
			DialogEx DeleteStandard = (DialogEx)sender;
			DeleteStandard.HideAll();
			
			if(args.ResponseId == Gtk.ResponseType.Ok)  // OK was pressed
			{
                LessonStandards.StandardsRow myStandards;
				TreeIter Top;
				TreeIter myRowTopIter = GetFirstSelectedIter();
				if (myRowTopIter.Equals(default(TreeIter)) == false)
				{
					TreeStore myStore = (TreeStore)this.Tree.Model;
					myStandards = (LessonStandards.StandardsRow)myStore.GetValue(myRowTopIter, myRowStore);
					SetRowValues(myStandards, DeleteStandard);

					// The leaf is removed first and its emptied groups pruned upward, then the
					// DataRow itself is deleted from the table.
					if (myStore.IterParent (out Top, myRowTopIter) == true)
					{
						myStore.Remove(ref myRowTopIter);
						RemoveEmptyParentIters(Top);
					}
					else
					{
						myStore.Remove(ref myRowTopIter);
					}
					myStandards.Delete();
					ShowCount();
				}
			}
			DeleteStandard.Destroy();
		}

		/// <summary>
		/// Removes iter and walks up through its ancestors while each is left with no children. For
		/// example, deleting the only standard in a category removes that category node, then its
		/// level if that is now empty, and so on up to the top.
		/// </summary>
		private void RemoveEmptyParentIters(TreeIter iter)
		{
			// check the tree to see if there are any children
			TreeStore myStore = (TreeStore)this.Tree.Model;
			// A node that still has children ends the walk, which also keeps any group that
			// regained a child.
			if (myStore.IterHasChild(iter) == true)
			{
				return;
			}
			
			// else -  remove the parent and recusively check parent's parents!
			TreeIter Top;
			// The parent is fetched before Remove, which invalidates iter.
			bool HasParent = myStore.IterParent(out Top, iter);
			myStore.Remove(ref iter);
			iter.Free();
			
			if (HasParent == true)
			{
				RemoveEmptyParentIters(Top);
			}
		}

		// this should always return one item...
		private TreeIter GetFirstSelectedIter()
		{
			// Returns the first selected row's iter, or a default TreeIter when nothing is
			// selected, and callers test for that default value; with multiple selection only the
			// first path counts.
			TreeIter myIter = new TreeIter();
			TreePath[] mySel = Tree.Selection.GetSelectedRows();

			TreeStore myStore = (TreeStore)Tree.Model;

			if (mySel.Length > 0)
			{
				myStore.GetIterFromString (out myIter, mySel[0].ToString());
			}

			return myIter;
		}
		
		/// <summary>
		/// Copies each dialog widget's value into the DataRow column named by that widget's Name:
		/// label and entry text, and the full text of each text view buffer.
		/// </summary>
		public void SetRowValues(DataRow myRow, DialogEx myDialog)
		{
			for(int i = 0; i < myDialog.Labels.Length; i++)
			{
				myRow[myDialog.Labels[i].Name] = myDialog.Labels[i].Text;
			
			}

			for(int i = 0; i < myDialog.Entries.Length; i++)
			{
				myRow[myDialog.Entries[i].Name] = myDialog.Entries[i].Text;
			}

			for(int i = 0; i < myDialog.TextViews.Length; i++)
			{
				myRow[myDialog.TextViews[i].Name] = myDialog.TextViews[i].Buffer.Text;
			}
		}

		/* Respond to a right button click on the icon list */
		private void NewPopupMenu(Gdk.EventButton ev)
		{
			Console.WriteLine("Popup Menu!");

			// A fresh menu is built on each call: Add always, Edit and Delete only when the first
			// selected row is a standard, then a separator, Import and Export.
			Gtk.Menu popupMenu = new Menu ();
			Gtk.AccelGroup myGroup = new Gtk.AccelGroup ();
			// MenuItemAdd is kept in a field so AddClicked can recognise it; the Edit item below
			// is not stored, so it opens the edit mode.
			MenuItemAdd = new Gtk.ImageMenuItem(Gtk.Stock.Add, myGroup);
			MenuItemAdd.Activated += new EventHandler(AddClicked);
			popupMenu.Append (MenuItemAdd);

			Gtk.ImageMenuItem myItem;
			TreeIter myIter = GetFirstSelectedIter();
			if (myIter.Equals(default(TreeIter)) == false)
			{
				TreeStore myStore = (TreeStore)Tree.Model;
				DataRow myRow = (DataRow)myStore.GetValue(myIter, myRowStore);

				if (myRow != null)
				{
					myItem = new ImageMenuItem("Edit");
					myItem.Image = new Image(Stock.Convert, IconSize.SmallToolbar);
					myItem.Activated += new EventHandler(AddClicked);
					popupMenu.Append (myItem);
					myItem = new ImageMenuItem(Gtk.Stock.Delete, myGroup);
					myItem.Activated += new EventHandler(DeleteClicked);
					popupMenu.Append (myItem);
				}
			}

			popupMenu.Append (new SeparatorMenuItem ());

			myItem = new ImageMenuItem("Import");
			myItem.Image = new Image(Stock.Open, IconSize.SmallToolbar);
			myItem.Activated += new EventHandler(ImportClicked);
			popupMenu.Append (myItem);

			myItem = new ImageMenuItem("Export");
			myItem.Image = new Image(Stock.SaveAs, IconSize.SmallToolbar);
			myItem.Activated += new EventHandler(ExportClicked);
			popupMenu.Append (myItem);

			popupMenu.ShowAll();
			// A null event, from the keyboard popup signal, passes 0 for both the button and the
			// time.
			popupMenu.Popup(null, null, null, IntPtr.Zero, ((ev == null) ? 0 : ev.Button), ((ev == null) ? 0 : ev.Time));
			popupMenu = null;           
		}
		
		private void OnTreeViewButtonPressEvent (object o, ButtonReleaseEventArgs args)
		{
			Console.WriteLine ("Pressed button {0}", args.Event.Button);
			// Only the right button (3) opens the menu; other button releases are ignored.
			if (args.Event.Button != 3) 
			{
				return;
			}
			NewPopupMenu (args.Event);
		}
		
		private void PopupMenuCb (object o, PopupMenuArgs args)
		{
			Console.WriteLine ("Popup Menu Called!");
			this.NewPopupMenu (null);
		}
		
		/// <summary>
		/// Only writes the clicked column's title to the console.
		/// </summary>
		private void ColumnClickedCb (object sender, EventArgs e)
		{
			TreeViewColumn myCol = (TreeViewColumn)sender;
			Console.WriteLine (myCol.Title + " Column Clicked!");
		}

		#region ImportClicked
		/// <summary>
		/// Lets the user pick a file to import, filtered to .lps, .txt or any file; Run blocks
		/// until the chooser answers, and ImportResponse handles that answer.
		/// </summary>
		private void ImportClicked(object sender, EventArgs args)
		{
			FileChooserDialog chooser = new FileChooserDialog (
				"Choose Lesson Plan File",
				this,
				FileChooserAction.Open,
				ButtonsType.Ok);

			FileFilter LessonplansList = new FileFilter();
			LessonplansList.Name = "Lesson Plan Standards";
			LessonplansList.AddPattern("*.lps");
			chooser.AddFilter(LessonplansList);

			FileFilter TextList = new FileFilter();
			TextList.Name = "Text";
			TextList.AddPattern("*.txt");
			chooser.AddFilter(TextList);

			FileFilter AllList = new FileFilter();
			AllList.Name = "All files";
			AllList.AddPattern("*");
			chooser.AddFilter(AllList);
			
			// Add the buttons, /response types to the open dialog for the user to select just one...
			chooser.AddButton("Cancel", ResponseType.Cancel);
			chooser.AddButton("OK", ResponseType.Ok);
			
			chooser.Response += new ResponseHandler(this.ImportResponse);
			chooser.ShowAll ();
			chooser.Run();
		}
		
		/// <summary>
		/// The same chooser in save mode; in ExportFile the selected filter, not the typed
		/// extension, decides what is written.
		/// </summary>
		private void ExportClicked(object sender, EventArgs args)
		{
			FileChooserDialog chooser = new FileChooserDialog (
				"Choose Lesson Plan File",
				this,
				FileChooserAction.Save,
				ButtonsType.Ok);
			
			FileFilter LessonplansList = new FileFilter();
			LessonplansList.Name = "Lesson Plan Standards";
			LessonplansList.AddPattern("*.lps");
			chooser.AddFilter(LessonplansList);

			FileFilter TextList = new FileFilter();
			TextList.Name = "Text";
			TextList.AddPattern("*.txt");
			chooser.AddFilter(TextList);
			
			FileFilter AllList = new FileFilter();
			AllList.Name = "All files";
			AllList.AddPattern("*");
			chooser.AddFilter(AllList);
			
			// Add the buttons, /response types to the open dialog for the user to select just one...
			chooser.AddButton("Cancel", ResponseType.Cancel);
			chooser.AddButton("OK", ResponseType.Ok);
			
			chooser.Response += new ResponseHandler(this.ExportResponse);
			chooser.ShowAll ();
			chooser.Run();
		}

		private void ExportResponse(object sender, Gtk.ResponseArgs args)
		{
			FileChooserDialog myFCD = (FileChooserDialog)sender;
			myFCD.Hide();

			if (args.ResponseId == Gtk.ResponseType.Ok)  // OK was pressed, -6 = CANCEL and -5 = OK
			{
				// handle Export 
				ExportFile(myFCD.Filename, myFCD.Filter);
			}
			
			myFCD.Destroy();
		}

		/// <summary>
		/// Writes the whole data set as XML when any filter other than "Text" is selected, forcing
		/// the .lps extension, so "plan.txt" saved under "All files" becomes "plan.lps". The "Text"
		/// filter writes nothing.
		/// </summary>
		private void ExportFile(string FileName, FileFilter Filter)
		{
			string Extension = System.IO.Path.GetExtension(FileName);
			
			switch (Filter.Name)
			{
				case "Text":
					break;
				default:
					FileName = System.IO.Path.ChangeExtension(FileName, ".lps");
					// write xml file
					StandardsData.WriteXml(FileName);
					break;
			}
		}

		private void ImportResponse(object sender, Gtk.ResponseArgs args)
		{
			FileChooserDialog myFCD = (FileChooserDialog)sender;
			myFCD.Hide();
			
			if (args.ResponseId == Gtk.ResponseType.Ok)  // OK was pressed, -6 = CANCEL and -5 = OK
			{
				// handle Import 
				if (myFCD.Filename != "")
				{
					// Import runs only for a non-empty name of a file that exists.
					if (File.Exists(myFCD.Filename) == true)
					{
						ImportFile(myFCD.Filename);
					}
				}
			}
			
			myFCD.Destroy();
		}

		#region ImportFile
		/// <summary>
		/// Imports standards from an XML file into this data set while a progress bar shows in the
		/// dialog. Regions are added first, then each standard through AddStandardRow, which skips
		/// duplicates and assigns new IDs. Files ending in .txt are not read; any exception stops
		/// the import, is logged to the console, and leaves the rows already added in place.
		/// </summary>
		private void ImportFile(string FileName)
		{
			HBox myHBox = new HBox ();
			Gtk.Label myLabel = new Label ("Importing from File..." + FileName);
			myLabel.SetPadding (10, 5);
			myLabel.Xalign = 0.0f;

			Gtk.EventBox myFrame = new Gtk.EventBox();
			myFrame.BorderWidth = 5;
			
			Gtk.ProgressBar myProgBar = new ProgressBar();
			myProgBar.WidthRequest = 150;

			myFrame.Add (myProgBar);
			myHBox.Add (myFrame);
			myHBox.Add (myLabel);
			myHBox.SetChildPacking(myFrame, false, false, 2, Gtk.PackType.Start);
			
			// The progress row is packed into the dialog's own box below the tree and destroyed
			// again when the import ends.
			this.VBox.Add (myHBox);
			this.VBox.SetChildPacking(myHBox, false, false, 2, Gtk.PackType.Start);

			this.VBox.ShowAll ();
			// Running pending events lets the progress row appear before the import starts.
			DoEvents();
			
			try
			{
				string Extension = System.IO.Path.GetExtension(FileName);

				switch (Extension)
				{
					case ".txt":
						break;
					default:
						// read xml file
						LessonStandards MyImportStandards = new LessonStandards();
						// The file is read into a separate data set so its rows can be merged one
						// by one under new IDs.
						MyImportStandards.ReadXml(FileName);

						myLabel.Text = "Adding...Regions";
						
						// roll through first to add regions...
						for (int i = 0; i < MyImportStandards.Regions.Count; i++)
						{
							// The fraction climbs to 1: with 4 regions it reads 0.25, 0.5, 0.75
							// and 1.0.
							myProgBar.Fraction = ((double)(i+1) / MyImportStandards.Regions.Count);
							AddRegion(MyImportStandards.Regions[i].RegionName);
							DoEvents();
						}
						
						myLabel.Text = "Adding...Standards";
						
						// roll through again to add standards (instead of combining them together)
						for (int i = 0; i < MyImportStandards.Standards.Count; i++)
						{
							myProgBar.Fraction = ((double)(i+1) / MyImportStandards.Standards.Count);
							AddStandardRow(MyImportStandards.Standards[i]);
							DoEvents();
						}

						break;
				}
			}
			catch
			{
				Console.WriteLine ("Error Importing File");
			}
			// The progress row is destroyed whether the import succeeded or not, and the count is
			// refreshed.
			myHBox.Destroy();
			ShowCount();
		}
		#endregion
		
		/// <summary>
		/// Adds an imported standard unless an equal one exists, and returns the row used. Two rows
		/// are equal when every column but the first matches, so the ID in column 0 is ignored; on
		/// a match the imported row itself is returned and nothing is added. Columns are copied by
		/// index, which works because both tables have the LessonStandards column order.
		/// </summary>
		private LessonStandards.StandardsRow AddStandardRow(LessonStandards.StandardsRow NewRow)
		{
			// check to see if this already exists...
			
			for (int i = 0; i < this.StandardsData.Standards.Rows.Count; i++)
			{
				bool isEqual = true;
				// for each field, skipping standardID
				for (int j = 1; j < this.StandardsData.Standards.Columns.Count; j++)
				{
					if (this.StandardsData.Standards[i].ItemArray[j].Equals(NewRow[j]) == false)
					{
						isEqual = false;
						break;
					}
				}
				// if we got through all fields skipping ID and all fields are equal, we have an already here Standard! 
				if (isEqual == true)
				{
					return NewRow;
				}
			}
			
			LessonStandards.StandardsRow myRow = this.StandardsData.Standards.NewStandardsRow();

			// Imported rows get a new ID of last ID + 1 (1 in an empty list), and their own IDs are
			// ignored, as in AutoFillItem.
			myRow.StandardID = this.StandardsData.Standards.Count == 0 ? 1 : this.StandardsData.Standards[(this.StandardsData.Standards.Count-1)].StandardID + 1;
			for(int i = 1; i < this.StandardsData.Standards.Columns.Count; i++)
			{
				myRow[i] = NewRow[i];
			}

			this.StandardsData.Standards.Rows.Add(myRow);
			// The new standard goes into the current tree layout with NumofParents levels, and its
			// leaf is created as in FillList.
			AddRow(myRow, Tree.Columns[0], 0, NumofParents);

			return myRow;
		}

		#region DoEvents
		/// <summary>
		/// Temporarily forces the main loop to update
		/// </summary>
		public void DoEvents()
		{
			// Runs every pending main-loop event before returning, so repaints and any user input
			// queued meanwhile are handled inside this call.
			while (Gtk.Application.EventsPending()) 
			{
				Gtk.Application.RunIteration ();
			}
		}
		#endregion
		#region SetLabelSize
		private void SetLabelSize (Gtk.Label ChangeLabel, string TextSize) 
		{
			// The label text goes into Pango markup as it is, bold inside a span of the given
			// size; with "large" the title becomes bold, large text.
			ChangeLabel.Markup = "<b><span size='" + TextSize + "'>" + ChangeLabel.Text + "</span></b>";
		}
		#endregion
	#endregion

	}
}
