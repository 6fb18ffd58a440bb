using Gtk;

namespace LessonPlanGtk
{
	/// <summary>
	/// Gives TreeIter the Free() its callers use, which Gtk# 2.12 lacks.
	/// </summary>
	public static class TreeIterFree
	{
		/// <summary>
		/// Clears the iter, so that it equals new TreeIter () again.
		/// </summary>
		public static void Free (ref this TreeIter Iter)
		{
			Iter = new TreeIter ();
		}
	}
}
