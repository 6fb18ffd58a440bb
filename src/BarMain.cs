/*
 * Builds the main toolbar: a fixed row of stock buttons for file, clipboard, selection, undo/redo
 * and weekly-plan actions, grouped by separators. The buttons are public fields so the owning
 * window can attach Clicked handlers. This class only creates, labels and orders them.
 */
using Gtk;
using Gdk;
namespace LessonPlanGtk
	{
		public class BarMain : Gtk.Toolbar
			{
				public Tooltips ToolBar1tips = new Tooltips();
				public ToolButton BtnNewDoc = new ToolButton(Stock.New);
				public ToolButton BtnOpenDoc = new ToolButton(Stock.Open);
				public ToolButton BtnSaveDoc = new ToolButton(Stock.Save);
				public ToolButton BtnPrintDoc = new ToolButton(Stock.Print);
				public ToolButton ToolCut = new ToolButton(Stock.Cut);
				public ToolButton ToolCopy = new ToolButton(Stock.Copy);
				public ToolButton ToolPaste = new ToolButton(Stock.Paste);
				public ToolButton ToolDelete = new ToolButton(Stock.Delete);
				/// <summary>
				/// Select All and Weekly Plans get an explicit image and label here rather than a
				/// stock item.
				/// </summary>
				public ToolButton ToolSelectAll = new ToolButton(new Gtk.Image(Gtk.Stock.Yes,Gtk.IconSize.SmallToolbar),"Select All");
				public ToolButton ToolUndo = new ToolButton(Stock.Undo);
				public ToolButton ToolRedo = new ToolButton(Stock.Redo);
				public ToolButton BtnTogLessonWeekly = new ToolButton(new Gtk.Image("Weekly",Gtk.IconSize.SmallToolbar),"Weekly Plans");

				public BarMain()
				{
					// Every tooltip is registered with the one Tooltips group held in
					// ToolBar1tips.
					BtnNewDoc.SetTooltip(ToolBar1tips, "New Lesson Plan Database","");
					BtnOpenDoc.SetTooltip(ToolBar1tips, "Open Lesson Plan Database","");
					BtnSaveDoc.SetTooltip(ToolBar1tips, "Save Lesson Plan Database","");
					BtnPrintDoc.SetTooltip(ToolBar1tips, "Print","");
					ToolCut.SetTooltip(ToolBar1tips, "Cut","");
					ToolCopy.SetTooltip(ToolBar1tips, "Copy","");
					ToolPaste.SetTooltip(ToolBar1tips, "Paste","");
					ToolDelete.SetTooltip(ToolBar1tips, "Delete","");
					ToolSelectAll.SetTooltip(ToolBar1tips,"Select All","");
					ToolUndo.SetTooltip(ToolBar1tips, "Undo","");
					ToolRedo.SetTooltip(ToolBar1tips, "Redo","");
					BtnTogLessonWeekly.SetTooltip(ToolBar1tips,"Weekly Plans","");
					
					
					// The order of the Add calls is the display order, and each SeparatorToolItem
					// closes a group.
					Add(BtnNewDoc);
					Add(BtnOpenDoc);
					Add(BtnSaveDoc);
					Add(BtnPrintDoc);
					Add(new SeparatorToolItem());
					Add(ToolCut);
					Add(ToolCopy);
					Add(ToolPaste);
					Add(ToolDelete);
					Add(new SeparatorToolItem());
					Add(ToolSelectAll);
					Add (new SeparatorToolItem());
					Add(ToolUndo);
					Add(ToolRedo);
					Add(new SeparatorToolItem());
					Add(BtnTogLessonWeekly);
					
					// Turns on tooltip display for the whole toolbar.
					Tooltips = true;
				}
			}
	}
