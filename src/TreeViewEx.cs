/*
 * Presents the rows of one DataTable in a GTK tree under a coloured title toolbar with Add, Edit,
 * Open and Delete buttons. Each tree node keeps the DataRow it shows in a hidden store column, and
 * the add, edit, delete and cell-edit handlers write changes back through that row. FillList sets
 * the shared grouping state (parent row, group column, SubCategory), and AddSingleIterRow reads it
 * later, so rows added through dialogs land in the same layout. SetupList must run before any row
 * is added, because it creates the TreeStore and fixes the hidden column's index.
 */
using System;
using System.Data;
using System.Diagnostics;
using System.Xml.Serialization; 

using Gtk;

namespace LessonPlanGtk
{
	public class TreeViewEx : VBox
	{
		/// <summary>
		/// When this is empty, rows are listed flat. Otherwise each row goes under a header node
		/// named by its value in this column.
		/// </summary>
		internal string myParentColumn = "";
		internal bool mySubCategory = false;
		internal DataTable myTable = new DataTable();
		/// <summary>
		/// When set, the list shows only this row's children, and new rows are linked to it as
		/// their parent.
		/// </summary>
		internal DataRow myParentRow = null;
		internal ImageMenuItem MenuItemAdd;
		internal TreeView List = new TreeView();
		/// <summary>
		/// Store index of the hidden DataRow column, 2 × the number of view columns. With 3 columns
		/// this is 6.
		/// </summary>
		internal int myRowStore = 0;
		internal Label myLabel = new Label();
		internal Arrow Arrow = new Arrow(ArrowType.Up, Gtk.ShadowType.In);
		internal ToolButton BtnAdd = new ToolButton(Gtk.Stock.Add);
		internal ToolButton BtnEdit = new ToolButton(new Image(Gtk.Stock.Convert,Gtk.IconSize.SmallToolbar),"Edit");
		internal ToolButton BtnOpen = new ToolButton(Gtk.Stock.Open);
		internal ToolButton BtnDelete = new ToolButton(Gtk.Stock.Delete);
		
		/// <summary>
		/// Builds the title toolbar and the scrolled tree, then calls SetupList, so the store
		/// exists before any caller fills it.
		/// </summary>
		public TreeViewEx(string Title,Gdk.Color Color,DataTable table, DataColumn[] myColumns,bool HeadersVisible, Image Icon)
		{
		
			myTable = table;
			myLabel.Text = Title;
			myLabel.Xpad = 7;
			myLabel.Xalign = 0;
			myLabel.WidthRequest = 200;
			SetLabelSize(myLabel, "large");
	
			Toolbar myListToolbar = new Toolbar();
			Button myListLabel = new Button();
			HBox myLabelBox = new HBox();
			if (Icon!=null){
				myLabelBox.Add(Icon);
			}
			myLabelBox.Add(myLabel);
			myLabelBox.Add(Arrow);
			
			myListLabel.Add(myLabelBox);
			myListLabel.Clicked += new EventHandler(LabelClicked);
			ToolItem myToolItemLabel = new ToolItem();
			myToolItemLabel.Add(myListLabel);
			Tooltips myTooltips = new Tooltips();
			myToolItemLabel.SetTooltip(myTooltips, Title, "");
			BtnAdd.SetTooltip(myTooltips, "Add Item","");
			BtnEdit.SetTooltip(myTooltips,"Edit Item","");
			BtnOpen.SetTooltip(myTooltips, "Open Item","");
			BtnDelete.SetTooltip(myTooltips, "Delete Item","");
			
			//Set the color for the toolbar
			myListToolbar.ModifyBg(StateType.Normal, Color);
			
			myListToolbar.Add(myToolItemLabel);
			myListToolbar.Add(BtnAdd);
			myListToolbar.Add(BtnEdit);
			// The Open button is added only when the table has a FileName column, since
			// BtnOpen_Clicked reads that column.
			for (int i=0;i<myTable.Columns.Count;i++){
				if (myTable.Columns[i].ColumnName=="FileName"){
					myListToolbar.Add(BtnOpen);
					BtnOpen.Clicked += new EventHandler(BtnOpen_Clicked);
					break;
				}	
			}
			myListToolbar.Add(BtnDelete);
			
			myListToolbar.ToolbarStyle = ToolbarStyle.Icons;
			myListToolbar.Tooltips = true;
			myListToolbar.IconSize = IconSize.SmallToolbar;
			BtnEdit.State  = StateType.Insensitive;
			BtnOpen.State  = StateType.Insensitive;
			
			
			List.HeadersVisible = HeadersVisible;   
			List.Selection.Changed += new EventHandler(SelectionChanged);
			SetupList(myColumns);
			
			ScrolledWindow myScroll = new ScrolledWindow();
			myScroll.Add(List);
			
			Add(myListToolbar);
			Add(myScroll);
			
			// The toolbar keeps its natural height, and the scrolled list takes the rest of the
			// box.
			SetChildPacking(myListToolbar, false, false, 0, PackType.Start);

			// Edit shares the Add handler. BtnAdd_Clicked tells them apart by the sender.
			BtnAdd.Clicked += new EventHandler(BtnAdd_Clicked);
			BtnEdit.Clicked += new EventHandler(BtnAdd_Clicked);
			BtnDelete.Clicked += new EventHandler(BtnDelete_Clicked);
			List.RowActivated += new RowActivatedHandler(RowClicked);
			List.Selection.Changed += new EventHandler(SelectionChanged);
			ShowAll();
		}
	
		public TreeViewEx(){
		}
		
		private void SetLabelSize(Label ChangeLabel, string TextSize)
		{
			// The label text is placed inside Pango markup, which draws the title bold at the
			// given span size.
			ChangeLabel.Markup = "<b><span size='" + TextSize + "'>" + ChangeLabel.Text + "</span></b>";
		}
	
		/// <summary>
		/// Clicking the title flips the arrow and clicks column 0's header, which toggles sorting
		/// on that column's text (store column 1). The arrow is not read back from the sort order.
		/// </summary>
		private void LabelClicked(object sender, EventArgs e)
		{
			//Sorts the list	
			//Checks to see what direction the Arrow is pointing
			if (Arrow.ArrowType==ArrowType.Up){
				//If up, then change to down
				Arrow.ArrowType = ArrowType.Down; 
			}else{
				//Otherwise change to up
				Arrow.ArrowType = ArrowType.Up;
			}
			
			//Make arrow visible
			Arrow.Visible = true;
			//Send the click command to column 1 so that the list is sorted
			List.Columns[0].Click();
		}
		
		/// <summary>
		/// Stacks a stock icon over a text label in a plain button, adds the button to the toolbar,
		/// and returns it so the caller can attach handlers.
		/// </summary>
		private Button SetToolbarButton(string Label, string stock_id, Toolbar SetToolbar, IconSize IconSize1)			
		{
			Button btnClose = new Button();
			
			VBox vBox = new VBox();
			Image myImage = new Image(stock_id, IconSize1);
			
			Gtk.Label myLabel = new Label(Label);
			
			vBox.Add(myImage);
			vBox.Add(myLabel);
			
			btnClose.Add(vBox);
		
			SetToolbar.Add(btnClose);
			
			return btnClose;
		}
		
		public void Load()
		{
		
		}
		
		/// <summary>
		/// The Standards picker is used only for Add on a list titled "Standards". Every other case
		/// opens a DialogEx whose title begins with "Add" or "Edit", and AddDialogResp relies on
		/// that prefix.
		/// </summary>
		private void BtnAdd_Clicked(object sender, EventArgs e)
		{
			if (myLabel.Text == "Standards" && sender.Equals(BtnAdd)){
				StandardsForm myForm = new StandardsForm(true);
				myForm.Response += new ResponseHandler(StandardsResp);
				myForm.Run();
			}else{
				DialogEx myDialog = new DialogEx(myLabel.Text);
				//Change the title of the dialog
				if (sender.Equals(BtnAdd)){
					myDialog.Title = "Add " + myDialog.Title;
					AutoFillItem(myDialog);
				}else{
					myDialog.Title = "Edit " + myDialog.Title;
					EditFillItem(myDialog);
				}
				myDialog.Response += new ResponseHandler(AddDialogResp);
				myDialog.ShowAll();
				myDialog.Run();
			}	
		}
		
		/// <summary>
		/// Only the Close response copies picks. Each selected standard becomes a new row of this
		/// table, linked to myParentRow when there is one. In Multiple selection mode every added
		/// row stays selected.
		/// </summary>
		private void StandardsResp(object sender, ResponseArgs args)
		{
			StandardsForm myForm = (StandardsForm)sender;
			DataRow myRow;
			LessonStandards.StandardsRow myStandardsRow;
			TreeIter myIter;
			
			
			if (args.ResponseId == Gtk.ResponseType.Close){
				for (int i = 0; i < myForm.SelectedRows.Count; i++){
					myRow = myTable.NewRow();
					myStandardsRow = (LessonStandards.StandardsRow)myForm.SelectedRows[i];
					
					// Column 0 of the Standards table is skipped. Columns from index 1 on are
					// copied by name, so this table needs columns with the same names.
					for (int j = 1; j < myForm.StandardsData.Standards.Columns.Count; j++){
						myRow[myForm.StandardsData.Standards.Columns[j].ColumnName] = myStandardsRow[j];
					}
					
					myTable.Rows.Add(myRow);
					
					if (myParentRow!=null){
						myRow.SetParentRow(myParentRow);
					}
					
					myIter = AddSingleIterRow(myRow);
					
					List.Selection.SelectIter(myIter);
					
				}
			}
			
			myForm.Destroy();
			
		}
		
		/// <summary>
		/// Prefills the Add dialog's autofill fields from the first leaf under the selection.
		/// Selecting a group header (which has no DataRow) still copies values from its first
		/// child.
		/// </summary>
		private void AutoFillItem(DialogEx myDialog)
		{
			TreeIter myIter = GetFirstSelectedIter();
			if (!myIter.Equals(new TreeIter())){
				
				TreeStore myStore = (TreeStore)List.Model;

				TreeIter LowestChild = GetFirstLowestChild(myStore, myIter);
				DataRow myRow = (DataRow)myStore.GetValue(LowestChild, myRowStore);
				
				for (int i=0 ; i<myDialog.AutofillEntries.Length; i++){
					myDialog.AutofillEntries[i].Text = myRow[myDialog.AutofillEntries[i].Name].ToString();
				}
				
				for (int i=0; i<myDialog.AutofillTextViews.Length; i++){
					myDialog.AutofillTextViews[i].Buffer.Text = myRow[myDialog.AutofillTextViews[i].Name].ToString();
				}
				
				for (int i=0; i<myDialog.AutofillComboBoxEntryExs.Length; i++){
					myDialog.AutofillComboBoxEntryExs[i].myEntry.Text = myRow[myDialog.AutofillComboBoxEntryExs[i].Name].ToString();
				}
			}
		}
		
		/// <summary>
		/// Follows the first child down until a node has no children. For header → row, it returns
		/// the row's iter, and a leaf returns itself.
		/// </summary>
		private TreeIter GetFirstLowestChild(TreeStore myStore, TreeIter Piter){
			if (myStore.IterHasChild(Piter)){
				TreeIter mIter;
				
				myStore.IterNthChild(out mIter, Piter, 0);
				
				return GetFirstLowestChild(myStore, mIter);
				
			}else{
				return Piter;
			}
		}
		
		/// <summary>
		/// Copies the selected node's DataRow into the dialog's fields by matching each widget's
		/// Name to a column name. With nothing selected, the fields stay as the dialog built them.
		/// </summary>
		private void EditFillItem(DialogEx myDialog){
			TreeIter myIter = GetFirstSelectedIter();
			if (!myIter.Equals(new TreeIter())){
				TreeStore myStore = (TreeStore)List.Model;
				DataRow myRow = (DataRow)myStore.GetValue(myIter, myRowStore);
				
				for (int i=0 ; i<myDialog.Entries.Length; i++){
					myDialog.Entries[i].Text = myRow[myDialog.Entries[i].Name].ToString();
				}
				
				for (int i=0; i<myDialog.TextViews.Length; i++){
					myDialog.TextViews[i].Buffer.Text = myRow[myDialog.TextViews[i].Name].ToString();
				}
				
				for (int i=0; i<myDialog.TextViewExs.Length; i++){
					myDialog.TextViewExs[i].TextView.Buffer.Text = myRow[myDialog.TextViewExs[i].Name].ToString();
				}
				
				// The combo boxes get the row's text without being bound to it, so Cancel leaves the
				// row as it was and OK stores them through SetRowValues.
				for (int i=0; i< myDialog.ComboBoxEntryExs.Length; i++){
					myDialog.ComboBoxEntryExs[i].myEntry.Text = myRow[myDialog.ComboBoxEntryExs[i].Name].ToString();
				}

			}
		}
		
		/// <summary>
		/// On OK, the dialog's title prefix picks the path. Add makes a new DataRow and appends it
		/// to the tree, while Edit rewrites the selected row. Any other response only destroys the
		/// dialog.
		/// </summary>
		private void AddDialogResp(object sender, ResponseArgs args)
		{
			DialogEx myDialog = (DialogEx)sender;
			myDialog.HideAll();
			

			if (args.ResponseId == Gtk.ResponseType.Ok){
				
				// "Add" anywhere in the title takes this branch, so for Edit titles the list's own
				// title must not contain it.
				if (myDialog.Title.IndexOf("Add") != -1){
					//Create a new row, fill it and add it
					DataRow myRow = myTable.NewRow();
					
					SetRowValues(myRow, myDialog);
						
					myTable.Rows.Add(myRow);
					
					if (myParentRow!=null){
						myRow.SetParentRow(myParentRow);
					}
					
					TreeIter myIter = AddSingleIterRow(myRow);
					
					List.Selection.SelectIter(myIter);			
				}else{
					TreeIter myIter = GetFirstSelectedIter();
					TreeStore myStore = (TreeStore)List.Model;
					DataRow myRow = (DataRow)myStore.GetValue(myIter, myRowStore);
					
					SetRowValues(myRow, myDialog);
					
					// An edited row is removed and appended again, so it moves into the right
					// group if the grouping value changed; a group it leaves empty is removed.
					TreeIter myParentIter;
					bool myParentIter_sucessfull = myStore.IterParent(out myParentIter, myIter);
					myStore.Remove(ref myIter);
					myIter.Free();
					TreeIter newIter = AddSingleIterRow(myRow);
					if (myParentIter_sucessfull){
						RemoveEmptyParentIters(myParentIter);
					}
					
					List.Selection.SelectIter(newIter);	
				}
					
			}
			
			myDialog.Destroy();			
		}
		
		/// <summary>
		/// Writes each dialog widget's current text into the row column that has the same Name. A
		/// widget name missing from the table makes the DataRow indexer throw.
		/// </summary>
		public void SetRowValues(DataRow myRow, DialogEx myDialog){
				for (int i=0 ; i<myDialog.Entries.Length; i++){
						myRow[myDialog.Entries[i].Name] = myDialog.Entries[i].Text;
				}
					
				for (int i=0; i<myDialog.TextViews.Length; i++){
						myRow[myDialog.TextViews[i].Name] = myDialog.TextViews[i].Buffer.Text;
				}
				
				for (int i=0; i<myDialog.TextViewExs.Length; i++){
						myRow[myDialog.TextViewExs[i].Name] = myDialog.TextViewExs[i].TextView.Buffer.Text;
				}
				
				for (int i=0; i<myDialog.ComboBoxEntryExs.Length; i++){
					myRow[myDialog.ComboBoxEntryExs[i].Name] = myDialog.ComboBoxEntryExs[i].myEntry.Text;
				}


		}
		
		/// <summary>
		/// Places a row using the layout FillList stored. With a parent row, the grouping column is
		/// still written into child nodes. Without one, AddRow leaves that column blank, because
		/// the group header already shows it.
		/// </summary>
		public TreeIter AddSingleIterRow (DataRow Row){
			if (myParentRow!=null){
				if (myParentColumn==""){
					return AddRow(Row);
				}else{
					return AddRow(Row, myParentColumn, mySubCategory, false);
				}
			}else{
				if (myParentColumn==""){
					return AddRow(Row);
				}else{
					return AddRow(Row, myParentColumn, mySubCategory, true);
				}
			}
		}
		
		/// <summary>
		/// Shows the selected row's values in a confirmation dialog. DeleteDialogResp then does the
		/// removal.
		/// </summary>
		private void BtnDelete_Clicked(object sender, EventArgs e)
		{
			DialogEx myDialog = new DialogEx("Delete" + myLabel.Text);
			myDialog.Title = "Delete " + myLabel.Text;
			
			//Fill the new Dialog
			EditFillItem(myDialog);
			myDialog.Parent = this;
			myDialog.WindowPosition = WindowPosition.Center;
			myDialog.Response += new ResponseHandler(DeleteDialogResp);
			myDialog.ShowAll();
			myDialog.Run();
		}
	
		/// <summary>
		/// On OK, removes the first selected node, prunes group headers left empty, and then
		/// deletes its DataRow.
		/// </summary>
		private void DeleteDialogResp(object sender, ResponseArgs args)
		{
			DialogEx myDialog = (DialogEx)sender;
			myDialog.HideAll();
			
			if (args.ResponseId == Gtk.ResponseType.Ok){
				
				//Get the first selected row
				TreeIter myIter = GetFirstSelectedIter();
				
				TreeStore myStore = (TreeStore)List.Model;
				// The DataRow and the parent iter are read before Remove, because the iter no
				// longer points at the node afterwards.
				DataRow myRow = (DataRow)myStore.GetValue(myIter, myRowStore);
				
				//Get the parent's iter
				TreeIter myParentIter;
				bool myParentIter_sucessfull = myStore.IterParent(out myParentIter, myIter);
				
				//Delete iter and empty folders
				myStore.Remove(ref myIter);
				if (myParentIter_sucessfull){
					RemoveEmptyParentIters(myParentIter);
				}

				
				//Delete row
				myRow.Delete();
			}
			myDialog.Destroy();

				
		}
		
		/// <summary>
		/// Climbs from a node toward the root and removes each ancestor that has no children left.
		/// It stops at the first one that still has a child.
		/// </summary>
		private void RemoveEmptyParentIters(TreeIter iter){
			TreeStore myStore = (TreeStore)List.Model;
			if (!myStore.IterHasChild(iter)){
				//Get the parent
				TreeIter myParentIter;
				bool myParentIter_sucessfull = myStore.IterParent(out myParentIter, iter);
				myStore.Remove(ref iter);
				iter.Free();
				
				//If the parent iter is successful, then remove if possible
				if (myParentIter_sucessfull){
					RemoveEmptyParentIters(myParentIter);
				}	
			}
		}
		
	
		/// <summary>
		/// Lays the store out as pairs per view column: an even editable flag, then an odd text
		/// column, with the DataRow last. For 3 columns the store has 7 columns: 0/1, 2/3, 4/5 and
		/// a DataRow at 6.
		/// </summary>
		private void SetupList (DataColumn[] myColumns)
		{
			//create list store
			Type[] ColumnTypes = new Type[myColumns.Length*2 + 1];
			for (int i = 0; i < myColumns.Length; i++){
				ColumnTypes[i*2] = typeof (bool);
				ColumnTypes[i*2 + 1] = typeof (string);
			}
			
			// Any earlier store is cleared and replaced, so rows must be refilled after this call.
			myRowStore = myColumns.Length*2;
			
			ColumnTypes[myRowStore]=typeof(DataRow);

			
			TreeStore myStore = (TreeStore)List.Model;
			if (!(myStore == null)){
				myStore.Clear();
			}
			
			myStore = new TreeStore(ColumnTypes);
			
			List.Model = myStore;
			
			//set selection mode
			List.Selection.Mode = SelectionMode.Multiple;
			
			//Clear the delete buttons
			BtnEdit.State = StateType.Insensitive;
			BtnDelete.State = StateType.Insensitive;
			BtnOpen.State = StateType.Insensitive;
			
			//Delete existing columns
			while (List.Columns.Length > 0){
				List.Columns[0].Destroy();
				List.RemoveColumn(List.Columns[0]);
			}
			
			//create the columns
			for (int i = 0; i < myColumns.Length; i++){
				List.AppendColumn (MakeCol(myColumns[i].ColumnName, i*2, i*2 + 1));
			}
			
		}
		
		/// <summary>
		/// Binds a column's cell to one store pair. The "editable" attribute reads the bool at
		/// index Editable per row, so a row that stores true there can be edited even though the
		/// renderer default is false.
		/// </summary>
		private TreeViewColumn MakeCol (string Name, int Editable, int Text)
		{
			TreeViewColumn col = new TreeViewColumn ();
			col.Title = Name;
			CellRendererText cell = new CellRendererText ();
			cell.Editable = false;
			cell.Edited += new EditedHandler(CellEdited);
			col.PackStart (cell, true);
			// AddRow stores true in every flag it fills. A group header sets only its label
			// column's flag, so its other cells are left uneditable.
			col.AddAttribute (cell, "editable", Editable);
			col.AddAttribute (cell, "text", Text);
			col.Resizable = true;
			col.Visible = true;
			col.SortColumnId = Text;
			col.Clickable = true;
			col.Clicked += new EventHandler(ColumnClickedCb);

			return col;
		}
		
		/// <summary>
		/// Finds which view column owns the edited renderer. It writes the new text into that
		/// column's odd store slot and then pushes it into the DataRow or rows below the node.
		/// </summary>
		private void CellEdited(object sender, EditedArgs e){
			//Determine which cell was edited
			int myEditedColumn=0;
			bool found = false;
			
			CellRendererText myCellRendererText = (CellRendererText)sender;
			// The view column index found here gives the store text slot. For column 2 that slot
			// is 5.
			for (int i = 0; i < List.Columns.Length && !found; i++){
				for (int j = 0; j < List.Columns[i].CellRenderers.Length; j++){
					if (List.Columns[i].CellRenderers[j].Equals(myCellRendererText)){
						myEditedColumn = i;
						found = true;
						break;
					}
				}			
			}
			
			// The edited row is the one at e.Path, whatever else is selected.
			TreeIter myIter;
			((TreeStore)List.Model).GetIterFromString(out myIter, e.Path);
			if (!myIter.Equals(new TreeIter())){
				
				TreeStore myStore = (TreeStore)List.Model;
				
				// The view column's text sits at store column 2*myEditedColumn+1.
				myStore.SetValue(myIter, myEditedColumn * 2 + 1, e.NewText);
				
				// The column title is used as the DataRow column name, as in AddRow.
				SetDataRowChildren(myIter, List.Columns[myEditedColumn].Title, e.NewText);
			}
				
		}
		
		
		/// <summary>
		/// A leaf node writes the text into its own DataRow. A header node passes the text down to
		/// every child, recursing until it reaches leaves.
		/// </summary>
		private void SetDataRowChildren(TreeIter iter, string ColumnName, string NewText){
			if (List.Model.IterHasChild(iter)){
				for (int i = 0; i < List.Model.IterNChildren(iter); i++){	
					TreeIter childIter;
					List.Model.IterNthChild(out childIter, iter, i);
					SetDataRowChildren(childIter, myParentColumn, NewText);
				}
				
			}else{
				DataRow myRow = (DataRow)List.Model.GetValue(iter, myRowStore);
				myRow[ColumnName] = NewText;
			}
		}
	
		/// <summary>
		/// Clears the tree and records the grouping settings that AddSingleIterRow reads later.
		/// With a parent row it shows that row's children; otherwise it shows every row of the
		/// table.
		/// </summary>
		public void FillList (DataRow Row, string ParentColumn, bool SubCategory)
		{
			TreeStore myStore = (TreeStore)List.Model;
			
			//clear the store
			if (!(myStore == null)){
				myStore.Clear();
			}
			
			myParentRow = Row;
			myParentColumn = ParentColumn;
			mySubCategory = SubCategory;
			
			if (!(Row == null)){
				// Children are taken through the relation named "Lessons_" plus this table's name,
				// so the DataSet must define that relation.
				DataRow[] myChildRows = Row.GetChildRows("Lessons_" + myTable.TableName);
				if (ParentColumn==""){
					for (int i = 0; i < myChildRows.Length; i++){
						AddRow (myChildRows[i]);
					}
				}else{
					for (int i = 0; i < myChildRows.Length; i++){
						AddRow (myChildRows[i], ParentColumn, SubCategory, false);
					}	
				}
				
			}else{
				if (ParentColumn==""){
					for (int i = 0; i < myTable.Rows.Count; i++){					
						AddRow(myTable.Rows[i]);
					}	
				}else{
					for(int i = 0; i < myTable.Rows.Count; i++){					
						AddRow(myTable.Rows[i], ParentColumn, SubCategory, true);
					}	
				}
			}
		}
		
		/// <summary>
		/// Appends a top-level node, filling each view column from the DataRow column of the same
		/// title, and stores the row in the hidden column.
		/// </summary>
		public TreeIter AddRow (DataRow row)
		{
			TreeStore myStore = (TreeStore)List.Model;
			
			TreeIter myIter = myStore.AppendNode ();
			for (int i=0; i <= List.Columns.Length - 1; i++){
				myStore.SetValue (myIter, i*2, true);
				myStore.SetValue (myIter, i*2 + 1, row[List.Columns[i].Title]);
				// Pending GTK events are handled after each cell, so the window keeps redrawing
				// while a large table loads.
				DoEvents();
			}
			
			myStore.SetValue (myIter, myRowStore, row);
			
			return myIter;
		}
		
		/// <summary>
		/// Finds or creates a top-level header for the row's group value, then appends the row
		/// under it. With AddtoParent, the grouping column's cell is left empty in the child.
		/// </summary>
		public TreeIter AddRow (DataRow Row, string ParentColumn, bool SubCategory, bool AddtoParent){
			//Check to see if the Parent Exists
			//if it doesnt, then add it, if it does, then add the child.
			TreeStore myStore = (TreeStore)List.Model;
			int mySortColumnId = 0;
			
			// Without SubCategory the group label goes in view column 0, and with it the label
			// goes in the column titled ParentColumn, whose sort id is its text column i*2 + 1.
			if (SubCategory){
				// This turns the column's sort id back into a view index. A grouping column at
				// view index 2 has text slot 5, so (5 − 1) / 2 = 2, and the label goes in slot 5.
				mySortColumnId = (FindCol(ParentColumn).SortColumnId - 1) / 2;
			}
			// The group's label: its value, or "Miscellaneous" for an empty one. Groups are found
			// and made under this one name.
			string myGroupName = Row[ParentColumn].ToString() == "" ? "Miscellaneous" : Row[ParentColumn].ToString();
			TreeIter parentIter = new TreeIter();
			bool parentFound = false;
			
			for (int i = 0; i < myStore.IterNChildren(); i++){
				TreeIter piter = new TreeIter();
				myStore.IterNthChild(out piter, i);

				// Groups are matched on the text shown, so an empty value joins the "Miscellaneous"
				// group.
				if (myGroupName == myStore.GetValue (piter, mySortColumnId * 2 + 1).ToString()){
					parentIter = piter;
					parentFound = true;
					break;
				}
			}
			
			// The first row with a new group value creates the header. The header has a label and
			// flag only, with no DataRow, and the selection handlers use that to disable Edit and
			// Delete.
			if (!parentFound){
				//create the parent
				parentIter = myStore.AppendNode();
				myStore.SetValue (parentIter, mySortColumnId * 2,true);
				myStore.SetValue (parentIter, mySortColumnId * 2 + 1, myGroupName);
			}
			
			//Adds the remainder files
			TreeIter myIter = myStore.AppendNode (parentIter);
			for (int i=0; i < List.Columns.Length; i++){
				// Other columns are written normally. A DBNull value fails the string column's
				// type.
				if (!(AddtoParent && List.Columns[i].Title == ParentColumn)){
					myStore.SetValue (myIter, i*2, true);
					myStore.SetValue (myIter, i*2 + 1, Row[List.Columns[i].Title]);
				}
				DoEvents();
			}
			
			//Adds the DataRow to the treeStore
			myStore.SetValue (myIter, myRowStore, Row);
			
			return myIter;

		}
		
		//Finds the column with the name entered
		private TreeViewColumn FindCol (string ParentColumn){

			for (int i = 0; i < List.Columns.Length; i++){
				if (List.Columns[i].Title == ParentColumn){
					return List.Columns[i];
				}
			}
			
			// When no title matches, a new unattached column is returned instead of null.
			return new TreeViewColumn();
		}

		/// <summary>
		/// Activating a node (usually by double-click) enables Edit and Delete only when the node
		/// holds a DataRow.
		/// </summary>
		private void RowClicked(object o, RowActivatedArgs args)
		{
			TreeIter myIter = GetFirstSelectedIter();
			
			if (!myIter.Equals(new TreeIter())){
				TreeStore myStore = (TreeStore)List.Model;
				
				DataRow myRow = (DataRow)myStore.GetValue(myIter, myRowStore);
				
				if (myRow == null){
					BtnEdit.State  = StateType.Insensitive;
					BtnDelete.State  = StateType.Insensitive;
				}else{
					BtnEdit.Sensitive = true;
					BtnDelete.Sensitive = true;
				}
			}
		}
		
		/// <summary>
		/// Edit, Delete and Open are enabled only for a selected node that holds a DataRow, and
		/// disabled for headers or an empty selection.
		/// </summary>
		private void SelectionChanged(object o, EventArgs args)
		{
			TreeIter myIter = GetFirstSelectedIter();
			
			if (!myIter.Equals(new TreeIter())){
				TreeStore myStore = (TreeStore)List.Model;
				
				DataRow myRow = (DataRow)myStore.GetValue(myIter, myRowStore);
				
				if (myRow == null){
					BtnEdit.State  = StateType.Insensitive;
					BtnDelete.State  = StateType.Insensitive;
					BtnOpen.State  = StateType.Insensitive;
				}else{
					BtnEdit.Sensitive = true;
					BtnDelete.Sensitive = true;
					BtnOpen.Sensitive = true;
				}
			}else{
				// Nothing is selected, so there is no row to edit, delete or open.
				BtnEdit.State  = StateType.Insensitive;
				BtnDelete.State  = StateType.Insensitive;
				BtnOpen.State  = StateType.Insensitive;
			}
		}
		
		/// <summary>
		/// Builds a new menu on each call. Add is always present, while Edit and Delete are
		/// appended only when the selected node holds a DataRow.
		/// </summary>
		private void NewPopupMenu(Gdk.EventButton ev)
		{
			//create menu
			Console.WriteLine ("Popup Menu!");
			Menu menu = new Menu ();
			AccelGroup accel_group = new AccelGroup ();
			
			//Add Menu
			MenuItemAdd = new ImageMenuItem(Gtk.Stock.Add, accel_group);
			menu.Append(MenuItemAdd);
			ImageMenuItem myMenuItem;
			
			//Check the row and see if there is a Unit or Lesson Item selected to edit or delete
			TreeIter myIter = GetFirstSelectedIter();
			
			if (!myIter.Equals(new TreeIter())){
				TreeStore myStore = (TreeStore)List.Model;
				
				DataRow myRow = (DataRow)myStore.GetValue(myIter, myRowStore);
				
				if (!(myRow == null)){
					//Edit Menu
					myMenuItem = new ImageMenuItem("Edit");
					myMenuItem.Image = new Image(Gtk.Stock.Convert, IconSize.SmallToolbar);
					menu.Append(myMenuItem);
					
					//Delete Menu
					myMenuItem = new ImageMenuItem(Gtk.Stock.Delete, accel_group);
					menu.Append(myMenuItem);
				}
			}

			
			//show menu
			menu.ShowAll();
			
			//show a context menu
			
			menu.Popup(null, 
			           null, 
			           null, 
			           IntPtr.Zero, 
			           (ev == null) ? 0 : ev.Button,
			           (ev == null) ? 0 : ev.Time);
			
			menu = null;
		}
		
		//Treeview Code
		private void OnTreeViewButtonPressEvent (object o, ButtonReleaseEventArgs args)
		{
			Console.WriteLine ("Pressed button {0}", args.Event.Button);
			uint button = args.Event.Button;

			// Only the right mouse button (button 3) opens the menu.
			if (button != 3) {
				return;
			}

			NewPopupMenu(args.Event);
		}
		
		/// <summary>
		/// The keyboard path has no button event, so the menu is shown with button 0 and time 0.
		/// </summary>
		private void PopupMenuCb (object o, PopupMenuArgs args)
		{
			Console.WriteLine ("Popup Menu Called!");
			NewPopupMenu(null);
		}
		
		//Name of column
		private void ColumnClickedCb (object sender, EventArgs e)
		{
			TreeViewColumn myColumn = (TreeViewColumn)sender;
			Console.WriteLine (myColumn.Title + " Column Clicked!");
		}
		
		/// <summary>
		/// Returns the default TreeIter when nothing is selected. Callers compare against new
		/// TreeIter() to detect that case.
		/// </summary>
		private TreeIter  GetFirstSelectedIter ()
		{	
			TreeIter myIter = new TreeIter();
		
			TreePath[] myRows = List.Selection.GetSelectedRows();
			TreeStore myStore = (TreeStore)List.Model;
			
			//Get the path of the first selected value 
			if (myRows.Length > 0){
				// Only the first selected path is used, even when several rows are selected.
				myStore.GetIterFromString(out myIter, myRows[0].ToString());
			}
				
			return myIter;
				
		}
		/// <summary>
		/// Opens the file named in the selected row's FileName column. A header node has no
		/// DataRow, but the Open button is disabled while one is selected.
		/// </summary>
		private void BtnOpen_Clicked(object sender, EventArgs e)
		{
			TreeIter myIter = GetFirstSelectedIter();
			
			if (!myIter.Equals(new TreeIter())){
				TreeStore myStore = (TreeStore)List.Model;
				
				DataRow myRow = (DataRow)myStore.GetValue(myIter, myRowStore);
				
				string myString = myRow["FileName"].ToString();
				
				try{
					Process myProc = new Process();
					// The FileName value is started through the shell, so its associated program
					// opens it, and failures are only written to the console. Mono's shell start
					// does not reach the desktop's opener, so on Unix the file is handed to
					// xdg-open.
					ProcessStartInfo myStartInfo = Environment.OSVersion.Platform == PlatformID.Unix ? new ProcessStartInfo("xdg-open", "\"" + myString + "\"") : new ProcessStartInfo(myString);
					myProc.StartInfo = myStartInfo;
					myProc.Start();
				}catch(Exception e1){
						Console.WriteLine(e1.Message + '\n' + myString);
				}
			}
		}
		
		/// <summary>
		/// Runs GTK main-loop iterations until the queue is empty, so queued redraws and input are
		/// handled during long loops.
		/// </summary>
		public void DoEvents(){
			while (Gtk.Application.EventsPending()){
				Gtk.Application.RunIteration();
			}
		}
   
	}
}
