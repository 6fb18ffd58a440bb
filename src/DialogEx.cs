/*
 * Builds a modal form dialog from a type string. The constructor chooses one builder method, which
 * packs labelled rows into the dialog's VBox. Each builder stores the widgets it creates in public
 * arrays, naming each widget after a data table column, so callers can find fields and fill them.
 * A "Delete" prefix reuses the same form: DeleteFormPrep1 adds a question above it before the
 * builder runs, and DeleteFormPrep2 afterwards replaces combo boxes with plain entries and greys
 * out and locks the entries and text views listed in the arrays. Cancel and OK buttons are added
 * last, so the dialog answers with ResponseType.Cancel or ResponseType.Ok.
 */
using System;
using System.Drawing;

using Gdk;
using Gtk;

namespace LessonPlanGtk
{
	/// <summary>
	/// Each builder fills only the arrays its form uses, and the Autofill arrays hold references to
	/// the same widget objects that appear in the main arrays.
	/// </summary>
	public class DialogEx : Dialog
	{
		// Holds controls for form
		public Label[] 				Labels;
		/// <summary>
		/// Index order follows the order in which the builder assigns entries, so callers reading
		/// by position depend on each builder's sequence.
		/// </summary>
		public Entry[] 				Entries;
		public TextView[]			TextViews;
		public TextViewPlus[]		TextViewExs;
		public ComboBoxEntryEx[]	ComboBoxEntryExs;

		//  Holds controls for autocompletion
		public Entry[]				AutofillEntries;
		public TextView[]			AutofillTextViews;
		public TextViewPlus[]		AutofillTextViewEx;
		public ComboBoxEntryEx[]	AutofillComboBoxEntryExs;

		/// <summary>
		/// One toolbar is created per dialog, and both TextViewPlus widgets built by Materials
		/// share it. Only Materials packs it into the dialog.
		/// </summary>
		internal TextViewEditor		TextEditToolbar;

		/// <summary>
		/// Light gray (220, 220, 220) that DeleteFormPrep2 sets as the base colour of locked
		/// fields.
		/// </summary>
		private Gdk.Color				NonEditableColor = new Gdk.Color(220, 220, 220);

		/// <summary>
		/// Builds the form DialogType names. A type that begins with "Delete" shows that form
		/// read-only under a question.
		/// </summary>
		public DialogEx(string DialogType)
		{
			// Callers loop over every control array, so each starts empty.
			Labels = new Label[0];
			Entries = new Entry[0];
			TextViews = new TextView[0];
			TextViewExs = new TextViewPlus[0];
			ComboBoxEntryExs = new ComboBoxEntryEx[0];
			AutofillEntries = new Entry[0];
			AutofillTextViews = new TextView[0];
			AutofillTextViewEx = new TextViewPlus[0];
			AutofillComboBoxEntryExs = new ComboBoxEntryEx[0];
			TextEditToolbar = new TextViewEditor();

			// Example: "DeleteGoals" starts with the six-character "Delete", so Substring(6)
			// leaves FormType as "Goals". The question label must be packed before the builder
			// runs so that it sits above the form.
			string FormType = DialogType;
			if (DialogType.StartsWith("Delete"))
			{
				DeleteFormPrep1(DialogType);
				FormType = DialogType.Substring(6);
			}

			// A FormType that matches no case builds no fields, and the dialog then holds only the
			// buttons (plus the question label in delete mode).
			switch (FormType)
			{
				case "Goals":
					Goals();
					break;
				case "Key Questions":
					Questions();
					break;
				case "Materials and Assessments":
					Materials();
					break;
				case "Standards":
				case "StandardsList":
					StandardsList();
					break;
				case "Days":
					Days();
					break;
				case "ClassNames":
					ClassNames();
					break;
				case "AddField":
					AddField();
					break;
			}

			// FormType differs from DialogType only when the prefix was stripped. DeleteFormPrep2
			// must run after the builder because it works on the arrays the builder filled.
			if (FormType != DialogType)
			{
				DeleteFormPrep2();
			}
			AddButton("Cancel", ResponseType.Cancel);
			AddButton("OK", ResponseType.Ok);
		}
		
		public void DeleteFormPrep1(string DialogType)
		{
			// Create a delete label for this table
			Label l = new Label();

			// Drops "Delete" and the final character: "DeleteGoals" (length 11) gives Substring(6,
			// 4) = "Goal". DialogType needs at least seven characters, otherwise the length is
			// negative and Substring throws.
			l.Text = "Are you sure you want to delete this " + DialogType.Substring(6, DialogType.Length - 7) + "?";
			// Replaces the plain text with bold, large Pango markup.
			SetLabelSize(l, "large");
			VBox.Add(l);
			VBox.SetChildPacking(l, false, false, 2, PackType.Start);
		}

		public void DeleteFormPrep2()
		{
			// Join combobox into text entry widget
			int entriesi;

			// Rebuild entries for comboentryex
			if(ComboBoxEntryExs.Length > 0)
			{
				// Keeps the old count so the new entries are appended after the existing ones. In
				// Materials, for example, 4 entries and 1 combo give a 5-slot array with the
				// combo's replacement at index 4.
				entriesi = Entries.Length;
				Entry[] temp = new Entry[Entries.Length + ComboBoxEntryExs.Length];
				Entries.CopyTo(temp, 0);
				Entries = temp;
			
				for (int i = 0; i < ComboBoxEntryExs.Length; ++i)
				{ 
					// The plain entry copies the combo's Name and current text, so code that looks
					// fields up by name still finds the value. It goes into the combo's parent,
					// which the cast assumes is an HBox, as it is in Goals and Materials.
					Entries[entriesi + i] = new Entry();
					Entries[entriesi + i].Name = ComboBoxEntryExs[i].Name;
					Entries[entriesi + i].Text = ComboBoxEntryExs[i].myEntry.Text;
					HBox hbox = (HBox)ComboBoxEntryExs[i].Parent;
					hbox.Add(Entries[entriesi + i]);
					
					// The combo is destroyed after its replacement is added, so the row keeps a
					// widget in the same box.
					ComboBoxEntryExs[i].Destroy();
				}
				ComboBoxEntryExs = new ComboBoxEntryEx[0];
			}

			// Change entries to editable false
			for (int i = 0; i < Entries.Length; ++i)
			{
				// Both flags are cleared, so the field can neither be edited nor reached with the
				// keyboard.
				Entries[i].Editable = false;
				Entries[i].CanFocus = false;
				// Change color to gray background
				Entries[i].ModifyBase(StateType.Normal, NonEditableColor);
			}
			for (int i = 0; i < TextViews.Length; ++i)
			{
				TextViews[i].Editable = false;
				TextViews[i].CanFocus = false;
				// Change color to gray background
				TextViews[i].ModifyBase(StateType.Normal, NonEditableColor);
			}
			// Change textviewex to editable false
			for (int i = 0; i < TextViewExs.Length; ++i)
			{
				// TextViewPlus wraps a TextView, so the flags and colour go on that inner view.
				TextViewExs[i].TextView.Editable = false;
				TextViewExs[i].TextView.CanFocus = false;
				// Change color to gray background
				TextViewExs[i].TextView.ModifyBase(StateType.Normal, NonEditableColor);
			}
		}

		public void Goals()
		{
			Title = "Goal";

			// Set ComboBoxEntryExs
			ComboBoxEntryExs = new ComboBoxEntryEx[1];
			AutofillComboBoxEntryExs = new ComboBoxEntryEx[1];

			// Set TextViews
			TextViews = new TextView[1];

			// A table instance is created only to read its column names, so labels and widget
			// Names match the data columns.
			LessonData.GoalsDataTable table = new LessonData.GoalsDataTable();
			Label type = new Label(table.TypeColumn.ColumnName);

			// The four items are suggestions in a combo entry, and the caller reads the entry text
			// from ComboBoxEntryExs[0].
			ComboBoxEntryEx typeentry = new ComboBoxEntryEx();
			typeentry.AppendText("Understanding");
			typeentry.AppendText("Skill");
			typeentry.AppendText("Content");
			typeentry.AppendText("Other");
			typeentry.Name = table.TypeColumn.ColumnName;

			HBox typebox = new HBox();
			typebox.Add(type);
			typebox.Add(typeentry);
			// Width 75 matches the label width used by the AddRegular helpers, so captions line
			// up.
			type.WidthRequest = 75;
			// The label keeps its natural size while the combo expands to fill the row.
			typebox.SetChildPacking(type, false, false, 2, PackType.Start);
			typebox.SetChildPacking(typeentry, true, true, 2, PackType.Start);

			VBox.Add(typebox);
			VBox.SetChildPacking(typebox, false, false, 2, PackType.Start);

			ComboBoxEntryExs[0] = typeentry;
			AutofillComboBoxEntryExs[0] = typeentry;

			TextViews[0] = AddRegularTextView(table.DescriptionColumn.ColumnName);
			TextViews[0].HeightRequest = 100;
			TextViews[0].WrapMode = WrapMode.Word;
		}

		public void Questions()
		{
			Title = "Question";

			// Set TextViews
			TextViews = new TextView[2];

			// Set autocompletion textviews
			AutofillTextViews = new TextView[1];

			// Only the question view is offered for autocompletion; the answer view is not in
			// AutofillTextViews.
			LessonData.QuestionsDataTable table = new LessonData.QuestionsDataTable();
			TextViews[0] = AddRegularTextView(table.QuestionColumn.ColumnName);
			TextViews[0].HeightRequest = 50;
			TextViews[0].WidthRequest = 200;
			TextViews[0].WrapMode = WrapMode.Word;
			AutofillTextViews[0] = TextViews[0];

			TextViews[1] = AddRegularTextView(table.AnswerColumn.ColumnName);
			TextViews[1].HeightRequest = 100;
			TextViews[1].WidthRequest = 200;
			TextViews[1].WrapMode = WrapMode.Word;
		}

		public void Materials()
		{
			Title = "Material/Assessment";

			// Set TextEditToolBar
			VBox.Add(TextEditToolbar);
			// The toolbar is packed before the notebook, so it sits above both pages that hold
			// TextViewPlus editors.
			VBox.SetChildPacking(TextEditToolbar, false, false, 0, PackType.Start);
			
			// Create a notebook
			Notebook notebook = new Notebook();
			
			// Overview
			Label overviewLabel = new Label("Overview");
			VBox overviewPage = new VBox();
			
			// Title
			HBox TitleBox = new HBox();
			Label TitleLabel = new Label("Title");
			Entry TitleEntry = new Entry();
			TitleEntry.Name = "Title";
			TitleBox.Add(TitleLabel);
			TitleBox.Add(TitleEntry);
			TitleLabel.WidthRequest = 75;
			TitleBox.SetChildPacking(TitleLabel, false, false, 3, PackType.Start);
			TitleBox.SetChildPacking(TitleEntry, true, true, 3, PackType.Start);

			// Type
			HBox TypeBox = new HBox();
			Label TypeLabel = new Label("Type");
			ComboBoxEntryEx TypeEntry = new ComboBoxEntryEx();
			TypeEntry.AppendText("Assessment");
			TypeEntry.AppendText("Material");
			TypeEntry.AppendText("Source");
			TypeEntry.AppendText("Textbook");
			TypeEntry.AppendText("Homework");
			TypeEntry.AppendText("Quiz");
			TypeEntry.AppendText("Test");
			TypeEntry.AppendText("Exam");
			TypeEntry.AppendText("Overhead");
			TypeEntry.AppendText("Program");
			TypeEntry.AppendText("On-line material");
			TypeEntry.Name = "Type";
			TypeBox.Add(TypeLabel);
			TypeBox.Add(TypeEntry);
			TypeLabel.WidthRequest = 75;
			TypeBox.SetChildPacking(TypeLabel, false, false, 3, PackType.Start);
			TypeBox.SetChildPacking(TypeEntry, true, true, 3, PackType.Start);

			// Document
			HBox DocumentBox = new HBox();
			Label DocumentLabel = new Label("FileName");
			// Only the composite's inner Entry is stored in Entries (index 1), so the chosen path
			// is read like any other entry under the Name "FileName".
			FileChooser DocumentEntry = new FileChooser();
			DocumentBox.Add(DocumentLabel);
			DocumentBox.Add(DocumentEntry);
			DocumentLabel.WidthRequest = 75;
			// Only the label's packing is set here; DocumentEntry keeps the HBox's default
			// packing.
			DocumentBox.SetChildPacking(DocumentLabel, false, false, 3, PackType.Start);

			// Description
			HBox DescriptionBox = new HBox();
			Label DescriptionLabel = new Label("Description");
			TextViewPlus DescriptionEntry = new TextViewPlus(TextEditToolbar);
			DescriptionEntry.Name = "Description";
			DescriptionBox.Add(DescriptionLabel);
			DescriptionBox.Add(DescriptionEntry);
			DescriptionLabel.WidthRequest = 75;
			DescriptionBox.SetChildPacking(DescriptionLabel, false, false, 3, PackType.Start);
			DescriptionBox.SetChildPacking(DescriptionEntry, true, true, 3, PackType.Start);

			overviewPage.Add(TitleBox);
			overviewPage.Add(TypeBox);
			overviewPage.Add(DocumentBox);
			overviewPage.Add(DescriptionBox);
			overviewPage.SetChildPacking(TitleBox, false, false, 3, PackType.Start);
			overviewPage.SetChildPacking(TypeBox, false, false, 3, PackType.Start);
			overviewPage.SetChildPacking(DocumentBox, false, false, 3, PackType.Start);
			overviewPage.SetChildPacking(DescriptionBox, false, false, 3, PackType.Start);

			// Insert Overview into 1st position of Notebook
			notebook.InsertPage(overviewPage, overviewLabel, 0);


			// Source
			Label sourceLabel = new Label("Source");
			VBox sourcePage = new VBox();
			HBox SourceBox = new HBox();
			HBox LocationBox = new HBox();
			Label SourceLabel = new Label("Source Title");
			Entry SourceEntry = new Entry();
			SourceEntry.Name = "Source";
			SourceBox.Add(SourceLabel);
			SourceBox.Add(SourceEntry);
			SourceLabel.WidthRequest = 75;
			SourceBox.SetChildPacking(SourceLabel, false, false, 3, PackType.Start);
			SourceBox.SetChildPacking(SourceEntry, true, true, 3, PackType.Start);
			Label LocationLabel = new Label("Location");
			Entry LocationEntry = new Entry();
			LocationEntry.Name = "Location";
			LocationBox.Add(LocationLabel);
			LocationBox.Add(LocationEntry);
			LocationLabel.WidthRequest = 75;
			LocationBox.SetChildPacking(LocationLabel, false, false, 3, PackType.Start);
			LocationBox.SetChildPacking(LocationEntry, true, true, 3, PackType.Start);
			sourcePage.Add(SourceBox);
			sourcePage.Add(LocationBox);
			sourcePage.SetChildPacking(SourceBox, false, false, 3, PackType.Start);
			sourcePage.SetChildPacking(LocationBox, false, false, 3, PackType.Start);

			// Insert Source into 2nd position of Notebook
			notebook.InsertPage(sourcePage, sourceLabel, 1);

			// Other
			Label otherLabel = new Label("Document");
			TextViewPlus OtherEntry = new TextViewPlus(TextEditToolbar);
			OtherEntry.Name = "Document";
			
			VBox otherPage = new VBox();
			otherPage.Add(OtherEntry);
			
			// Insert Other into 3rd position of Notebook
			notebook.InsertPage(otherPage, otherLabel, 2);

			// Set Dialog objects with controls
			Entries = new Entry[4];
			TextViewExs = new TextViewPlus[2];
			ComboBoxEntryExs = new ComboBoxEntryEx[1];
			AutofillComboBoxEntryExs = new ComboBoxEntryEx[1];
			
			// Order is Title, FileName, Source, Location. Callers using indexes depend on this
			// order, and DeleteFormPrep2 appends after it.
			Entries[0] = TitleEntry;
			Entries[1] = DocumentEntry.FileName;
			Entries[2] = SourceEntry;
			Entries[3] = LocationEntry;
			TextViewExs[0] = DescriptionEntry;
			TextViewExs[1] = OtherEntry;
			ComboBoxEntryExs[0] = TypeEntry;
			AutofillComboBoxEntryExs[0] = TypeEntry;
			
			// pack the table into the dialog
			VBox.Add(notebook);
		}

		public void ClassNames()
		{
			Title = "Class";

			// Set Entries
			Entries = new Entry[1];
			
			LessonData.ClassPlansDataTable t = new LessonData.ClassPlansDataTable();

			// A single entry named after the class names column, with no autocompletion.
			Entries[0] = AddRegularEntryBox(t.ClassNamesColumn.ColumnName);
		}

		public void Days()
		{
			Title = "Edit Day Label";

			// Set Labels
			Labels = new Label[1];

			// Set Entries
			Entries = new Entry[1];
			
			LessonData.DaysDataTable t = new LessonData.DaysDataTable();

			// The date appears as a read-only label inside AddIDBox's tinted strip, and only the
			// description can be edited.
			Labels[0] = AddIDBox(t.SchoolDateColumn.ColumnName, "Date: ");
			Entries[0] = AddRegularEntryBox(t.DescriptionColumn.ColumnName);
		}

		/// <summary>
		/// Serves both "Standards" and "StandardsList" and sets no Title. The first four entries
		/// are offered for autocompletion, while the Standard entry at index 4 is not.
		/// </summary>
		private void StandardsList()
		{
			// Set Labels
			Labels = new Label[1];

			// Set Entries
			Entries = new Entry[5];
			
			// Set TextViews
			TextViews = new TextView[1];
			
			// Set standard autocompletion controls
			AutofillEntries = new Entry[4];
			
			LessonStandards.StandardsDataTable standarddt = new LessonStandards.StandardsDataTable();
			Labels[0] = AddIDBox(standarddt.StandardIDColumn.ColumnName, "Standard ID: ");
			
			Entries[0] = AddRegularEntryBox(standarddt.RegionColumn.ColumnName);
			AutofillEntries[0] = Entries[0];
			
			Entries[1] = AddRegularEntryBox(standarddt.SubjectColumn.ColumnName);
			AutofillEntries[1] = Entries[1];
			
			Entries[2] = AddRegularEntryBox(standarddt.LevelColumn.ColumnName);
			AutofillEntries[2] = Entries[2];
			
			Entries[3] = AddRegularEntryBox(standarddt.CategoryColumn.ColumnName);
			AutofillEntries[3] = Entries[3];
			
			Entries[4] = AddRegularEntryBox(standarddt.StandardColumn.ColumnName);
			
			TextViews[0] = AddRegularTextView(standarddt.DescriptionColumn.ColumnName);
		    TextViews[0].HeightRequest = 100;
			TextViews[0].WrapMode = WrapMode.Word;
		}

		/// <summary>
		/// Add a box with a property name and value; used for ID, which can't be edited
		/// </summary>
		private Label AddIDBox(string ColumnName, string LabelName)
		{
			// Add a box with a property name and value; used for ID, which can't be edited

			// Set up an event box with a yellow background
			Gtk.EventBox evbId = new Gtk.EventBox();
			// Copies the R, G and B bytes of System.Drawing's PaleGoldenrod into a Gdk.Color. The
			// event box supplies the background because a GTK label has no window of its own to
			// paint.
			evbId.ModifyBg(Gtk.StateType.Normal, new Gdk.Color(System.Drawing.Color.PaleGoldenrod.R, System.Drawing.Color.PaleGoldenrod.G, System.Drawing.Color.PaleGoldenrod.B));

			// Add HBox1 to event box
			Gtk.HBox HBox1 = new HBox();
			evbId.Add(HBox1);

			// Add label and entry to HBox1
			Label lblDataName = new Label(LabelName);
			// Right-aligns the caption text within its space in the row.
			lblDataName.Xalign = 1;
			Label lblData = new Label();
			// The value label carries the column name as its Name and is returned, so the caller
			// can set its text later.
			lblData.Name = ColumnName;
			HBox1.Add(lblDataName);
			HBox1.Add(lblData);
			HBox1.SetChildPacking(lblData, false, false, 2, PackType.Start);
			
			// Add event box to VBox1; set the VBox1 properties
			VBox.Add(evbId);
			VBox.SetChildPacking(evbId, false, false, 2, PackType.Start);

			return lblData;
		}
		private Entry AddRegularEntryBox(string ColumnName)
		{
			// Add a regular entry box to VBox1.
			HBox HBox = new HBox();
			
			Label lbl = new Label(ColumnName);
			lbl.WidthRequest = 75;
			
			Entry ent = new Entry();
			ent.Name = ColumnName;
			
			// Add controls to HBox
			HBox.Add(lbl);
			HBox.Add(ent);
			
			// pack the HBox into the VBox
			HBox.SetChildPacking(lbl, false, false, 2, PackType.Start);
			VBox.Add(HBox);
			VBox.SetChildPacking(HBox, false, false, 2, PackType.Start);
			
			return ent;
		}
		/// <summary>
		/// Works like AddRegularEntryBox but returns an empty Label, named after the column, that
		/// displays the value instead of an editable entry.
		/// </summary>
		private Label AddRegularLabelBox(string ColumnName, string LabelName)
		{
			// Add a regular label box to VBox1.
			HBox HBox = new HBox();
			
			Label lbl = new Label(LabelName);
			lbl.WidthRequest = 75;
			
			Label ent = new Label();
			ent.Name = ColumnName;
			
			// Add controls to HBox
			HBox.Add(lbl);
			HBox.Add(ent);
			
			// pack the HBox into the VBox
			HBox.SetChildPacking(lbl, false, false, 2, PackType.Start);
			VBox.Add(HBox);
			VBox.SetChildPacking(HBox, false, false, 2, PackType.Start);
			
			return ent;
		}
		private TextView AddRegularTextView(string ColumnName)
		{
			// Add a regular text view to VBox1.
			HBox HBox = new HBox();
			
			Label lbl = new Label(ColumnName);
			lbl.WidthRequest = 75;
			
			// The TextView is wrapped in a ScrolledWindow, and the scrolled window, not the view,
			// is what goes into the row.
			TextView ent = new TextView();
			ScrolledWindow scrollForTextBoxes = new ScrolledWindow();
			scrollForTextBoxes.ShadowType = ShadowType.EtchedIn;
			scrollForTextBoxes.Add(ent);
			ent.Name = ColumnName;
			ent.BorderWidth = 1;
			
			// Add controls to HBox
			HBox.Add(lbl);
			HBox.Add(scrollForTextBoxes);
			
			// pack the HBox into the VBox
			HBox.SetChildPacking(lbl, false, false, 2, PackType.Start);
			VBox.Add(HBox);
			// Unlike entry rows, text-view rows expand, so extra vertical space goes to the text
			// areas.
			VBox.SetChildPacking(HBox, true, true, 2, PackType.Start);
			
			return ent;
		}
		
		private void AddField()
		{
			Title = "Custom Field";

			// Set Entries
			Entries = new Entry[1];
			
			LessonData.FieldsDataTable t = new LessonData.FieldsDataTable();

			// A single entry named after the field name column, which holds the custom field's
			// name.
			Entries[0] = AddRegularEntryBox(t.FieldNameColumn.ColumnName);
		}

		private void SetLabelSize(Label ChangeLabel, string TextSize)
		{
			// The label's current text is inserted unescaped into the markup, so it must not
			// contain markup characters. TextSize must be a Pango size value such as "large".
			ChangeLabel.Markup = "<b><span size='" + TextSize + "'>" + ChangeLabel.Text + "</span></b>";
		}
	}
}
