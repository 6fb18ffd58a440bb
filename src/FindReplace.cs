/*
 * Builds a framed find and replace bar: a Find row with close, entry, Next, Previous and Match
 * Case controls, and a Replace row that can be shown or hidden. Typing keeps SearchString in step
 * with the find text, lowercased unless Match Case is ticked, and switches buttons on or off:
 * Next, Previous and Highlight need find text, Replace needs both entries. The buttons and entries
 * are public and have no search handlers here, so the owning window wires up what they do. The
 * frame starts hidden, and the close button only hides it.
 */
using System;
using Gtk;
using Gdk;


namespace LessonPlanGtk
{
	public class FindReplace:Frame
	{
		public Button NextBtn;
		public Button PreviousBtn;
		public Button HighlightBtn;
		
		public Button ReplaceBtn;
		
		public CheckButton MatchCase = new CheckButton("Match Case");
		
		public String SearchString ="";
		
		Entry FindEntry = new Entry("");
		
		public Button ShowReplaceBtn = new Button();
		
		public Entry ReplaceEntry = new Entry("");
		internal Gtk.Arrow ReplaceArrow = new Arrow(ArrowType.Down,Gtk.ShadowType.EtchedOut);
		internal Gtk.Label ReplaceArrowlb = new Label("Show Replace");

		HBox Find = new HBox();
		HBox Replace = new HBox();
		
		public int ID =0;
		/// <summary>
		/// ID and StartObject are public slots not read in this file.
		/// </summary>
		public object StartObject=null;
		
		public FindReplace(Gtk.IconSize Size):base("Find")
		{
			Visible=false;
			BorderWidth=2;
			ShadowType=Gtk.ShadowType.EtchedIn;
			
			Gtk.VBox Box1 = new VBox();
			
			this.Add(Box1);
			
			Box1.Add(Find);
			Box1.Add(Replace);
			
			Box1.SetChildPacking(Find,false,false,0,PackType.Start);
			Box1.SetChildPacking(Replace,false,false,0,PackType.Start);
			
			Gtk.ToolButton CloseTB = new ToolButton(Gtk.Stock.Close);
			CloseTB.Clicked +=new EventHandler(CloseClicked);
			
			Find.Add(CloseTB);
			Find.SetChildPacking(CloseTB,false,false,0,PackType.Start);
			
			Gtk.Label FindLabel = new Label("Find:");
			FindLabel.Xalign=1;
			FindLabel.WidthRequest =42;
			
			FindLabel.Xpad=3;
			
			FindEntry.WidthRequest=125;
			
			Gtk.HBox FindBox = new HBox();
			FindBox.Add(FindLabel);
			FindBox.Add(FindEntry);
			
			Find.Add(FindBox);
			Find.SetChildPacking(FindBox,false,false,0,PackType.Start);
			
			NextBtn = MakeBtn("Next","Find Next",Size);
			
			Find.Add(NextBtn);
			Find.SetChildPacking(NextBtn,false,false,0,PackType.Start);

			PreviousBtn = MakeBtn("Previous","Find Previous",Size);
			
			Find.Add(PreviousBtn);
			Find.SetChildPacking(PreviousBtn,false,false,0,PackType.Start);

			HighlightBtn = MakeBtn("Highlight","Highlight",Size);
			
			Find.Add(MatchCase);
			
			Find.SetChildPacking(MatchCase,false,false,0,PackType.Start);
			
			
			ReplaceArrowlb.Xpad=3;
			
			Gtk.HBox ArrowBox = new HBox();
			ArrowBox.Add(ReplaceArrow);
			ArrowBox.Add(ReplaceArrowlb);
			ShowReplaceBtn.Add(ArrowBox);
			
			ShowReplaceBtn.Relief= ReliefStyle.None;
			
			ShowReplaceBtn.Clicked +=new EventHandler(ShowReplaceClicked);
			
			Find.Add(ShowReplaceBtn);
			Find.SetChildPacking(ShowReplaceBtn,false,false,0, PackType.Start );
			
			//Create the Replace Line
			
			Gtk.Label ReplaceLabel = new Label("Replace with:");
			ReplaceLabel.Xalign=1;
			ReplaceLabel.WidthRequest =75;
			
			ReplaceLabel.Xpad=3;
			
			ReplaceEntry.WidthRequest=125;
			
			Gtk.HBox ReplaceBox = new HBox();
			ReplaceBox.Add(ReplaceLabel);
			ReplaceBox.Add(ReplaceEntry);
			
			Replace.Add(ReplaceBox);
			Replace.SetChildPacking(ReplaceBox,false,false,0,PackType.Start);
			
			ReplaceBtn = MakeBtn("Replace","Replace",Size);
			Replace.Add(ReplaceBtn);
			Replace.SetChildPacking(ReplaceBtn,false,false,0,PackType.Start);
			
			ReplaceEntry.Changed +=new EventHandler(ReplaceChanged);
			FindEntry.Changed +=new EventHandler(EntryChanged);
			
			MatchCase.Clicked +=new EventHandler(MatchCaseChanged);
			
		}
		Gtk.Button MakeBtn(string ImageName, string Label, Gtk.IconSize Size)
		{
			// ImageName is used as a stock icon id, so "Next" must name a registered stock icon at
			// the given size.
			Gtk.Image img = new Gtk.Image(ImageName,Size);
			Gtk.Label lab = new Label(Label);
			lab.Xpad=3;
			
			Gtk.Button Btn = new Button();
			// Every button starts insensitive; EntryChanged and ReplaceChanged enable them once
			// there is text.
			Btn.State=StateType.Insensitive;
			Btn.Relief = ReliefStyle.None;
			
			Gtk.HBox Box1 = new HBox();
			Box1.Add(img);
			Box1.Add(lab);

			Btn.Add(Box1);
			
			// Clicking does not take focus, so the caret stays in the find entry between searches.
			Btn.FocusOnClick=false;
			
			return Btn;
		}

		public void ReplaceVisible(Boolean visible)
		{
			if(visible)
			{
				ReplaceArrow.ArrowType = ArrowType.Up;
				ReplaceArrowlb.Text="Hide Replace";
				Replace.Visible=true;
			}
			else
			{
				ReplaceArrow.ArrowType = ArrowType.Down;
				ReplaceArrowlb.Text="Show Replace";
				Replace.Visible=false;
			}
		}
		void ShowReplaceClicked(object sender, EventArgs e)
		{
			// The current state is read from the label text, so ReplaceVisible must keep these
			// exact strings.
			if(ReplaceArrowlb.Text=="Show Replace")
			{
				ReplaceVisible(true);
			}
			else
			{
				ReplaceVisible(false);
			}
		}
		void CloseClicked(object sender, EventArgs e)
		{
			Visible=false;
		}
		void EntryChanged(object sender, EventArgs e)
		{
			// SearchString is recomputed on each keystroke, so "AbC" without Match Case becomes
			// "abc".
			MatchCaseChanged(sender,e);
			if(FindEntry.Text.Length > 0)
			{
				NextBtn.Sensitive =true;
				PreviousBtn.Sensitive=true;
				HighlightBtn.Sensitive =true;
			}
			else
			{
				NextBtn.State=StateType.Insensitive;
				PreviousBtn.State=StateType.Insensitive;
				HighlightBtn.State=StateType.Insensitive;
			}
		
			// A find-text change can enable or disable Replace too, since it needs both entries
			// non-empty.
			ReplaceChanged(sender,e);
		}
		void MatchCaseChanged(object sender, EventArgs e)
		{
			if(MatchCase.Active)
			{
				SearchString = FindEntry.Text;
			}
			else
			{
				SearchString= FindEntry.Text.ToLower();
			}
			
		}
		void ReplaceChanged(object sender, EventArgs e)
		{
		
			// An empty replacement text keeps Replace disabled even when find text is present.
			if(FindEntry.Text.Length > 0 && ReplaceEntry.Text.Length > 0)
			{
				ReplaceBtn.Sensitive =true;
			}
			else
			{
				ReplaceBtn.State=StateType.Insensitive;
			}
			
		}
	}
}
