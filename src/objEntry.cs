using System;

namespace LessonPlanGtk
{
	/// <summary>
	/// One undo snapshot of an entry or a text view: its text and the cursor position.
	/// </summary>
	[Serializable]
	public class objEntry
	{
		public string Text;
		public int CursorPosition;
	}
}
