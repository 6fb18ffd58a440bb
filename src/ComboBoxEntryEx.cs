using System;
using Gtk;
using Gdk;
using System.Data;

namespace LessonPlanGtk
{
	/// <summary>
	/// This is a modification of the Gtk ComboBoxEntry class, it's
	///  storing the entry value in the object's myRow.
	/// </summary>
	 public class ComboBoxEntryEx : Gtk.ComboBoxEntry
	{	
		
		public DataRow myRow;
		public Gtk.Entry myEntry;
		internal EventHandler EntryChanged;

		public ComboBoxEntryEx()
			:base(new ListStore (typeof (string)),0)
			{
				myEntry = (Gtk.Entry)(this.Child);
				EntryChanged = new System.EventHandler(this.Entry_Different);
				myEntry.Changed += EntryChanged;
			}
		
		/// <summary>
		/// Each keystroke writes the entry text into the column named after this widget's Name.
		/// </summary>
		private void Entry_Different(object sender, EventArgs e)
		{
			if ((myRow != null))
				{
					myRow[this.Name] = myEntry.Text;
				}

		}
		
		public void SetValue(DataRow row)
		{
			//Remove evernt handler if only updating screen for non-edit
			myEntry.Changed -= EntryChanged;
			
			myRow = row;
			// Clearing first means a null row leaves the entry empty, not showing the previous
			// row.
			myEntry.Text="";
			if ((myRow != null))
			{
				myEntry.Text = myRow[this.Name].ToString();
			}
				
			//Re-attach eventhandler
			myEntry.Changed += EntryChanged;
		}
	}
}
