/*
 * Runs a dialog that lists the FieldsRow children of the first Options row in a TreeView backed by
 * an eight-column ListStore, which holds an Add check, an icon and name, and a "Visible Always"
 * toggle for each field. The constructor builds the toolbar, calls SetupList to create the store
 * and columns, then calls AddCustomRow for each field in ascending Order. Every handler reaches
 * the underlying FieldsRow through the DataRow kept in column myRowStore, so edits to name,
 * visibility, additions and deletions change the dataset at once. Edit and Delete, on the toolbar
 * and in the right-click or keyboard popup menu, are offered only for rows whose Custom flag is
 * set.
 */
using System;
using System.Data;
using System.Drawing;
using Gtk;
using Gdk;


namespace LessonPlanGtk 
{
	public class FieldsForm:Dialog
	{	
		internal LessonData myLessons;
		internal LessonData.LessonsRow myLessonRow;
		
		internal Gtk.ImageMenuItem MenuItemAdd;
		
		internal Gtk.TreeView tv = new TreeView();	
		internal Gtk.Arrow Arrow = new Arrow(ArrowType.Up,ShadowType.In);
		
		internal Gtk.ToolButton BtnAdd = new ToolButton(new Gtk.Image(Gtk.Stock.Add,Gtk.IconSize.LargeToolbar),"Add Custom Field");
		internal Gtk.ToolButton BtnEdit = new ToolButton(new Gtk.Image(Gtk.Stock.Convert,Gtk.IconSize.LargeToolbar),"Edit Field");
		internal Gtk.ToolButton BtnDelete = new ToolButton(Gtk.Stock.Delete);

		/// <summary>
		/// Index of the store column that holds each row's FieldsRow; SetupList resets it to 1,
		/// matching the DataRow entry in its column type list.
		/// </summary>
		int myRowStore = 1;
		
		public FieldsForm(LessonData Lesson1, LessonData.LessonsRow LessonRow)
		{
			Icon = RenderIcon("LP",IconSize.Dialog,"LP");
			Title = "Add Fields";
			
			myLessons = Lesson1;
			myLessonRow= LessonRow;
			
			//Update the TreeView with the lesson fields
			Gtk.Label LabelField = new Gtk.Label("Fields List");
			LabelField.Xpad=7;
			LabelField.Xalign=0;
			LabelField.WidthRequest=150;
			
			SetLabelSize(LabelField,"x-large");
			
			Gtk.Toolbar mytoolbar = new Toolbar();
			
			//Set up the toolbar
			Gtk.Button LabelBtn = new Button();
			Gtk.HBox LabelBox = new HBox();			
			LabelBox.Add(LabelField);
			LabelBox.Add(Arrow);
			LabelBtn.Add(LabelBox);
			LabelBtn.Clicked += new EventHandler(LabelClicked);
			
			Gtk.ToolItem item = new Gtk.ToolItem();
			item.Add(LabelBtn);

			Gtk.Tooltips TT1 = new Tooltips();
			
			item.SetTooltip(TT1,Title,"");
			BtnAdd.SetTooltip(TT1,"Add Custom Field","");
			BtnEdit.SetTooltip(TT1,"Edit Custom Field","");
			BtnDelete.SetTooltip(TT1,"Delete Custom Field","");
			
			mytoolbar.ModifyBg(Gtk.StateType.Normal,new Gdk.Color(System.Drawing.Color.PaleGoldenrod.R,System.Drawing.Color.PaleGoldenrod.G,System.Drawing.Color.PaleGoldenrod.B));
			
			mytoolbar.Add(item);
			mytoolbar.Add(BtnAdd);
			mytoolbar.Add(BtnEdit);
			mytoolbar.Add(BtnDelete);
			mytoolbar.ToolbarStyle=ToolbarStyle.Icons;
			
			mytoolbar.Tooltips=true;
			
			Gtk.HBox box = new HBox();
			Gtk.VBox box1 = new VBox();
			
			
			Gtk.ScrolledWindow swin = new ScrolledWindow();
			swin.Add(tv);
			
			box1.Add(mytoolbar);
			box1.Add(swin);
			box1.SetChildPacking(mytoolbar,false,false,0,PackType.Start);
			
			box.Add(box1);
			
			this.VBox.Add(box);
			
			tv.Reorderable=true;

			tv.ButtonReleaseEvent += new Gtk.ButtonReleaseEventHandler(OnTreeViewButtonPressEvent);
			tv.PopupMenu +=new PopupMenuHandler(PopupMenuCb);	//set up the context menu for this treeview
			
			BtnAdd.Clicked +=new EventHandler(AddClicked);
			BtnEdit.Clicked +=new EventHandler(EditClicked);
			BtnDelete.Clicked +=new EventHandler(DeleteClicked);
			
			SetupList();
			
			//Add all the field records to the tree as custom records, in their stored Order.
			LessonData.FieldsRow[] FieldRows = (LessonData.FieldsRow[]) myLessons.Options[0].GetChildRows(myLessons.Options.ChildRelations[myLessons.Options.TableName + "_" +  myLessons.Fields.TableName]);
			// FieldRows comes from the child relation named by the Options table name, an
			// underscore and the Fields table name; the comparison sorts lowest Order first, so
			// Orders 2, 0, 1 are shown as 0, 1, 2.
			Array.Sort(FieldRows, delegate(LessonData.FieldsRow First, LessonData.FieldsRow Second) { return First.Order.CompareTo(Second.Order); });
			foreach(LessonData.FieldsRow rowfield in FieldRows)
			{
				AddCustomRow(rowfield);
			}
			
			WidthRequest =300;
			HeightRequest	= 250;
			this.AddButton("Cancel",ResponseType.Cancel);
			this.AddButton("Add Field",ResponseType.Ok);
			tv.RowActivated +=new RowActivatedHandler(RowClicked);
			tv.Selection.Changed +=new EventHandler(SelectionChanged);
			WindowPosition = Gtk.WindowPosition.Mouse;
			this.ShowAll();
			// ShowAll also shows the arrow, so it is hidden again here and stays hidden until
			// LabelClicked first makes it visible.
			Arrow.Hide();
		}
		void SetLabelSize(Label ChangeLabel, string TextSize)
		{
			// Wraps the label's current text in bold, sized Pango markup, so "Fields List" with
			// "x-large" becomes <b><span size='x-large'>Fields List</span></b>.
			ChangeLabel.Markup ="<b><span size='" + TextSize + "'>" + ChangeLabel.Text +"</span></b>";
		}
		void LabelClicked(object sender, EventArgs e)
		{
			if(Arrow.ArrowType == Gtk.ArrowType.Up)
			{
				Arrow.ArrowType = Gtk.ArrowType.Down;
			}
			else
			{
				Arrow.ArrowType = Gtk.ArrowType.Up;
			}
			Arrow.Visible=true;
			// Headers are hidden, so this call is what emits the Fields column's clicked signal
			// when the toolbar label is pressed.
			tv.Columns[1].Click();
		}
		void SetupList()
		{
			// Store layout: 0 icon, 1 FieldsRow, 2 Add checked, 3 Add check shown, 4 name
			// editable, 5 name, 6 visible always, 7 the "Visible Always" caption.
			Type[] ctypes = 
				{   typeof (Gdk.Pixbuf), typeof(System.Data.DataRow), typeof (bool) ,typeof (bool) ,typeof (bool),typeof(string),typeof (bool),typeof(string) };
			
			myRowStore =1;
			
			// Any existing store is emptied before a new one replaces it, so calling this again
			// starts from no rows.
			ListStore lstore = (ListStore)tv.Model;
			if(lstore !=null)
			{
				lstore.Clear();
			}
			
			lstore= new ListStore(ctypes);
			tv.Model = lstore;

			tv.Selection.Mode = Gtk.SelectionMode.Multiple;
			
			tv.HeadersVisible =false;
			
			// Edit and Delete stay off until the selection handlers find a custom row.
			BtnEdit.State=StateType.Insensitive;
			BtnDelete.State=StateType.Insensitive;

			//Remove all columns
			while(tv.Columns.Length>0)
			{
				tv.Columns[0].Destroy();
				tv.RemoveColumn(tv.Columns[0]);
			}
			
			Gtk.TreeViewColumn AddCol = new Gtk.TreeViewColumn();
			AddCol.Title ="Add";
			
			Gtk.CellRendererToggle AddToggle = new CellRendererToggle();
			AddToggle.Visible=true;
			AddToggle.Activatable=true;
			
			AddToggle.Toggled +=new ToggledHandler(AddToggled);
		
			AddCol.PackStart(AddToggle,false);
			AddCol.AddAttribute(AddToggle,"active",2);
			// The check is drawn only while column 3 is true, so AddCustomRow can hide it for
			// fields that are always visible.
			AddCol.AddAttribute(AddToggle,"visible",3);
			tv.AppendColumn(AddCol);

			// The Fields column takes its icon from column 0, its editable flag from column 4 and
			// its text from column 5.
			tv.AppendColumn(MakeCol("Fields",0,4,5));
			
			Gtk.TreeViewColumn VisibleAlwaysCol = new Gtk.TreeViewColumn();
			VisibleAlwaysCol.Title ="Visible Always";
			
			Gtk.CellRendererText VisibleAlwaysTxt = new CellRendererText();
			VisibleAlwaysTxt.Visible=true;
			VisibleAlwaysTxt.Text="Visible Always";
			
			VisibleAlwaysCol.PackStart(VisibleAlwaysTxt,false);
			VisibleAlwaysCol.AddAttribute(VisibleAlwaysTxt,"text",7);

			
			Gtk.CellRendererToggle VisibleAlwaysToggle = new CellRendererToggle();
			VisibleAlwaysToggle.Visible=true;
			VisibleAlwaysToggle.Activatable=true;
			
			VisibleAlwaysToggle.Toggled +=new ToggledHandler(VisibleAlwaysToggled);
		
			VisibleAlwaysCol.PackStart(VisibleAlwaysToggle,false);
			VisibleAlwaysCol.AddAttribute(VisibleAlwaysToggle,"active",6);
			tv.AppendColumn(VisibleAlwaysCol);
		}
		private Gtk.TreeViewColumn MakeCol(String Name, int Icon, int Editable, int Text)
		{
			TreeViewColumn MyCol = new TreeViewColumn();
			MyCol.Title = Name;
			
			Gtk.CellRendererPixbuf MyImg = new CellRendererPixbuf();
			
			MyImg.Visible=true;
			MyImg.StockSize =(uint)Gtk.IconSize.Menu;
			
			MyCol.PackStart(MyImg, false);
			MyCol.AddAttribute(MyImg, "pixbuf", Icon);
			
			
			Gtk.CellRendererText myCellText = new CellRendererText();
			// This default is overridden per row by the "editable" attribute bound to column 4, so
			// only rows where AddCustomRow set column 4 can be renamed.
			myCellText.Editable = false;
			myCellText.Edited +=new EditedHandler(CellEdited);
			
			MyCol.PackStart(myCellText, true);
			MyCol.AddAttribute(myCellText, "editable", Editable);
			MyCol.AddAttribute(myCellText, "text", Text);
			
			MyCol.Resizable=true;
			return MyCol;
		}
		private Gtk.TreeIter AddCustomRow( LessonData.FieldsRow myRow)
		{
			ListStore lstore = (ListStore)tv.Model;
			Gtk.TreeIter MyRow = lstore.Append();
			
			Gdk.Pixbuf MyImg;
			
			
			// Unset boolean columns start false, so a row's Add check begins unticked and its name
			// read-only unless the branches below change them.
			lstore.SetValue(MyRow, myRowStore,myRow );
			//Editable 
			lstore.SetValue(MyRow,3,true);
			//Text
			lstore.SetValue(MyRow,5,myRow.FieldName);
			//Always Visible
			lstore.SetValue(MyRow,6,myRow.Visible);
			//Always Visible Text
			lstore.SetValue(MyRow,7,"Visible Always");
			
			// A field that is always visible gets its Add check ticked and hidden, so it cannot be
			// unticked.
			if(myRow.Visible)
			{
				lstore.SetValue(MyRow, 2 ,true);
				lstore.SetValue(MyRow, 3, false);
			}

			// Custom fields get the "C" icon and an editable name; others get "D" and keep the
			// name read-only.
			if(myRow.Custom)
			{
				MyImg= RenderIcon("C",IconSize.Dialog,"C");
				lstore.SetValue(MyRow, 4,true);
			}
			else
			{
				MyImg= RenderIcon("D",IconSize.Dialog,"D");
			}
			
			// Both icons are rendered at dialog size and then scaled to 20 by 20 pixels to fit a
			// list row.
			MyImg = MyImg.ScaleSimple(20,20,Gdk.InterpType.Nearest);
			lstore.SetValue(MyRow,0,MyImg);
			
			// The iterator is returned so AddClicked can move the cursor onto the new row.
			return MyRow;
		}
		
		/// <summary>
		/// Same rule as SelectionChanged, applied to the first selected row when a row is
		/// activated.
		/// </summary>
		void RowClicked(object o,RowActivatedArgs args)
		{
			Gtk.TreeIter MyFieldIter = GetFirstSelectedIter();
			if(!MyFieldIter.Equals(default(TreeIter)))
			{
				ListStore lstore = (ListStore)tv.Model;
				LessonData.FieldsRow MyRow=(LessonData.FieldsRow) lstore.GetValue(MyFieldIter,myRowStore);
				if(! MyRow.Custom)
				{
					BtnEdit.State=StateType.Insensitive;
					BtnDelete.State=StateType.Insensitive;
				}
				else
				{
					BtnEdit.Sensitive=true;
					BtnDelete.Sensitive=true;
				}
			}
		}
		void SelectionChanged(object o, EventArgs args)
		{
			Gtk.TreeIter MyFieldIter = GetFirstSelectedIter();
			if(!MyFieldIter.Equals(default(TreeIter)))
			{
				ListStore lstore = (ListStore)tv.Model;
				LessonData.FieldsRow MyRow=(LessonData.FieldsRow) lstore.GetValue(MyFieldIter,myRowStore);
				if(! MyRow.Custom)
				{
					BtnEdit.State=StateType.Insensitive;
					BtnDelete.State=StateType.Insensitive;
				}
				else
				{
					BtnEdit.Sensitive=true;
					BtnDelete.Sensitive=true;
				}
			}
			else
			{
				// Nothing is selected, so there is no field to edit or delete.
				BtnEdit.State=StateType.Insensitive;
				BtnDelete.State=StateType.Insensitive;
			}
		}
		/// <summary>
		/// Returns the default TreeIter when nothing is selected, and callers compare against
		/// default(TreeIter) to mean "no row"; with several rows selected only the first path is
		/// used.
		/// </summary>
		private Gtk.TreeIter GetFirstSelectedIter()
		{
			Gtk.TreeIter iter = new TreeIter();
			TreePath[] paths = tv.Selection.GetSelectedRows();
			ListStore lstore = (ListStore)tv.Model;			
			if(paths.Length>0)
			{
				lstore.GetIterFromString(out iter, paths[0].ToString());
			}
			return iter;
		}
		void AddToggled(object sender, ToggledArgs e)
		{
			Gtk.TreeIter iter;
			ListStore lstore = (ListStore)tv.Model;
			// The toggle reports its row as a path string, which is turned back into an iterator
			// here.
			lstore.GetIter(out iter, new TreePath(e.Path));
			if(!iter.Equals(default(TreeIter)))
			{
				// Only column 2 of the store is flipped; the FieldsRow is not changed by this
				// handler.
				Boolean Active =(Boolean) lstore.GetValue(iter,2);
				if(Active)
				{
					lstore.SetValue(iter,2,false);

				}
				else
				{
					lstore.SetValue(iter,2,true);
				}
			}
		}
		void VisibleAlwaysToggled(object sender, ToggledArgs e)
		{
			Gtk.TreeIter iter;
			ListStore lstore = (ListStore)tv.Model;
			lstore.GetIter(out iter, new TreePath(e.Path));
			if(!iter.Equals(default(TreeIter)))
			{
				Boolean Active =(Boolean) lstore.GetValue(iter,6);
				LessonData.FieldsRow CurrRow = (LessonData.FieldsRow) lstore.GetValue(iter,myRowStore);
				
				// Turning visible-always off re-shows the "Add" check and clears the FieldsRow
				// Visible flag.
				if(Active)
				{
					lstore.SetValue(iter,6,false);
					lstore.SetValue(iter,3,true);	//Is Editable
					CurrRow.Visible =false;
				}
				else
				{
					// Turning visible-always on matches what AddCustomRow does for a visible
					// field: the Add check is ticked and hidden, and the row's Visible flag is
					// set.
					lstore.SetValue(iter,6,true);
					lstore.SetValue(iter,2,true);	//Has Check
					lstore.SetValue(iter,3, false);	//Is NOT Editable
					CurrRow.Visible =true;
				}
			}
			
		}
		void AddClicked(object sender, EventArgs e)
		{
			//Make a new Custom Field Row
			//Set its name, etc.
			LessonData.FieldsRow Row1 = myLessons.Fields.NewFieldsRow();
			Row1.FieldName = "New Field";
			Row1.Visible=false;
			Row1.Custom =true;
			// Order equals the field count before the add, so with five fields the new one gets
			// Order 5 and sorts last next time the dialog opens.
			Row1.Order =myLessons.Fields.Count;		//Add it to the end of the list
			myLessons.Fields.AddFieldsRow(Row1);
			// Linking to Options[0] puts the row under the same parent the constructor reads
			// fields from.
			Row1.SetParentRow(myLessons.Options[0]);
			
			Gtk.TreeIter iter = AddCustomRow(Row1);
			ListStore lstore = (ListStore)tv.Model;
			TreePath Path = lstore.GetPath(iter);
			// Renderer 1 is the text cell, because MakeCol packs the icon renderer first.
			CellRendererText ctx = (CellRendererText) tv.Columns[1].CellRenderers[1];
			// Passing true starts editing at once; the new row is custom, so its name cell is
			// editable and CellEdited will store the typed name.
			tv.SetCursorOnCell(Path,tv.Columns[1],ctx,true);
			
		}
		void EditClicked(object sender, EventArgs e)
		{
			
			ListStore lstore = (ListStore)tv.Model;
			// The Edit button is only made sensitive while the first selected row is custom, so
			// the cursor lands on an editable name.
			Gtk.TreeIter MyFieldIter = GetFirstSelectedIter();
			CellRendererText ctx = (CellRendererText) tv.Columns[1].CellRenderers[1];
			tv.SetCursorOnCell(lstore.GetPath(MyFieldIter),tv.Columns[1],ctx,true);

		}
		void DeleteClicked(object sender, EventArgs e)
		{
			
			ListStore lstore = (ListStore)tv.Model;
			Gtk.TreeIter MyFieldIter = GetFirstSelectedIter();
			// The row is read here only to show its name in the confirmation text.
			LessonData.FieldsRow cRow =(LessonData.FieldsRow) lstore.GetValue(MyFieldIter,myRowStore);
			Gtk.Dialog MyDialog = new Dialog();
			
			MyDialog.Title="Delete Class";
			MyDialog.Icon = this.Icon;
			
			Gtk.Label DelMsg = new Label("Are you sure you want to delete the field named " +  cRow.FieldName + "?");
			DelMsg.SetPadding(5,2);
			
			MyDialog.VBox.Add(DelMsg);
			MyDialog.TypeHint =Gdk.WindowTypeHint.Menu;
			MyDialog.SetPosition(WindowPosition.Mouse);
			MyDialog.AddButton("No",ResponseType.No);
			MyDialog.AddButton("Yes",ResponseType.Yes);
			MyDialog.Response += new ResponseHandler(DeleteResponse);
			
			MyDialog.ShowAll();
			// Run blocks until a response; DeleteResponse does the deletion and destroys the
			// dialog.
			MyDialog.Run();
		}

		void DeleteResponse(object sender, ResponseArgs e)
		{
			Gtk.Dialog MyDialog = (Gtk.Dialog) sender;
			if(e.ResponseId == ResponseType.Yes)	//Yes
			{
				try
				{
					ListStore lstore = (ListStore)tv.Model;
	
					Gtk.TreeIter MyFieldIter = GetFirstSelectedIter();
					// The selection is read again when the answer arrives, using the first
					// selected row at that moment.
					LessonData.FieldsRow cRow =(LessonData.FieldsRow) lstore.GetValue(MyFieldIter,myRowStore);
	
					// Expects the first child of the dialog's box to be the message label added in
					// DeleteClicked.
					Gtk.Label Messages = (Label) MyDialog.VBox.Children[0];
					Messages.Text="Deleting...." +cRow.FieldName;
					// The dataset row is deleted before its list row is removed, so a failure in
					// Delete leaves the list unchanged.
					cRow.Delete();
					lstore.Remove(ref MyFieldIter);
					Messages.Text="Complete";
					
				}
				catch(Exception ex)
				{
					// Errors are only written to the console, and the dialog is still destroyed
					// below.
					Console.WriteLine(ex.Message);
				}
				
			}
			MyDialog.Destroy();
		}
		void CellEdited(object sender, EditedArgs e)
		{
			ListStore lstore = (ListStore)tv.Model;
			// The edited row is the one at e.Path, whatever else is selected.
			Gtk.TreeIter MyFieldIter;
			lstore.GetIterFromString(out MyFieldIter, e.Path);
			
			if(!MyFieldIter.Equals(default(TreeIter)))
			{
				// The displayed name in column 5 and the row's FieldName are updated together, so
				// list and dataset stay in step.
				lstore.SetValue(MyFieldIter,5,e.NewText);
				LessonData.FieldsRow cRow =(LessonData.FieldsRow) lstore.GetValue(MyFieldIter,myRowStore);	
				cRow.FieldName = e.NewText;
			}

		}
		/// <summary>
		/// ev is null when the menu is opened from the keyboard through PopupMenuCb, and Popup then
		/// gets button 0 and time 0.
		/// </summary>
		void NewPopupMenu(Gdk.EventButton ev)
		{
			System.Console.WriteLine("Popup Menu!");
			Gtk.Menu popup = new Menu();
			Gtk.AccelGroup agr = new AccelGroup();
			
			//Always add the add option
			MenuItemAdd = new ImageMenuItem(Gtk.Stock.Add,agr);	
			// Add always appears, whether or not a row is selected.
			MenuItemAdd.Activated +=new EventHandler(AddClicked);
			popup.Append(MenuItemAdd);
			
			Gtk.ImageMenuItem MenuItem;
			//If there is a selected row, and its one i've made, allow deleting
			Gtk.TreeIter MyFieldIter = GetFirstSelectedIter();
			
			if(!MyFieldIter.Equals(default(TreeIter)))
			{
				ListStore lstore = (ListStore)tv.Model;
				LessonData.FieldsRow MyRow=(LessonData.FieldsRow) lstore.GetValue(MyFieldIter,myRowStore);
				
				if(MyRow.Custom)	//Do not ever allow a standard field to be deleted.
				{
					MenuItem = new ImageMenuItem("Edit");
					MenuItem.Image =new Gtk.Image(Stock.Convert, Gtk.IconSize.SmallToolbar);
					MenuItem.Activated += new EventHandler(EditClicked);
					popup.Append(MenuItem);

					MenuItem = new ImageMenuItem(Gtk.Stock.Delete,agr);
					MenuItem.Activated +=new EventHandler(DeleteClicked);
					popup.Append(MenuItem);
				}
			}

			popup.ShowAll();
			popup.Popup (null, null, null, System.IntPtr.Zero, ev == null ? 0 : ev.Button,ev == null ? 0: ev.Time);
			popup = null;
		}
		void OnTreeViewButtonPressEvent (object o, ButtonReleaseEventArgs args) 
		{
			System.Console.WriteLine ("Pressed button {0}", args.Event.Button);
			
			// Only button 3, usually the right button, opens the menu; other releases are ignored.
			if(args.Event.Button !=3)
			{
				 return;
			}
			NewPopupMenu(args.Event);
		}

		void PopupMenuCb(object o, PopupMenuArgs args)
		{
			System.Console.WriteLine("Popup Menu Called!");
			NewPopupMenu(null);
		}
		void ColumnClickedCb(object sender, EventArgs e)
		{
			TreeViewColumn MyCol = (TreeViewColumn) sender;
			System.Console.WriteLine(MyCol.Title + " Column Clicked!");
		}
	}
}
