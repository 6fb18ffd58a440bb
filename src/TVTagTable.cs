using Gtk;

namespace LessonPlanGtk
{
	/// <summary>
	/// The tags of a rich-text box: the three paragraph alignments, underline, double underline,
	/// italic, and bold for text that comes from the RTF converter.
	/// </summary>
	public class TVTagTable : TextTagTable
	{
		public TVTagTable ()
		{
			TextTag myTag = new TextTag ("leftalign");
			myTag.Justification = Justification.Left;
			Add (myTag);
			myTag = new TextTag ("centeralign");
			myTag.Justification = Justification.Center;
			Add (myTag);
			myTag = new TextTag ("rightalign");
			myTag.Justification = Justification.Right;
			Add (myTag);
			myTag = new TextTag ("underline");
			myTag.Underline = Pango.Underline.Single;
			Add (myTag);
			myTag = new TextTag ("doubleunderline");
			myTag.Underline = Pango.Underline.Double;
			Add (myTag);
			myTag = new TextTag ("italic");
			myTag.Style = Pango.Style.Italic;
			Add (myTag);
			myTag = new TextTag ("bold");
			myTag.Weight = Pango.Weight.Bold;
			Add (myTag);
		}
	}
}
