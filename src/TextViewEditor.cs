/*
 * Builds an Edit, Font and Tools menu bar and an icon toolbar that format the TextViewEx held in
 * TextView. Toolbar buttons reuse the menu handlers. The alignment, underline and italic commands
 * pass a tag name to the buffer's SetActiveTag. Change Font saves the selection, runs a font
 * dialog and, on OK, tags that range with a new font tag in OpenFont. Insert Picture loads a
 * chosen file as a pixbuf at the end of the selection. Opening the Font menu syncs its check items
 * from the buffer's active tags, using SettingChecks to keep that sync from toggling tags.
 */
using System;
using Gtk;
using Pango;

namespace LessonPlanGtk
{
	/// <summary>
	/// Menu bar and toolbar shared by every TextViewEx; commands act on TextView, which is set when
	/// an editor gains focus, so it is null until then and both stay insensitive.
	/// </summary>
	public class TextViewEditor : Toolbar
	{
		/// <summary>
		/// TextViewEx sets this on focus in. On focus out it only hides the bars, so this keeps
		/// pointing at the last focused view.
		/// </summary>
		public TextViewEx TextView;
		private VBox ParentBar = new VBox ();
		/// <summary>
		/// A separate widget from this toolbar, so its owner must place it; TextViewEx shows and
		/// hides it together with the toolbar.
		/// </summary>
		public MenuBar MainMenu = new MenuBar ();

		// Edit Menu Items
		internal MenuItem EditItem = new MenuItem("_Edit");
		internal Gtk.Menu EditMenu = new Gtk.Menu();
		internal ImageMenuItem ItemTest = new ImageMenuItem("Test");
		internal ImageMenuItem ItemUndo = new ImageMenuItem("Undo");
		internal ImageMenuItem ItemRedo = new ImageMenuItem("Redo");
		internal ImageMenuItem ItemCut = new ImageMenuItem("Cut");
		internal ImageMenuItem ItemCopy = new ImageMenuItem("Copy");
		internal ImageMenuItem ItemPaste = new ImageMenuItem("Paste");
		internal ImageMenuItem ItemDelete = new ImageMenuItem("Delete");
		internal ImageMenuItem ItemSelectAll = new ImageMenuItem("Select All");

		// Font Menu Items
		internal MenuItem FontItem = new MenuItem("_Font");
		internal Gtk.Menu FontMenu = new Gtk.Menu();
		internal ImageMenuItem ItemChangeFont = new ImageMenuItem("Font");
		internal ImageMenuItem ItemLeftAlign = new ImageMenuItem("Left Align");
		internal ImageMenuItem ItemCenterAlign = new ImageMenuItem("Center Align");
		internal ImageMenuItem ItemRightAlign = new ImageMenuItem("Right Align");
		/// <summary>
		/// Setting Active on these check items emits Activated, which is why FontMenuPopup raises
		/// SettingChecks.
		/// </summary>
		internal CheckMenuItem ItemUnderline = new CheckMenuItem("Underline");
		internal CheckMenuItem ItemDoubleUnderline = new CheckMenuItem("Double Underline");
		internal CheckMenuItem ItemItalic = new CheckMenuItem("Italic");

		// Tools Menu Items
		internal MenuItem ToolsItem = new MenuItem("_Tools");
		internal Gtk.Menu ToolsMenu = new Gtk.Menu();
		internal ImageMenuItem ItemInsertPic = new ImageMenuItem("Insert Picture");

		// The selection the Font dialog was opened on, which OpenFont tags.
		private Gtk.TextIter FontStart, FontEnd;
		// True while FontMenuPopup sets the check items, whose activate must not toggle a tag.
		private bool SettingChecks = false;

		/// <summary>
		/// Items are appended in display order, so the Add sequence below, separators included, is
		/// the on-screen order.
		/// </summary>
		public TextViewEditor ()
		{
			// Build out the Edit Menu
			EditItem.Submenu = EditMenu;
			AddImageMenuItem (ItemTest, Gtk.Stock.Execute, EditMenu);

			AddImageMenuItem (ItemUndo, Gtk.Stock.Undo, EditMenu);
			AddImageMenuItem (ItemRedo, Gtk.Stock.Redo, EditMenu);
			EditMenu.Add (new Gtk.SeparatorMenuItem());
			AddImageMenuItem (ItemCut, Gtk.Stock.Cut, EditMenu);
			AddImageMenuItem (ItemCopy, Gtk.Stock.Copy, EditMenu);
			AddImageMenuItem (ItemPaste, Gtk.Stock.Paste, EditMenu);
			AddImageMenuItem (ItemDelete, Gtk.Stock.Delete, EditMenu);
			EditMenu.Add (new Gtk.SeparatorMenuItem());
			AddImageMenuItem (ItemSelectAll, Gtk.Stock.Yes, EditMenu);
			this.MainMenu.Add (EditItem);

			// Build out the Font Menu
			FontItem.Submenu = FontMenu;
			// Added with a plain Add, so unlike its neighbours this item has no icon.
			FontMenu.Add (ItemChangeFont);
			FontMenu.Add (new Gtk.SeparatorMenuItem());
			AddImageMenuItem (ItemLeftAlign, Gtk.Stock.JustifyLeft, FontMenu);
			AddImageMenuItem (ItemCenterAlign, Gtk.Stock.JustifyCenter, FontMenu);
			AddImageMenuItem (ItemRightAlign, Gtk.Stock.JustifyRight, FontMenu);
			FontMenu.Add (new Gtk.SeparatorMenuItem());
			FontMenu.Add (ItemUnderline);
			FontMenu.Add (ItemDoubleUnderline);
			FontMenu.Add (new Gtk.SeparatorMenuItem());
			FontMenu.Add (ItemItalic);
			this.MainMenu.Add (FontItem);

			// Build out the Tools Menu
			ToolsItem.Submenu = ToolsMenu;
			AddImageMenuItem (ItemInsertPic, Gtk.Stock.Apply, ToolsMenu);
			this.MainMenu.Add (ToolsItem);

			// Fires when the Font title is activated to open its submenu, so the check states are
			// current before an item is chosen.
			FontItem.Activated += new EventHandler (FontMenuPopup);
			ItemChangeFont.Activated += new EventHandler (this.ItemChangeFont_Clicked);
			ItemLeftAlign.Activated += new EventHandler (this.ItemLeftAlign_Clicked);
			ItemCenterAlign.Activated += new EventHandler (this.ItemCenterAlign_Clicked);
			ItemRightAlign.Activated += new EventHandler (this.ItemRightAlign_Clicked);
			ItemUnderline.Activated += new EventHandler (this.ItemUnderline_Clicked);
			ItemDoubleUnderline.Activated += new EventHandler (this.ItemDoubleUnderline_Clicked);
			ItemItalic.Activated += new EventHandler (this.ItemItalic_Clicked);
			ItemInsertPic.Activated += new EventHandler (this.ItemInsertPic_Clicked);

			// Build out the Toolbar
			CreateToolbar();
			// Sensitivity is turned on only by TextViewEx when a view gains focus.
			this.Sensitive = MainMenu.Sensitive = false;
		}

		/// <summary>
		/// Attaches a menu-size stock icon to the item and appends it to the given menu.
		/// </summary>
		private void AddImageMenuItem (ImageMenuItem NewItem, string stock_id, Menu SetMenu) {
			NewItem.Image = new Image (stock_id, IconSize.Menu);
			SetMenu.Add (NewItem);
		}

		private void ItemChangeFont_Clicked (object sender, EventArgs e) {
			// With no selection both iterators sit at the cursor, so the preview is empty and the
			// tag covers no text. They are kept, as the dialog can take the selection away.
			TextView.Buffer.GetSelectionBounds (out FontStart, out FontEnd);
			Gtk.FontSelectionDialog FontDialog = new Gtk.FontSelectionDialog ("Choose your Font");
			// The dialog is preset from the font description of the first tag found at the
			// selection start, if the start has any tag.
			if (FontStart.Tags.Length > 0) FontDialog.SetFontName (FontStart.Tags[0].FontDesc.ToString ());
			FontDialog.PreviewText = TextView.Buffer.GetText (FontStart, FontEnd, false);
			FontDialog.Response += new Gtk.ResponseHandler (this.OpenFont);
			// Run blocks until a response. OpenFont handles it and destroys the dialog.
			FontDialog.Run ();
		}

		/// <summary>
		/// Any response other than OK only destroys the dialog. Errors are printed, and the dialog
		/// is still destroyed.
		/// </summary>
		private void OpenFont (object sender, ResponseArgs args) {
			Gtk.FontSelectionDialog FontDialog = (Gtk.FontSelectionDialog) sender;
			if (args.ResponseId == Gtk.ResponseType.Ok) {
				try {
					// Each choice creates a new tag without a name, so fonts do not collide in the
					// buffer's table, and only OK applies it.
					Gtk.TextTag tagFont = new Gtk.TextTag (null);
					TextView.Buffer.TagTable.Add (tagFont);
					Pango.FontDescription FontDesc = Pango.FontDescription.FromString (FontDialog.FontName);
					tagFont.FontDesc = FontDesc;
					TextView.Buffer.ApplyTag (tagFont, FontStart, FontEnd);
					// A tag raises no Changed of its own, so the view is told to store the font.
					GLib.Signal.Emit (TextView.Buffer, "changed");
					// Sets the chosen font on the whole view, as well as tagging the saved range.
					TextView.ModifyFont (FontDesc);
					FontDesc.Free ();
				} catch (Exception fe) {
					Console.WriteLine (fe);
				}
			}
			FontDialog.Destroy ();
		}

		/// <summary>
		/// Returns at once while FontMenuPopup is setting the check items. The cast holds for views
		/// built by TextViewEx, whose buffer is a TVBuffer.
		/// </summary>
		private void SetActiveTag (string tag_name) {
			if (SettingChecks) return;
			// Focus goes back to the view before the tag is changed.
			TextView.GrabFocus ();
			TVBuffer buff = (TVBuffer) TextView.Buffer;
			buff.SetActiveTag (tag_name);
		}

		/// <summary>
		/// The six tag handlers only name a tag. FontMenuPopup reads back "underline",
		/// "doubleunderline" and "italic" by the same names.
		/// </summary>
		private void ItemLeftAlign_Clicked (object sender, EventArgs e) {
			SetActiveTag ("leftalign");
		}

		private void ItemCenterAlign_Clicked (object sender, EventArgs e) {
			SetActiveTag ("centeralign");
		}

		private void ItemRightAlign_Clicked (object sender, EventArgs e) {
			SetActiveTag ("rightalign");
		}

		private void ItemUnderline_Clicked (object sender, EventArgs e) {
			SetActiveTag ("underline");
		}

		private void ItemDoubleUnderline_Clicked (object sender, EventArgs e) {
			SetActiveTag ("doubleunderline");
		}

		private void ItemItalic_Clicked (object sender, EventArgs e) {
			SetActiveTag ("italic");
		}

		/// <summary>
		/// Run blocks until a response, and OpenPicture handles it and destroys the dialog.
		/// </summary>
		private void ItemInsertPic_Clicked (object sender, EventArgs e) {
			Gtk.FileChooserDialog ChooseFile = new FileChooserDialog ("Choose Picture File", null, FileChooserAction.Open, ButtonsType.Ok);
			ChooseFile.AddButton ("Cancel", Gtk.ResponseType.Cancel);
			ChooseFile.AddButton ("OK", Gtk.ResponseType.Ok);
			ChooseFile.Response += new Gtk.ResponseHandler (OpenPicture);
			ChooseFile.Run ();
		}

		private void OpenPicture (object sender, Gtk.ResponseArgs args) {
			Gtk.FileChooserDialog ChooseFile = (Gtk.FileChooserDialog) sender;
			// Inserts only on OK and only when the chosen path is an existing file.
			if ((args.ResponseId == Gtk.ResponseType.Ok) && (System.IO.File.Exists (ChooseFile.Filename))) {
				try {
					Gdk.Pixbuf NewPic = new Gdk.Pixbuf (ChooseFile.Filename);
					Gtk.TextIter start, end;
					TextView.Buffer.GetSelectionBounds (out start, out end);
					// The picture goes at the end of the selection, or at the cursor when nothing
					// is selected; the selected text is kept.
					TextView.Buffer.InsertPixbuf (ref end, NewPic);
				} catch (Exception e1) {
					// A file that cannot load as an image is reported on the console, and the
					// dialog is still destroyed.
					Console.WriteLine (e1);
				}
			}
			ChooseFile.Destroy ();
		}

		private void DestroyToolbar() {
			for (int i = 0; i < this.Children.Length; i++) {
				this.Children [i].Destroy ();
			}
			this.Destroy ();
		}

		/// <summary>
		/// Buttons are wired to the same handlers as the menu items. Underline and double underline
		/// share one stock icon and differ only in their tooltips.
		/// </summary>
		private void CreateToolbar() {
			Gtk.ToolButton TestButton = new Gtk.ToolButton (Gtk.Stock.DialogQuestion);
			Gtk.ToolButton btnChangeFont = new Gtk.ToolButton (Gtk.Stock.SelectFont);
			Gtk.ToolButton btnLeftAlign = new Gtk.ToolButton (Gtk.Stock.JustifyLeft);
			Gtk.ToolButton btnCenterAlign = new Gtk.ToolButton (Gtk.Stock.JustifyCenter);
			Gtk.ToolButton btnRightAlign = new Gtk.ToolButton (Gtk.Stock.JustifyRight);
			Gtk.ToolButton btnUnderline = new Gtk.ToolButton (Gtk.Stock.Underline);
			Gtk.ToolButton btnDoubleUnderline = new Gtk.ToolButton (Gtk.Stock.Underline);
			Gtk.ToolButton btnItalic = new Gtk.ToolButton (Gtk.Stock.Italic);
			Gtk.ToolButton btnInsertPic = new Gtk.ToolButton (Gtk.Stock.Yes);
			Gtk.Tooltips Tool_Tips = new Tooltips ();

			btnChangeFont.SetTooltip (Tool_Tips, "Change Font", "");
			btnLeftAlign.SetTooltip (Tool_Tips, "Left Align", "");
			btnCenterAlign.SetTooltip (Tool_Tips, "Center Align", "");
			btnRightAlign.SetTooltip (Tool_Tips, "Right Align", "");
			btnUnderline.SetTooltip (Tool_Tips, "Underline", "");
			btnDoubleUnderline.SetTooltip (Tool_Tips, "Double Underline", "");
			btnItalic.SetTooltip (Tool_Tips, "Italic", "");

			// Tooltips must be enabled on the toolbar for the SetTooltip texts above to show.
			this.IconSize = IconSize.SmallToolbar;
			this.Tooltips = true;

			this.Add (TestButton);
			this.Add (new SeparatorToolItem());
			this.Add (btnChangeFont);
			this.Add (new SeparatorToolItem());
			this.Add (btnLeftAlign);
			this.Add (btnCenterAlign);
			this.Add (btnRightAlign);
			this.Add (new SeparatorToolItem());
			this.Add (btnUnderline);
			this.Add (btnDoubleUnderline);
			this.Add (btnItalic);
			this.Add (new SeparatorToolItem());
			this.Add (new SeparatorToolItem());
			this.Add (btnInsertPic);
			this.ToolbarStyle = ToolbarStyle.Icons;

			btnChangeFont.Clicked += new EventHandler (this.ItemChangeFont_Clicked);
			btnLeftAlign.Clicked += new EventHandler (this.ItemLeftAlign_Clicked);
			btnCenterAlign.Clicked += new EventHandler (this.ItemCenterAlign_Clicked);
			btnRightAlign.Clicked += new EventHandler (this.ItemRightAlign_Clicked);
			btnUnderline.Clicked += new EventHandler (this.ItemUnderline_Clicked);
			btnDoubleUnderline.Clicked += new EventHandler (this.ItemDoubleUnderline_Clicked);
			btnItalic.Clicked += new EventHandler (this.ItemItalic_Clicked);
			btnInsertPic.Clicked += new EventHandler (this.ItemInsertPic_Clicked);
		}

		/// <summary>
		/// Check states follow the buffer's active tags, so the menu shows the current formatting
		/// without applying it.
		/// </summary>
		private void FontMenuPopup (object sender, EventArgs e) {
			// Setting Active on a check item emits Activated, which would otherwise reach
			// SetActiveTag and toggle the tag. newBuffer is the same TVBuffer that TextViewEx
			// installs as Buffer.
			SettingChecks = true;
			ItemUnderline.Active = TextView.newBuffer.IsActiveTag ("underline");
			ItemDoubleUnderline.Active = TextView.newBuffer.IsActiveTag ("doubleunderline");
			ItemItalic.Active = TextView.newBuffer.IsActiveTag ("italic");
			SettingChecks = false;
		}
	}
}
