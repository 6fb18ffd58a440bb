/*
 * Dialog for managing the rows of a class table, each shown in a one-column list with an icon and
 * its ClassNames text. A toolbar or right-click menu adds, renames or deletes classes. The
 * ListStore keeps each DataRow in column 1, so handlers read a list entry back to its row, and
 * renaming flows through the text cell's Edited event into ClassNames. Deleting asks for
 * confirmation, then removes the class's plan rows with progress shown before removing the class
 * row and its list entry.
 */
using System;
using System.Data;
using Gtk;
using System.Drawing;
using Gdk;

namespace LessonPlanGtk
{
	public class ClassesForm : Gtk.Dialog
	{
		private LessonData.ClassPlansDataTable myClassesTable;
		internal TreeView tv = new TreeView();
		internal ToolButton BtnAdd = new ToolButton(new Gtk.Image(Gtk.Stock.Add,Gtk.IconSize.LargeToolbar),"Add Class");
		internal ToolButton BtnEdit = new ToolButton(new Gtk.Image(Gtk.Stock.Convert,Gtk.IconSize.LargeToolbar),"Edit Class");
		internal ToolButton BtnDelete = new ToolButton(Gtk.Stock.Delete);
		internal ImageMenuItem MenuItemAdd;
		/// <summary>
		/// Must match the DataRow column of the layout built in SetupList.
		/// </summary>
		int myRowStore = 1; //Column of the list store that holds the data row
		
		public ClassesForm(LessonData.ClassPlansDataTable ClassesTable)
		{
			Icon = this.RenderIcon("LP",Gtk.IconSize.Dialog,"LP");
			Title = "Classes";
			myClassesTable = ClassesTable;
			Label headerLabel = new Label("Class List");
			headerLabel.Xpad = 7;
			headerLabel.Xalign = 0;
			headerLabel.WidthRequest =150;
			SetLabelSize(headerLabel , "x-large");
			Toolbar toolbar = new Toolbar();
			ToolItem headerImage = new ToolItem();
			headerImage.Add(headerLabel );
			
			Tooltips ToolBar1tips = new Tooltips();
			headerImage.SetTooltip(ToolBar1tips, Title,"");
			BtnAdd.SetTooltip(ToolBar1tips, "Add Class","");
			BtnEdit.SetTooltip(ToolBar1tips, "Edit Class","");
			BtnDelete.SetTooltip(ToolBar1tips, "Delete Class","");

			// Gdk.Color takes 8-bit red, green and blue values, copied here from the
			// System.Drawing named color.
			toolbar.ModifyBg(Gtk.StateType.Normal, 
			                 new Gdk.Color(System.Drawing.Color.PaleGoldenrod.R,
			                               System.Drawing.Color.PaleGoldenrod.G,
			                               System.Drawing.Color.PaleGoldenrod.B));
			toolbar.Add(headerImage);
			toolbar.Add(BtnAdd);
			toolbar.Add(BtnEdit);
			toolbar.Add(BtnDelete);
			toolbar.ToolbarStyle = Gtk.ToolbarStyle.Icons;
			toolbar.Tooltips = true;
			
			HBox bHBox = new HBox();
			VBox InnerBox = new VBox();
			ScrolledWindow scrolledwindow = new ScrolledWindow();
			scrolledwindow.Add(tv);
			InnerBox.Add(toolbar);
			InnerBox.Add(scrolledwindow);
			InnerBox.SetChildPacking(toolbar,false,false, 0,Gtk.PackType.Start);
			bHBox.Add(InnerBox);
			
			this.VBox.Add(bHBox);
			
			//Build the TreeView
			//If we want to be able to drag and drop to reorder then build your
            //own TreeStore wrapper, cause we can't reorder a plain ListStore...
        	tv.Reorderable = true;
			// The popup is shown on button release, and OnTreeViewButtonPressEvent passes on only
			// the right button.
			tv.ButtonReleaseEvent += new Gtk.ButtonReleaseEventHandler(this.OnTreeViewButtonPressEvent);
			tv.PopupMenu += new PopupMenuHandler(this.PopupMenuCb);
			BtnAdd.Clicked += new System.EventHandler(this.AddClicked);
			BtnEdit.Clicked += new System.EventHandler(this.EditClicked);
			BtnDelete.Clicked += new System.EventHandler(this.DeleteClicked);
			
			
			// SetupList must run before AddRow, which casts tv.Model to the ListStore created
			// there.
			SetupList();
			
			for (int i= 0; i<ClassesTable.Count; i++)
			{
				this.AddRow(ClassesTable[i]);
			}
			this.WidthRequest =300;
			this.HeightRequest=250;
			// Close ends the dialog with the Ok response.
			AddButton("Close", Gtk.ResponseType.Ok);
			tv.RowActivated += new Gtk.RowActivatedHandler(this.RowClicked);
			tv.Selection.Changed += new EventHandler(this.SelectionChanged);

			WindowPosition = Gtk.WindowPosition.Mouse;
			ShowAll();
		}
		
		private void SetLabelSize(Label ChangeLabel, string TextSize)
			{
				ChangeLabel.Markup = "<b><span size='" + TextSize + "'>" + ChangeLabel.Text + "</span></b>";
			}
		
		private void SetupList()
			{
				// Store columns: 0 the icon, 1 the DataRow, 2 the per-row editable flag, 3 the
				// displayed name.
				Type[] mySet = {typeof(Gdk.Pixbuf), typeof(DataRow), typeof(Boolean), typeof(string)};
				myRowStore=1;
				// Any existing store is emptied and replaced, so the list can be rebuilt by
				// calling this again.
				ListStore store = (ListStore)tv.Model;
    			if (store != null) store.Clear();
    		
				store = new ListStore(mySet);
				tv.Model = store;
				// Several rows may be selected, but Edit and Delete act on the first selected row
				// only.
				tv.Selection.Mode = SelectionMode.Multiple;
				tv.HeadersVisible = false;
				// Edit and Delete start insensitive until a row is selected or activated.
				BtnEdit.State = Gtk.StateType.Insensitive;
				BtnDelete.State = Gtk.StateType.Insensitive;
    				// Old columns are destroyed and removed so repeated calls do not stack
    				// columns.
    				while(tv.Columns.Length > 0)
						{
							tv.Columns[0].Destroy();
							tv.RemoveColumn(tv.Columns[0]);
						}
				tv.AppendColumn(MakeCol("Classes", 0, 2, 3));
				
			}
			
		/// <summary>
		/// Packs an icon renderer and a text renderer into one column; Icon, Editable and Text are
		/// store column indexes bound as attributes. The text renderer is CellRenderers[1], which
		/// AddClicked and EditClicked use to start editing.
		/// </summary>
		private TreeViewColumn MakeCol (string Name, 
                                        int Icon, 
                                        int Editable, 
                                        int Text) 
                                        {
                                            TreeViewColumn tvcol = new TreeViewColumn ();
                                            tvcol.Title = Name;
                                            CellRendererPixbuf cr_image = new CellRendererPixbuf();
                                            cr_image.Visible = true;
                                            cr_image.StockSize = (uint)Gtk.IconSize.Menu;
                                            tvcol.PackStart (cr_image, false);
                                            tvcol.AddAttribute (cr_image, "pixbuf", Icon);
        
                                            CellRendererText cr_text = new CellRendererText ();
                                            // The editable attribute bound to store column 2
                                            // overrides this per row, and AddRow stores true
                                            // there.
                                            cr_text.Editable = false;
                                            cr_text.Edited += new Gtk.EditedHandler (CellEdited);
                                            tvcol.PackStart (cr_text, true);
                                            tvcol.AddAttribute (cr_text, "editable", Editable);
                                            tvcol.AddAttribute (cr_text, "text", Text);
                                            tvcol.Resizable = true;
        									return tvcol;
                                        }
        /// <summary>
        /// Fills all four store columns for one class row and returns the iterator so AddClicked
        /// can place the cursor on it.
        /// </summary>
        private TreeIter AddRow(LessonData.ClassPlansRow myRow)
        {
        	ListStore store = (ListStore) tv.Model;
        	TreeIter iter = store.Append ();
        	store.SetValue (iter, 1, myRow);
       		store.SetValue (iter, 2, true);
        	store.SetValue (iter, 3, myRow.ClassNames);
    		Gdk.Pixbuf pxb = this.RenderIcon("Apple",Gtk.IconSize.Menu,"LP");
    		store.SetValue (iter, 0, pxb);
        	return iter;
        }

		private void AddClicked(object sender, EventArgs e)
		{
			// The row enters the table before the list. The cursor then opens its text cell in
			// edit mode so the user can overwrite the placeholder name at once, and CellEdited
			// writes the new name back.
			LessonData.ClassPlansRow myRow =  myClassesTable.NewClassPlansRow();
			myRow.ClassNames = "New Class";
        	myClassesTable.Rows.Add(myRow);
			TreeIter iter =  AddRow(myRow);
			ListStore store = (ListStore) tv.Model;
			CellRendererText cr = (CellRendererText)tv.Columns[0].CellRenderers[1];
			tv.SetCursorOnCell(store.GetPath(iter), tv.Columns[0], cr, true);
		}
		
		private void EditClicked(object sender, EventArgs e)
		{
			ListStore store = (ListStore) tv.Model;
			TreeIter iter = GetFirstSelectedIter();
			CellRendererText cr = (CellRendererText)tv.Columns[0].CellRenderers[1];
			tv.SetCursorOnCell(store.GetPath(iter), tv.Columns[0], cr, true);
		}

		private void DeleteClicked(object sender, EventArgs e)
		{
			ListStore store = (ListStore) tv.Model;
			TreeIter iter = GetFirstSelectedIter();
			LessonData.ClassPlansRow myRow = (LessonData.ClassPlansRow)store.GetValue(iter,myRowStore);

			// Run blocks in a modal loop; the deletion itself happens in DeleteResponse, which
			// also destroys the dialog.
			Dialog DeleteDialog = new Dialog();
			DeleteDialog.Title = "Delete Class";
			DeleteDialog.Icon = this.Icon;
			Label xlabel1 = new Label("This will delete the class named " + myRow.ClassNames + " and all of its class plans.");
			Label xlabel2 = new Label("Are you sure you want to delete " + myRow.ClassNames + "?");
			xlabel1.SetPadding(5,2);
			xlabel2.SetPadding(5,2);
			
			DeleteDialog.VBox.Add (xlabel1);
			DeleteDialog.VBox.Add (xlabel2);
			DeleteDialog.TypeHint = Gdk.WindowTypeHint.Menu;
			DeleteDialog.SetPosition(Gtk.WindowPosition.Mouse);
			DeleteDialog.AddButton("No", Gtk.ResponseType.No);
			DeleteDialog.AddButton("Yes", Gtk.ResponseType.Yes);
			DeleteDialog.Response += new Gtk.ResponseHandler (DeleteResponse);
			DeleteDialog.ShowAll();
			DeleteDialog.Run ();
		}
		
		private void DeleteResponse(object sender, Gtk.ResponseArgs e)
		{
			Dialog DeleteDialog = (Dialog)sender;
			if (e.ResponseId == Gtk.ResponseType.Yes)

			{
				try
				{
					ListStore store = (ListStore) tv.Model;
					TreeIter iter = GetFirstSelectedIter();
					LessonData.ClassPlansRow myRow = (LessonData.ClassPlansRow)store.GetValue(iter,myRowStore);
					// The two confirmation labels are reused as progress lines.
					Label label = (Label)DeleteDialog.VBox.Children[0];
					Label label2 = (Label)DeleteDialog.VBox.Children[1];
					label.Text = "Deleting....";
					label2.Text = "";
					//dialog for Deleting Plans
					LessonData myData = (LessonData)myClassesTable.DataSet;
					// The child relation is looked up by a name built from both table names:
					// tables named A and B give the key A_B.
					LessonData.PlansRow[] myRows = (LessonData.PlansRow[]) myRow.GetChildRows(myClassesTable.ChildRelations[myClassesTable.TableName + "_" + myData.Plans.TableName]);
					for (int i=0;i<myRows.Length;i++)
					{
						// The percentage is taken before each delete: with 12 plans, i = 3 gives
						// 3/12 = 25%, and the last pass shows 91%.
						label.Text = "Deleting...." + System.Convert.ToString((int)(((float)i/(float)myRows.Length)*100)) + "% Complete";
						label2.Text = "Deleting Plan for " + myRows[i].PlanDate;
						myRows[i].Delete();
						// Pumps pending GTK events so the label changes are drawn while the loop
						// runs.
						DoEvents();
					}
					label2.Text = "";
					label.Text = "Deleting...." + myRow.ClassNames;
					// The class row is deleted only after all of its plan rows.
					myRow.Delete();
					store.Remove(ref iter);
					label.Text = "Complete";
				}
				catch (Exception myE)
				{
					Console.WriteLine (myE.Message);
				}
			}
			DeleteDialog.Destroy();
		
		}

		/// <summary>
		/// Runs GTK main-loop iterations until no events are pending, then returns.
		/// </summary>
		private void DoEvents()
		{
			//Fake out Application.DoEvents because GTK does not provide it
			while (Gtk.Application.EventsPending ())
            	{
               	 Gtk.Application.RunIteration ();
           		}
		}
		
		
		/// <summary>
		/// Activating a row enables Edit and Delete; nothing changes when no row is selected.
		/// </summary>
		private void RowClicked (object o, Gtk.RowActivatedArgs   args)
		{
			TreeIter iter = GetFirstSelectedIter();
			if (!iter.Equals(new TreeIter())) 
			{
				ListStore store = (ListStore) tv.Model;
				LessonData.ClassPlansRow myRow = (LessonData.ClassPlansRow)store.GetValue(iter,myRowStore);
				BtnEdit.Sensitive = true;
				BtnDelete.Sensitive = true;
			}
		}
		
		/// <summary>
		/// Updates both the displayed name in column 3 and the row's ClassNames, keeping list and
		/// table in step.
		/// </summary>
		private void CellEdited(object sender, EditedArgs e)
		{
			// The edited row is the one at e.Path, whatever else is selected.
			TreeIter iter;
			((ListStore) tv.Model).GetIterFromString(out iter, e.Path);
			if (!iter.Equals(new TreeIter())) 
			{
				ListStore store = (ListStore) tv.Model;
				store.SetValue(iter, 3, e.NewText);
				LessonData.ClassPlansRow myRow = (LessonData.ClassPlansRow)store.GetValue(iter,myRowStore);
				myRow.ClassNames = e.NewText;
			}
		}

		/// <summary>
		/// Runs on every selection change, so Edit and Delete follow whether anything is selected.
		/// </summary>
		private void SelectionChanged(object o, EventArgs args)
		{
			TreeIter iter =  GetFirstSelectedIter();
			if (!iter.Equals(new TreeIter())) 
			{
				ListStore store = (ListStore) tv.Model;
				LessonData.ClassPlansRow myRow = (LessonData.ClassPlansRow)store.GetValue(iter,myRowStore);
				BtnEdit.Sensitive = true;
				BtnDelete.Sensitive = true;
			}
			else
			{
				// Nothing is selected, so there is no class to edit or delete.
				BtnEdit.State = Gtk.StateType.Insensitive;
				BtnDelete.State = Gtk.StateType.Insensitive;
			}
		}
		
		/// <summary>
		/// Returns a default TreeIter when nothing is selected, and callers detect that by
		/// comparing with new TreeIter().
		/// </summary>
		private TreeIter GetFirstSelectedIter()
		{
			TreeIter iter = new TreeIter();
			TreePath[] MySelected = tv.Selection.GetSelectedRows();
			ListStore store = (ListStore) tv.Model;
			// The first selected path is turned into a string and back into an iterator on the
			// same store.
			if (MySelected.Length > 0) store.GetIterFromString(out iter, MySelected[0].ToString());
			return iter;
		}

		/// <summary>
		/// Flips the boolean in store column 2 for the row at e.Path.
		/// </summary>
		void AddToggled(object sender, Gtk.ToggledArgs e)
		{
			TreeIter iter = new TreeIter();
			ListStore store = (ListStore) tv.Model;
			store.GetIter(out iter,new TreePath(e.Path));
			if (!iter.Equals(new TreeIter())) 
			{
				bool fixed_toggle = (bool) store.GetValue (iter, 2);
				if (fixed_toggle == true)
				{
					store.SetValue (iter, 2, false);
				} else
				{
					store.SetValue (iter, 2, true);
				}
			}
		}

		/// <summary>
		/// Builds a fresh menu on each call: Add always, Edit and Delete only when a row is
		/// selected. A null ev passes button 0 and time 0 to Popup.
		/// </summary>
		private void NewPopupMenu (Gdk.EventButton ev) 
		{
			Console.WriteLine("Popup Menu!");
			//NOTE: Need to build our own menu because the right-click does not select the TreeView item otherwise
			//to build editing Menu
            Menu m = new Menu ();
            //build new AccelGroup for this class
            AccelGroup ag = new AccelGroup();

            MenuItemAdd = new ImageMenuItem (Stock.Add, ag);
            MenuItemAdd.Activated += new EventHandler(this.AddClicked);
            m.Append (MenuItemAdd);
			//Check if there is a list item selected
			TreeIter iter =  GetFirstSelectedIter();
			if (!iter.Equals(new TreeIter())) 
			{
				ListStore store = (ListStore) tv.Model;
				LessonData.ClassPlansRow myRow = (LessonData.ClassPlansRow)store.GetValue(iter,myRowStore);
				ImageMenuItem Item = new ImageMenuItem("Edit");
				Item.Image = new Gtk.Image(Gtk.Stock.Convert,Gtk.IconSize.SmallToolbar);
				Item.Activated += new EventHandler(this.EditClicked);
            	m.Append (Item);
			
				Item = new ImageMenuItem (Stock.Delete, ag);
				Item.Activated += new EventHandler(this.DeleteClicked);
            	m.Append (Item);
        	}
        	m.ShowAll();
        	m.Popup (null, null, null, IntPtr.Zero, ev != null ? ev.Button : 0, ev != null ? ev.Time : 0);
			m = null;
    	}
    	private void OnTreeViewButtonPressEvent(object o, Gtk.ButtonReleaseEventArgs args) {

		    Console.WriteLine ("Pressed button {0}", args.Event.Button);

		    // Only the right mouse button (3) opens the menu.
		    if (args.Event.Button != 3) return;

		        NewPopupMenu (args.Event);						
  		}
  		
  		private void PopupMenuCb(object o, PopupMenuArgs args) 
  		{
	   		Console.WriteLine ("Popup Menu Called!");
	   		// A keyboard-triggered popup has no button event, so null is passed.
	   		NewPopupMenu (null);
  		}
  		
		private void ColumnClickedCb (object sender, EventArgs e) {
			TreeViewColumn tc = (TreeViewColumn) sender;
			Console.WriteLine(tc.Title + " Column Clicked!");
	    }
	}
}
