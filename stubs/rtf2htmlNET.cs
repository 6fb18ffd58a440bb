// Stand-in for rtf2htmlNET, the outside RTF to HTML converter that no package registry serves.
// It hands the RTF to RtfPipe, which does the conversion.
namespace rtf2htmlNET
{
	public class ConvertText
	{
		/// <summary>
		/// Returns the HTML for an RTF text; DocType is left as the caller passed it.
		/// </summary>
		public static string rtf2html3(string rtf, ref string DocType)
		{
			return RtfPipe.Rtf.ToHtml(rtf);
		}
	}
}
