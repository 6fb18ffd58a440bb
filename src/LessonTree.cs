/*
 * Shows DataTable rows in a TreeView whose TreeStore keeps the DataRow itself in column 0 and the
 * text of each given DataColumn in columns 1 to n. FillList either lists a parent row's children
 * flat or groups rows under top-level group nodes keyed by a column value; AddSingleIterRow
 * repeats that choice for one row, using the state FillList saved. The selection handlers record
 * ParentIter, ChildIter and SelectedIter. The delete, fill and dialog-response methods read those
 * iters. AddDialogResp writes the dialog's values into a new or the selected row and re-adds its
 * node.
 */
using System;
using System.Data;
using Gtk;
using Gdk;
using GLib;

namespace LessonPlanGtk
{
	/// <summary>
	/// Summary description for LessonTree.
	/// </summary>
	public class LessonTree : VBox
	{
		/// <summary>
		/// Column 0 is typed object and holds the DataRow; the rest hold strings.
		/// </summary>
		internal TreeStore Store;
		internal TreeView List = new TreeView();
		internal Label myLabel = new Label();
		/// <summary>
		/// True makes AddDialogResp create a row; false makes it overwrite the selected one.
		/// </summary>
		internal bool AddItem = true;
		
		/// <summary>
		/// A default TreeIter stands for "none" in the checks below.
		/// </summary>
		internal TreeIter ParentIter = new TreeIter();
		internal TreeIter ChildIter = new TreeIter();
		internal TreeIter SelectedIter = new TreeIter();
		
		internal DataTable myTable = new DataTable();
		/// <summary>
		/// Saved by FillList and read by AddSingleIterRow so single adds use the same layout as the
		/// last fill.
		/// </summary>
		internal DataRow myParentRow = null;
		internal string myParentColumn = "";
		internal bool mySubCategory = false;
		
		public LessonTree(string Title, Color Color, DataTable table, DataColumn[] myColumns,bool HeadersVisible)
		{
			myTable = table;
			myLabel.Text = Title;
			myLabel.SetPadding(7,5);
			myLabel.Xalign = 0;
			myLabel.WidthRequest = 200;
			SetLabelSize(myLabel,"x-large");
			// SetupList replaces List with a view on the new store, so the view settings below
			// must follow it.
			SetupList(myColumns);
			List.HeadersVisible = HeadersVisible;
			List.Selection.Mode = SelectionMode.Single;
			List.HeadersClickable = true;
			ScrolledWindow TreeScroll = new ScrolledWindow();
			Viewport TreeViewport = new Viewport();
			TreeViewport.Add(List);
			TreeScroll.Add(TreeViewport);
			Add(TreeScroll);
			
			List.RowActivated += new RowActivatedHandler(RowClicked);
			List.Selection.Changed += new EventHandler(SelectionChanged);
		}
		
		public LessonTree()
		{
		}

		private void SetLabelSize(Label ChangeLabel,string TextSize)
		{
			ChangeLabel.Markup = "<span size='" + TextSize + "'>" + ChangeLabel.Text + "</span>";
		}

		private Button SetToolbarButton(string Label,string stock_id,Toolbar SetToolbar,IconSize IconSize1)
		{
			Button AnotherButton = new Button();
			VBox contents = new VBox();
			Gtk.Image anotherimage = new Gtk.Image(stock_id,IconSize1);
			Label anotherlabel = new Label(Label);
			contents.Add(anotherimage);
			contents.Add(anotherlabel);
			AnotherButton.Add(contents);
			SetToolbar.Add(AnotherButton);
			
			return AnotherButton;
		}

		public void Load()
		{
			ShowAll();
		}

		private void AutoFillItem(DialogEx myDialog)
		{
			// Each autofill widget's Name must be a column of the row; the string indexer throws
			// for an unknown name.
			if (!SelectedIter.Equals(new TreeIter()))
			{
				System.Data.DataRow myRow = (System.Data.DataRow)Store.GetValue(SelectedIter,0);
			
				for (int count = 0;count < myDialog.AutofillEntries.Length;count++)
				{
					myDialog.AutofillEntries[count].Text = myRow[myDialog.AutofillEntries[count].Name].ToString();
				}
				for (int count = 0;count < myDialog.AutofillTextViews.Length;count++)
				{
					myDialog.AutofillTextViews[count].Buffer.Text = myRow[myDialog.AutofillTextViews[count].Name].ToString();
				}
			}
		}

		/// <summary>
		/// Same as AutoFillItem, but fills the dialog's edit widgets from the selected row.
		/// </summary>
		private void EditFillItem(DialogEx myDialog)
		{
			if (!SelectedIter.Equals(new TreeIter()))
			{
				System.Data.DataRow myRow = (System.Data.DataRow)Store.GetValue(SelectedIter,0);
			
				for (int count = 0;count < myDialog.Entries.Length;count++)
				{
					myDialog.Entries[count].Text = myRow[myDialog.Entries[count].Name].ToString();
				}
				for (int count = 0;count < myDialog.TextViews.Length;count++)
				{
					myDialog.TextViews[count].Buffer.Text = myRow[myDialog.TextViews[count].Name].ToString();
				}
			}
		}

		/// <summary>
		/// The dialog is hidden first and destroyed on every response; only Ok changes data.
		/// </summary>
		private void AddDialogResp(object sender,ResponseArgs args)
		{
			DialogEx myDialog = (DialogEx)sender;
			myDialog.HideAll();
			if (args.ResponseId == ResponseType.Ok)
			{
				if (AddItem)
				{
					DataRow myRow = myTable.NewRow();
					SetRowValues(myRow,myDialog);
					myTable.Rows.Add(myRow);
					if (myParentRow != null)
					{
						myRow.SetParentRow(myParentRow);
					}
					
					TreeIter myNewIter = AddSingleIterRow(myRow);
					List.Selection.SelectIter(myNewIter);
				}
				else
				{
					// The edited node is removed and re-added rather than updated, so it moves to
					// the group matching its new values and ends up last there.
					DataRow myRow = (DataRow)Store.GetValue(SelectedIter,0);
					SetRowValues(myRow,myDialog);
					Store.Remove(ref SelectedIter);
					TreeIter myNewIter = AddSingleIterRow(myRow);
					List.Selection.SelectIter(myNewIter);
				}
			}
			myDialog.Destroy();
		}
		
		public void SetRowValues(DataRow myRow,DialogEx myDialog)
		{
			for (int count = 0;count < myDialog.Entries.Length;count++)
			{
				myRow[myDialog.Entries[count].Name] = myDialog.Entries[count].Text;
			}
			for (int count = 0;count < myDialog.TextViews.Length;count++)
			{
				myRow[myDialog.TextViews[count].Name] = myDialog.TextViews[count].Buffer.Text;
			}
					
		}
		
		/// <summary>
		/// With a parent row: flat if no group column, grouped otherwise. Without one, AddParentRow
		/// groups all rows, so myParentColumn must then name a column.
		/// </summary>
		public TreeIter AddSingleIterRow(DataRow Row)
		{
			if (myParentRow != null)
			{
				if (myParentColumn == "")
				{
					return AddRow(Row);
				}
				else
				{
					return AddRow(Row,myParentColumn,mySubCategory);
				}
			}
			else
			{
				return AddParentRow(Row,myParentColumn);
			}
		
		}

		/// <summary>
		/// Store.Remove drops the node; DataRow.Delete only changes the row's state in its table.
		/// </summary>
		private void BtnDelete_Clicked(object sender,EventArgs e)
		{
			if (!ParentIter.Equals(new TreeIter()))
			{
				if (!ChildIter.Equals(new TreeIter()))
				{
					DataRow myRow = (DataRow)Store.GetValue(ChildIter,0);
					Store.Remove(ref ChildIter);
					myRow.Delete();
				}
				else
				{
					// When no child is selected, the top-level node is deleted instead if it holds a
					// row. A group node holds none, so like TreeViewEx's groups it is not deleted.
					DataRow myRow = (DataRow)Store.GetValue(ParentIter,0);
					if (myRow != null)
					{
						Store.Remove(ref ParentIter);
						myRow.Delete();
					}
				}
			}
		}
	
		/// <summary>
		/// Example: 3 DataColumns give store types object, string, string, string; view column i
		/// shows store column i and sorts by it. Titles are the DataColumn names, which the add
		/// methods use to look up row values.
		/// </summary>
		private void SetupList(DataColumn[] myColumns)
		{
			Type[] StoreTypes = new Type[myColumns.Length + 1];
			StoreTypes[0] = typeof(object);
			
			for (int count = 1;count <= myColumns.Length;count++)
			{
				StoreTypes[count] = typeof (string);
			}
			Store = new TreeStore(StoreTypes);
			List = new TreeView(Store);
			
			TreeViewColumn HiddenColumn = new TreeViewColumn();
			HiddenColumn.Title = "Item";
			HiddenColumn.Visible = false;
			
			List.AppendColumn(HiddenColumn);
			for (int count = 1;count <= myColumns.Length;count++)
			{
				CellRendererText cellRender = new CellRendererText();
				cellRender.Mode = CellRendererMode.Editable;
				TreeViewColumn newcolumn = new TreeViewColumn();
				newcolumn.Title = myColumns[count-1].ColumnName;
				newcolumn.PackStart(cellRender, true);
				newcolumn.AddAttribute(cellRender,"text",count);
				newcolumn.Resizable = true;
				newcolumn.Visible = true;
				newcolumn.SortColumnId = count;
				List.AppendColumn(newcolumn);
			}
		}

		/// <summary>
		/// Clears the store and saves the layout state for later single adds.
		/// </summary>
		public void FillList(DataRow Row,string ParentColumn,bool SubCategory)
		{
			if (!ParentIter.Equals(new TreeIter()))
			{
				ParentIter.Free();
			}
			if (!ChildIter.Equals(new TreeIter()))
			{
				ChildIter.Free();
			}
			Store.Clear();
			myParentRow = Row;
			myParentColumn = ParentColumn;
			mySubCategory = SubCategory;
			if (Row != null)
			{
				// Children come through the relation named "Lessons_" plus the table name, e.g.
				// "Lessons_Topics" for a table named Topics.
				DataRow[] ChildRows = Row.GetChildRows("Lessons_" + myTable.TableName);
				if (ParentColumn == "")
				{
					for (int count = 0;count < ChildRows.Length;count++)
					{
						AddRow(ChildRows[count]);
					}
				}
				else
				{
					for (int count = 0;count < ChildRows.Length;count++)
					{
						AddRow(ChildRows[count],ParentColumn,SubCategory);
					}
				}
			}
			else
			{	
				for (int count = 0;count < myTable.Rows.Count;count++)
				{
					AddParentRow(myTable.Rows[count],ParentColumn);
				}
			}
		}
		
		/// <summary>
		/// Count runs from 1 to Columns.Length-1, skipping the hidden column 0; each visible title
		/// is the DataColumn read from the row.
		/// </summary>
		public TreeIter AddRow(DataRow row)
		{
			TreeIter MyIter = Store.AppendNode();
			Store.SetValue(MyIter,0,row);
			
			for (int count = 1;count <= List.Columns.Length-1;count++)
			{
				Store.SetValue(MyIter,count,row[List.Columns[count].Title].ToString());
				//for some reason the entry never gets displayed without a refresh here
				DoEvents();
			}
			return MyIter;
		}
		
		/// <summary>
		/// The group label is searched for and stored in column 1 unless SubCategory is set. Then
		/// it goes in the column titled ParentColumn; its SortColumnId equals its store index.
		/// </summary>
		public TreeIter AddRow(DataRow Row,string ParentColumn,Boolean SubCategory)
		{
			TreeIter ParentItemIter = new TreeIter();
			bool FoundParent = false;
			int FindColumn = 1;
			
			if (SubCategory)
			{
				FindColumn = FindCol(ParentColumn).SortColumnId;
			}
			// Scans top-level nodes linearly; the first whose text matches the row's value becomes
			// the parent. Example: values "1", "1", "2" give groups "1" and "2", with two children
			// under "1".
			for (int count = 0;count < Store.IterNChildren();count++)
			{
				TreeIter ChildIter = new TreeIter();
				Store.IterNthChild(out ChildIter,count);
				if (Row[ParentColumn].ToString() == Store.GetValue(ChildIter,FindColumn).ToString())
				{
					ParentItemIter = ChildIter;
					FoundParent = true;
					break;
				}
			}
			if (!FoundParent)
			{
				ParentItemIter = Store.AppendNode();
				// A group node gets its label, as text, in the column it is searched by and leaves
				// column 0 empty.
				Store.SetValue(ParentItemIter,FindColumn,Row[ParentColumn].ToString());
			}
			
			TreeIter SubIter = Store.AppendNode(ParentItemIter);
			Store.SetValue(SubIter,0,Row);
			for (int count = 1;count <= List.Columns.Length-1;count++)
			{
				// The child leaves the grouping column blank, since its group node shows that
				// value.
				if (List.Columns[count].Title != ParentColumn)
				{
					Store.SetValue(SubIter,count,Row[List.Columns[count].Title].ToString());
					//for some reason the entry never gets displayed without a refresh here
					DoEvents();
				}
			}
			return SubIter;
		}

		/// <summary>
		/// Like the grouped AddRow, but always matches the label in column 1 and fills every cell
		/// of the child, the grouping column included.
		/// </summary>
		public TreeIter AddParentRow(DataRow Row,string ParentColumn)
		{
			TreeIter ParentItemIter = new TreeIter();
			bool FoundParent = false;
			int FindColumn = 1;
			
			for (int count = 0;count < Store.IterNChildren();count++)
			{
				TreeIter ChildIter = new TreeIter();
				Store.IterNthChild(out ChildIter,count);
				if (Row[ParentColumn].ToString() == Store.GetValue(ChildIter,FindColumn).ToString())
				{
					ParentItemIter = ChildIter;
					FoundParent = true;
					break;
				}
			}
			if (!FoundParent)
			{
				ParentItemIter = Store.AppendNode();
				Store.SetValue(ParentItemIter,FindColumn,Row[ParentColumn].ToString());
			}
			
			TreeIter SubIter = Store.AppendNode(ParentItemIter);
			Store.SetValue(SubIter,0,Row);

			for (int count = 1;count <= List.Columns.Length-1;count++)
			{
					Store.SetValue(SubIter,count,Row[List.Columns[count].Title].ToString());
					//for some reason the entry never gets displayed without a refresh here
					DoEvents();
			}
			
			return SubIter;
		}
	
		/// <summary>
		/// Returns the first column titled ParentColumn, or a new column attached to no view.
		/// </summary>
		private TreeViewColumn FindCol(string ParentColumn)
		{
			for (int count = 0;count < List.Columns.Length;count++)
			{
				if (List.Columns[count].Title == ParentColumn)
				{
					return List.Columns[count];
				}
			}
			return new TreeViewColumn();
		}
		
		/// <summary>
		/// IterParent writes the parent into ParentIter. A top-level node has none, so ParentIter
		/// becomes that node and the child is cleared; otherwise ChildIter is the activated node.
		/// </summary>
		private void RowClicked(object o,RowActivatedArgs args)
		{
			TreeModel TheModel;
			TreeIter ListIter;
			List.Selection.GetSelected(out TheModel,out ListIter);
			
			if (!TheModel.IterParent(out ParentIter,ListIter))
			{
				ChildIter.Free();
				ParentIter = ListIter;
			}
			else
			{
				ChildIter = ListIter;
			}
		}
		
		private void SelectionChanged(object o,EventArgs args)
		{
			TreeModel TheModel;
			TreeIter ListIter;
			List.Selection.GetSelected(out TheModel,out ListIter);
			
			// The same rule as RowClicked, except that SelectedIter is set only for nodes that
			// hold a row, so the fill methods ignore selected group nodes.
			if (!TheModel.IterParent(out ParentIter,ListIter))
			{
				ChildIter.Free();
				SelectedIter.Free();
				ParentIter = ListIter;
				// In a flat list each top-level node is a row.
				if (myParentRow != null && myParentColumn == "")
				{
					SelectedIter = ListIter;
				}
			}
			else
			{
				ChildIter = ListIter;
				SelectedIter = ListIter;
			}
		}
		
		/// <summary>
		/// Runs GTK main-loop iterations until none are pending, so other handlers can run in the
		/// middle of a fill.
		/// </summary>
		public void DoEvents()
		{
			while (Application.EventsPending())
			{
				Application.RunIteration();
			}
		}
	}
}
