/*
 * Checks rich text in the lesson text boxes. One test applies italic, underline, centering, a
 * picture and a font through the text toolbar, then checks they survive a change of record and a
 * save and reopen. Other tests call TVBufferArchiver directly: XML round trips, fallback to plain
 * text, and RTF turned into HTML and then into tagged text. A theory opens old files whose RTF
 * text columns become custom fields.
 */
using System;
using System.IO;
using System.Linq;
using Gtk;
using Xunit;

namespace LessonPlanGtk.Tests
{
	public class RichTextTest
	{
		[Fact]
		public void FormattingAndPicturesStayAcrossRecordsAndFiles ()
		{
			string myFolder = Path.Combine (Path.GetTempPath (), "lp-rich-" + Guid.NewGuid ().ToString ("N"));
			Directory.CreateDirectory (myFolder);
			string myPicture = Path.Combine (myFolder, "pic.png");
			// A 4×3 RGB picture; its width of 4 identifies it when AssertFormatted checks offset
			// 20.
			new Gdk.Pixbuf (Gdk.Colorspace.Rgb, false, 8, 4, 3).Save (myPicture, "png");

			MainForm myForm = Gui.Start ();
			TextViewEditor myTools = myForm.TextEditToolbar;
			TextView myPurpose = ((TextViewPlus) myForm.myCustoms [0]).TextView;
			// Both toolbar and its menu stay insensitive until a text box has taken focus.
			Assert.False (myTools.Sensitive || myTools.MainMenu.Sensitive, "no box has had focus yet");
			myPurpose.GrabFocus ();
			myPurpose.Buffer.InsertAtCursor ("one two three\nmiddle");

			// In "one two three\nmiddle", offsets 4–7 cover "two", 8–13 "three" plus the newline,
			// 16 lies inside "middle" and 20 is the end.
			Select (myPurpose, 4, 7);
			myTools.ItemItalic.Activate ();
			Select (myPurpose, 8, 13);
			myTools.ItemUnderline.Activate ();
			Select (myPurpose, 16, 16);
			// Centering takes a cursor rather than a range; AssertFormatted finds the centeralign
			// tag at offset 16 on the second line.
			myTools.ItemCenterAlign.Activate ();
			Select (myPurpose, 20, 20);
			Gui.Answer<FileChooserDialog> (ResponseType.Ok, myDialog => myDialog.SetFilename (myPicture));
			myTools.ItemInsertPic.Activate ();
			Select (myPurpose, 0, 3);
			Gui.Answer<FontSelectionDialog> (ResponseType.Ok, myDialog => { myDialog.SetFontName ("Serif Bold 14"); Gui.Find<Entry> (myDialog).Last ().SelectRegion (0, -1); });
			myTools.ItemChangeFont.Activate ();
			// A new record and then First leaves the first record and returns to it. The box is
			// fetched again afterwards instead of reusing the old reference.
			Gui.Click (myForm.BtnNewRecord);
			Gui.Click (myForm.BtnFirstRecord);
			myPurpose = ((TextViewPlus) myForm.myCustoms [0]).TextView;
			AssertFormatted (myPurpose.Buffer);
			Select (myPurpose, 4, 7);
			myPurpose.GrabFocus ();
			// Activating the font menu refreshes the check items from the selection: "two" shows
			// italic on and underline off, and "middle" shows italic off.
			myTools.FontItem.Activate ();
			Assert.True (myTools.ItemItalic.Active);
			Assert.False (myTools.ItemUnderline.Active);
			Select (myPurpose, 14, 20);
			myTools.FontItem.Activate ();
			Assert.False (myTools.ItemItalic.Active);

			Gui.Answer<FileChooserDialog> (ResponseType.Ok, myDialog => { myDialog.SetCurrentFolder (myFolder); myDialog.CurrentName = "rich.lp1"; });
			myForm.FileItem.ItemSaveAs.Activate ();
			myForm.FileItem.ItemNew.Activate ();
			// New must leave the purpose box empty, so the formatting checked after Open can only
			// come from the saved file.
			Assert.Equal ("", ((TextViewPlus) myForm.myCustoms [0]).TextView.Buffer.Text);
			Gui.Answer<FileChooserDialog> (ResponseType.Ok, myDialog => myDialog.SetFilename (Path.Combine (myFolder, "rich.lp1")));
			myForm.FileItem.ItemOpen.Activate ();
			AssertFormatted (((TextViewPlus) myForm.myCustoms [0]).TextView.Buffer);
			myForm.Destroy ();
		}

		[Fact]
		public void ArchiverRoundTripsTagsFontsAndPicturesAndShowsOtherTextPlain ()
		{
			TVBuffer myBuffer = new TVBuffer (new TVTagTable ());
			TextIter myEnd = myBuffer.EndIter;
			// The text holds "<" and "&" to prove the XML escapes them. "\r\n" must come back
			// unchanged, and both named tags cover the whole string.
			myBuffer.InsertWithTagsByName (ref myEnd, "a <b> & c\r\n", "bold", "rightalign");
			// The picture lands at offset 11, right after the 11-character string, and counts in
			// offsets but not in Text.
			myBuffer.InsertPixbuf (ref myEnd, new Gdk.Pixbuf (Gdk.Colorspace.Rgb, true, 8, 2, 2));
			// A tag with no name but a font, added to the table by hand to check that unnamed font
			// tags round-trip too.
			TextTag myFont = new TextTag (null);
			myFont.Font = "Monospace 9";
			myBuffer.TagTable.Add (myFont);
			myBuffer.InsertWithTags (ref myEnd, "  ", myFont);
			// Encodes the buffer as XML; decoding into a fresh buffer and encoding again must give
			// the same string.
			string myXML = TVBufferArchiver.CodeXML (myBuffer);

			TVBuffer myCopy = new TVBuffer (new TVTagTable ());
			// Preset text that DecodeXML must replace rather than append to.
			myCopy.Text = "old";
			TVBufferArchiver.DecodeXML (myCopy, myXML);
			Assert.Equal (myXML, TVBufferArchiver.CodeXML (myCopy));
			Assert.Equal ("a <b> & c\r\n  ", myCopy.Text);
			// Names are sorted descending so the check does not depend on the order in which tags
			// come back.
			Assert.Equal (new[] { "rightalign", "bold" }, myCopy.StartIter.Tags.Select (myTag => myTag.Name).OrderByDescending (myName => myName).ToArray ());
			Assert.Equal (2, myCopy.GetIterAtOffset (11).Pixbuf.Width);
			Assert.Equal ("Monospace 9", myCopy.GetIterAtOffset (12).Tags.Single ().Font);

			// An empty string clears the buffer, and input the decoder cannot read as its XML is
			// shown as literal text. This holds even for the well-formed "<b>x</b>".
			TVBufferArchiver.DecodeXML (myCopy, "");
			Assert.Equal ("", myCopy.Text);
			TVBufferArchiver.DecodeXML (myCopy, "plain <text");
			Assert.Equal ("plain <text", myCopy.Text);
			TVBufferArchiver.DecodeXML (myCopy, "<b>x</b>");
			Assert.Equal ("<b>x</b>", myCopy.Text);
		}

		[Fact]
		public void ConverterHtmlBecomesTaggedParagraphs ()
		{
			string myDocType = "";
			// Converts RTF to HTML first; myDocType is filled in by the converter and not used
			// here.
			string myHTML = rtf2htmlNET.ConvertText.rtf2html3 (@"{\rtf1\ansi Plain \b bold\b0  \i it\i0  \ul un\ulnone  &\par\par\pard\qc mid\line two\par}", ref myDocType);
			TVBuffer myBuffer = new TVBuffer (new TVTagTable ());
			myBuffer.Text = "old";

			TVBufferArchiver.DecodeHTML (myBuffer, myHTML);

			// \par\par gives an empty line and \line a newline. Offsets: 7 in "bold", 11 in "it",
			// 14 in "un", and 24 starts "two" after "mid".
			Assert.Equal ("Plain bold it un &\n\nmid\ntwo", myBuffer.Text);
			Assert.Equal ("bold", myBuffer.GetIterAtOffset (7).Tags.Single ().Name);
			Assert.Equal ("italic", myBuffer.GetIterAtOffset (11).Tags.Single ().Name);
			Assert.Equal ("underline", myBuffer.GetIterAtOffset (14).Tags.Single ().Name);
			Assert.Empty (myBuffer.GetIterAtOffset (0).Tags);
			// "two" follows a \line inside the \qc paragraph, so it stays centered.
			Assert.Equal ("centeralign", myBuffer.GetIterAtOffset (24).Tags.Single ().Name);
		}

		[Theory]
		[InlineData ("101.4.1.0", "")]
		[InlineData ("101.4.1.1", "<Options><Fields><FieldName>Purpose</FieldName><Custom>false</Custom><Visible>true</Visible><Order>0</Order></Fields></Options>")]
		public void OldFilesOpenWithRtfFieldsAsCustomFields (string Version, string Options)
		{
			string myFile = Path.Combine (Path.GetTempPath (), "lp-old-" + Guid.NewGuid ().ToString ("N") + ".lp1");
			// Element names use the DataSet XML encoding, where _x0020_ stands for a space, as in
			// "Unit Name".
			File.WriteAllText (myFile, "<LessonData><Lessons><Lesson_x0020_ID>1</Lesson_x0020_ID><Title>Fractions</Title>"
				+ "<Purpose>{\\rtf1\\ansi Learn \\b halves\\b0  and \\i quarters\\i0 .}</Purpose>"
				+ "<Unit_x0020_Name>Numbers</Unit_x0020_Name><Unit_x0020_Number>3</Unit_x0020_Number><Time>45 min</Time>"
				+ "<Introduction>{\\rtf1\\ansi Hello}</Introduction><Lesson>{\\rtf1\\ansi Cut a pie}</Lesson>"
				+ "<Wrap_x0020_Up>{\\rtf1\\ansi Review}</Wrap_x0020_Up><Assessment_x0020_Plan>{\\rtf1\\ansi Quiz}</Assessment_x0020_Plan></Lessons>"
				+ "<ClassPlans><ClassNames>Math</ClassNames><Plans><PlanDate>2026-03-02T00:00:00</PlanDate></Plans></ClassPlans>"
				+ Options + "<About><ProductVersion>" + Version + "</ProductVersion></About></LessonData>");
			MainForm myForm = Gui.Start ();

			Gui.Answer<FileChooserDialog> (ResponseType.Ok, myDialog => myDialog.SetFilename (myFile));
			myForm.FileItem.ItemOpen.Activate ();

			Assert.Equal ("Fractions", myForm.LessonTitle.Text);
			// Per these checks, Unit Name opens into Section, Unit Number into Unit and Time into
			// Length.
			Assert.Equal (new[] { "Numbers", "3", "45 min" }, new[] { myForm.CurrentRow.Section, myForm.CurrentRow.Unit, myForm.CurrentRow.Length });
			// The RTF Purpose column is taken out of the Lessons table and its text moves into the
			// custom box of the same name.
			Assert.False (myForm.Lessons1.Lessons.Columns.Contains ("Purpose"));
			TextBuffer myPurpose = myForm.myCustoms.Cast<TextViewPlus> ().Single (myBox => myBox.Name == "Purpose").TextView.Buffer;
			// Offsets 6–11 are "halves" (bold) and 17–24 "quarters" (italic), so 7 and 18 each
			// carry a single tag.
			Assert.Equal ("Learn halves and quarters.", myPurpose.Text);
			Assert.Equal ("bold", myPurpose.GetIterAtOffset (7).Tags.Single ().Name);
			Assert.Equal ("italic", myPurpose.GetIterAtOffset (18).Tags.Single ().Name);
			Assert.Equal (new[] { "Hello", "Cut a pie", "Review", "Quiz" }, new[] { "Introduction", "Lesson", "Wrap Up", "Assessment Plan" }
				.Select (myName => myForm.myCustoms.Cast<TextViewPlus> ().Single (myBox => myBox.Name == myName).TextView.Buffer.Text).ToArray ());
			myForm.Destroy ();
		}

		static void Select (TextView Box, int From, int To)
		{
			// Selects from offset From to To; equal offsets only place the cursor.
			Box.Buffer.SelectRange (Box.Buffer.GetIterAtOffset (From), Box.Buffer.GetIterAtOffset (To));
		}

		static void AssertFormatted (TextBuffer Buffer)
		{
			Assert.Equal ("one two three\nmiddle", Buffer.Text);
			Assert.Equal (new[] { "italic" }, Buffer.GetIterAtOffset (5).Tags.Select (myTag => myTag.Name).ToArray ());
			Assert.Equal (new[] { "underline" }, Buffer.GetIterAtOffset (9).Tags.Select (myTag => myTag.Name).ToArray ());
			Assert.Equal ("centeralign", Buffer.GetIterAtOffset (16).Tags.Single ().Name);
			// Offset 1 lies in "one", which carries only the font tag whose Font is "Serif Bold
			// 14".
			Assert.Equal ("Serif Bold 14", Buffer.GetIterAtOffset (1).Tags.Single ().Font);
			Assert.Equal (4, Buffer.GetIterAtOffset (20).Pixbuf.Width);
		}
	}
}
