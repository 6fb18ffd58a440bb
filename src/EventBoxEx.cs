using System.Data;

using Gtk;

namespace LessonPlanGtk
{
	/// <summary>
	/// An event box associated with a data row, so you
	/// know which row it belongs to.
	/// </summary>
	public class EventBoxEx : Gtk.EventBox
	{
		public DataRow myRow = null;

		/// <summary>
		/// Stores the row so that event handlers can tell which record the box shows.
		/// </summary>
		public EventBoxEx(DataRow Row)
		{
			myRow = Row;
		}
	}
}
