/*
 * Builds the Edit, File and Tools entries for a GTK menu bar. Each constructor makes a submenu,
 * gives its items icons at the caller's IconSize, attaches the submenu and then adds the items in
 * display order, with separators between groups. Most items are public fields, so outside code can
 * connect their events; the Tools Options item is a local, reachable only through the submenu's
 * children.
 */
using System.Xml.Serialization;





using Gtk;
using Pango;



namespace LessonPlanGtk
{
	//FOR CLASSES
	public class MenuEdit : MenuItem
	{
		/// <summary>
		/// Field initializers run before the constructor body, so every item already exists when
		/// its image is set.
		/// </summary>
		public ImageMenuItem ItemUndo = new ImageMenuItem("Undo");
		public ImageMenuItem ItemRedo = new ImageMenuItem("Redo");
		public ImageMenuItem ItemCut = new ImageMenuItem("Cut");
		public ImageMenuItem ItemCopy = new ImageMenuItem("Copy");
		public ImageMenuItem ItemPaste = new ImageMenuItem("Paste");
		public ImageMenuItem ItemDelete = new ImageMenuItem("Delete");
		public ImageMenuItem ItemSelectAll = new ImageMenuItem("Select All");
		public ImageMenuItem ItemFind = new ImageMenuItem("Find");

		/// <summary>
		/// The underscore in "_Edit" makes E the mnemonic for opening this menu; the item labels
		/// have no underscore, so they get no mnemonic.
		/// </summary>
		public MenuEdit(IconSize IconSize) : base("_Edit")
		{
			Menu EditMenu = new Menu();

			ItemUndo.Image = new Image(Stock.Undo, IconSize);
			ItemRedo.Image = new Image(Stock.Redo, IconSize);
			ItemCut.Image = new Image(Stock.Cut, IconSize);
			ItemCopy.Image = new Image(Stock.Copy, IconSize);
			ItemPaste.Image = new Image(Stock.Paste, IconSize);
			ItemDelete.Image = new Image(Stock.Delete, IconSize);
			ItemSelectAll.Image = new Image("", IconSize);
			ItemFind.Image = new Image(Stock.Find, IconSize);

			// The submenu is the same object that is filled below, so items added after this
			// assignment still appear.
			Submenu = EditMenu;

			EditMenu.Add(ItemUndo);
			EditMenu.Add(ItemRedo);
			// The separators split the menu into history, clipboard, selection and search groups.
			EditMenu.Add(new SeparatorMenuItem());
			EditMenu.Add(ItemCut);
			EditMenu.Add(ItemCopy);
			EditMenu.Add(ItemPaste);
			EditMenu.Add(ItemDelete);
			EditMenu.Add(new SeparatorMenuItem());
			EditMenu.Add(ItemSelectAll);
			EditMenu.Add(new SeparatorMenuItem());
			EditMenu.Add(ItemFind);
		}
	}


	public class MenuFile : MenuItem
	{
		public ImageMenuItem ItemNew = new ImageMenuItem("New");
		public ImageMenuItem ItemOpen = new ImageMenuItem("Open");
		public ImageMenuItem ItemSave = new ImageMenuItem("Save");
		public ImageMenuItem ItemSaveAs = new ImageMenuItem("Save As");
		public ImageMenuItem ItemClose = new ImageMenuItem("Close");
		public ImageMenuItem ItemExport = new ImageMenuItem("Export");
		public ImageMenuItem ItemPrintPreview = new ImageMenuItem("Print Preview");
		public ImageMenuItem ItemPrint = new ImageMenuItem("Print");
		public ImageMenuItem ItemQuit = new ImageMenuItem("Quit");

		/// <summary>
		/// Built the same way as MenuEdit, with "_File" making F its mnemonic.
		/// </summary>
		public MenuFile(IconSize IconSize) : base("_File")
		{
			Menu FileMenu = new Menu();

			ItemNew.Image = new Image(Stock.New, IconSize);
			ItemOpen.Image = new Image(Stock.Open, IconSize);
			ItemSave.Image = new Image(Stock.Save, IconSize);
			ItemSaveAs.Image = new Image(Stock.SaveAs, IconSize);
			ItemClose.Image = new Image(Stock.Close, IconSize);
			// No stock export icon is used here; the hard disk icon stands in for Export.
			ItemExport.Image = new Image(Stock.Harddisk, IconSize);
			ItemPrintPreview.Image = new Image(Stock.PrintPreview, IconSize);
			ItemPrint.Image = new Image(Stock.Print, IconSize);
			ItemQuit.Image = new Image(Stock.Quit, IconSize);

			Submenu = FileMenu;

			FileMenu.Add(ItemNew);
			FileMenu.Add(ItemOpen);
			FileMenu.Add(ItemSave);
			FileMenu.Add(ItemSaveAs);
			FileMenu.Add(ItemClose);
			FileMenu.Add(new SeparatorMenuItem());
			FileMenu.Add(ItemExport);
			FileMenu.Add(ItemPrintPreview);
			FileMenu.Add(ItemPrint);
			FileMenu.Add(new SeparatorMenuItem());
			FileMenu.Add(ItemQuit);
		}
	}


	public class MenuTool : MenuItem
	{
		public ImageMenuItem ItemWeeklyPlans = new ImageMenuItem("Weekly Plans");
		public ImageMenuItem ItemLessonPlans = new ImageMenuItem("Lesson Plans");
		public ImageMenuItem ItemStandardsList = new ImageMenuItem("Standards List");
		public ImageMenuItem ItemEditClasses = new ImageMenuItem("Edit Classes");

		/// <summary>
		/// Unlike the other menus, one item, Options, is created locally instead of being a field.
		/// </summary>
		public MenuTool(IconSize IconSize) : base("_Tools")
		{
			Menu ToolMenu = new Menu();
			ImageMenuItem ItemOptions = new ImageMenuItem("Options");

			// These are not built-in stock ids, so GTK shows its missing-image icon for any of
			// them that no icon factory supplies.
			ItemWeeklyPlans.Image = new Image("Weekly", IconSize);
			ItemLessonPlans.Image = new Image("Lesson", IconSize);
			ItemStandardsList.Image = new Image("Gavel", IconSize);
			ItemEditClasses.Image = new Image("Apple", IconSize);
			ItemOptions.Image = new Image("", IconSize);

			Submenu = ToolMenu;

			ToolMenu.Add(ItemWeeklyPlans);
			ToolMenu.Add(ItemLessonPlans);
			ToolMenu.Add(new SeparatorMenuItem());
			ToolMenu.Add(ItemStandardsList);
			ToolMenu.Add(ItemEditClasses);
			ToolMenu.Add(new SeparatorMenuItem());
			ToolMenu.Add(ItemOptions);
		}
	}
}
