/*
 * Shows a five-star rating bound to one column of a DataRow, with a hint label after the stars.
 * Each star is a StarBtn whose Name holds its rating, and the control's own Name is the star
 * column of the lessons table, used as the row key. SetValue stores the row and draws the stored
 * rating. A release on a star writes that star's number into the row. Entering a star previews the
 * choice against the stored value, and leaving redraws from the row.
 */
using System;
using Gdk;
using Gtk;
using System.Data;
using static LessonPlanGtk.LessonData;

namespace LessonPlanGtk
{
	public class StarChoice : ToolItem
	{
		/// <summary>
		/// May be null; then stars show zero and clicks change nothing.
		/// </summary>
		public DataRow myRow;

		internal StarBtn StarBtn1;
		internal StarBtn StarBtn2;
		internal StarBtn StarBtn3;
		internal StarBtn StarBtn4;
		internal StarBtn StarBtn5;
		/// <summary>
		/// Index i holds the star rated i+1; AmtStars and Selecting depend on this order.
		/// </summary>
		internal StarBtn[] StarBtns;
		/// <summary>
		/// The handlers are kept in fields so the same delegate instances can be removed and added
		/// back.
		/// </summary>
		internal ButtonReleaseEventHandler StarActivated;
		internal EnterNotifyEventHandler StarEntered;
		internal LeaveNotifyEventHandler StarLeft;

		public StarChoice (Gdk.Color BackgrdColor)
		{
			StarBtn1 = new LessonPlanGtk.StarBtn ();
			// The name is the rating value: OnButtonPress and Selecting parse it with
			// Convert.ToInt32, so it must stay numeric.
			StarBtn1.Name = "1";
			StarBtn1.ModifyBg (Gtk.StateType.Normal, BackgrdColor);

			StarBtn2 = new LessonPlanGtk.StarBtn ();
			StarBtn2.Name = "2";
			StarBtn2.ModifyBg (Gtk.StateType.Normal, BackgrdColor);

			StarBtn3 = new LessonPlanGtk.StarBtn ();
			StarBtn3.Name = "3";
			StarBtn3.ModifyBg (Gtk.StateType.Normal, BackgrdColor);

			StarBtn4 = new LessonPlanGtk.StarBtn ();
			StarBtn4.Name = "4";
			StarBtn4.ModifyBg (Gtk.StateType.Normal, BackgrdColor);

			StarBtn5 = new LessonPlanGtk.StarBtn ();
			StarBtn5.Name = "5";
			StarBtn5.ModifyBg (Gtk.StateType.Normal, BackgrdColor);

			StarBtns = new LessonPlanGtk.StarBtn[] {
				this.StarBtn1,
				this.StarBtn2,
				this.StarBtn3,
				this.StarBtn4,
				this.StarBtn5
			};

			HBox newBox = new Gtk.HBox ();
			newBox.Add (StarBtn1);
			newBox.Add (StarBtn2);
			newBox.Add (StarBtn3);
			newBox.Add (StarBtn4);
			newBox.Add (StarBtn5);
			Label newLabel = new Gtk.Label ("(5 is the highest rating)");
			newLabel.Xpad = 4;
			newBox.Add (newLabel);

			this.Add (newBox);

			// The table is created only to read the star column's name, then disposed; this Name
			// is the key for every myRow lookup.
			LessonData.LessonsDataTable newLessonData = new LessonsDataTable ();
			this.Name = newLessonData.StarColumn.ColumnName;
			newLessonData.Dispose ();

			StarActivated = new Gtk.ButtonReleaseEventHandler (this.OnButtonPress);
			StarBtn1.ButtonReleaseEvent += StarActivated;
			StarBtn2.ButtonReleaseEvent += StarActivated;
			StarBtn3.ButtonReleaseEvent += StarActivated;
			StarBtn4.ButtonReleaseEvent += StarActivated;
			StarBtn5.ButtonReleaseEvent += StarActivated;

			StarEntered = new Gtk.EnterNotifyEventHandler (this.Entered);
			StarBtn1.EnterNotifyEvent += StarEntered;
			StarBtn2.EnterNotifyEvent += StarEntered;
			StarBtn3.EnterNotifyEvent += StarEntered;
			StarBtn4.EnterNotifyEvent += StarEntered;
			StarBtn5.EnterNotifyEvent += StarEntered;

			StarLeft = new Gtk.LeaveNotifyEventHandler (this.Left);
			StarBtn1.LeaveNotifyEvent += StarLeft;
			StarBtn2.LeaveNotifyEvent += StarLeft;
			StarBtn3.LeaveNotifyEvent += StarLeft;
			StarBtn4.LeaveNotifyEvent += StarLeft;
			StarBtn5.LeaveNotifyEvent += StarLeft;
		}

		/// <summary>
		/// A null row or a DBNull cell draws zero stars; otherwise the stored value is converted to
		/// int.
		/// </summary>
		public void SetValue(DataRow row) {
			myRow = row;
			if ((myRow != null) && (! myRow.IsNull (this.Name))) {
				AmtStars (Convert.ToInt32 (myRow [this.Name]));
			} else {
				AmtStars (0);
			}
		}

		/// <summary>
		/// Fills stars 1..numStars as Selected and the rest as UnSelected; e.g. 3 gives stars 1-3
		/// Selected and 4-5 UnSelected. Values of 5 or more fill all five, and 0 or less fill none.
		/// </summary>
		private void AmtStars(int numStars) {
			for (int i = 0; i < 5; i++) {
				if (i+1 <= numStars) {
					StarBtns [i].setStar (1f);
				} else {
					StarBtns [i].setStar (0f);
				}
			}
		}

		/// <summary>
		/// The release handlers are detached from all five stars while the row is written and
		/// redrawn, and attached again afterwards.
		/// </summary>
		public void OnButtonPress(object sender, ButtonReleaseEventArgs e)
		{
			StarBtn1.ButtonReleaseEvent -= StarActivated;
			StarBtn2.ButtonReleaseEvent -= StarActivated;
			StarBtn3.ButtonReleaseEvent -= StarActivated;
			StarBtn4.ButtonReleaseEvent -= StarActivated;
			StarBtn5.ButtonReleaseEvent -= StarActivated;
			StarBtn s = (StarBtn)sender;

			// With no row the click is ignored, and the hover preview stays until the pointer
			// leaves.
			if (myRow != null) {
				myRow [this.Name] = Convert.ToInt32 (s.Name);
				AmtStars (Convert.ToInt32 (s.Name));
			}

			StarBtn1.ButtonReleaseEvent += StarActivated;
			StarBtn2.ButtonReleaseEvent += StarActivated;
			StarBtn3.ButtonReleaseEvent += StarActivated;
			StarBtn4.ButtonReleaseEvent += StarActivated;
			StarBtn5.ButtonReleaseEvent += StarActivated;
		}

		private void Entered(object sender, EnterNotifyEventArgs e) {
			Selecting (sender);
		}

		/// <summary>
		/// Restores the stored rating, with the enter handlers detached during the redraw.
		/// </summary>
		private void Left(object sender, LeaveNotifyEventArgs e) {
			StarBtn1.EnterNotifyEvent -= StarEntered;
			StarBtn2.EnterNotifyEvent -= StarEntered;
			StarBtn3.EnterNotifyEvent -= StarEntered;
			StarBtn4.EnterNotifyEvent -= StarEntered;
			StarBtn5.EnterNotifyEvent -= StarEntered;

			SetValue (myRow);

			StarBtn1.EnterNotifyEvent += StarEntered;
			StarBtn2.EnterNotifyEvent += StarEntered;
			StarBtn3.EnterNotifyEvent += StarEntered;
			StarBtn4.EnterNotifyEvent += StarEntered;
			StarBtn5.EnterNotifyEvent += StarEntered;
		}

		/// <summary>
		/// Combines the hovered star with the stored value. With a stored 4 and star 2 hovered,
		/// stars 1-2 are Selected, 3-4 OverSelected and 5 UnSelected. With a stored 1 and star 3
		/// hovered, star 1 is Selected, 2-3 Highlighted and 4-5 UnSelected.
		/// </summary>
		private void Selecting(object sender) {
			StarBtn s = (StarBtn)sender;
			int selected = Convert.ToInt32 (s.Name);

			int curValue = 0;
			if ((myRow != null) && (! myRow.IsNull (this.Name))) {
				curValue = Convert.ToInt32 (myRow [this.Name]);
			}

			for (int i = 0; i < 5; i++) {
				if ((i + 1 <= curValue) && (i + 1 <= selected)) {
					StarBtns [i].setStar (1f);			// Selected
				} else if ((i + 1 <= curValue) && (i + 1 > selected)) {
					StarBtns [i].setStar (2f);			// OverSelected
				} else if (i + 1 > selected) {
					StarBtns [i].setStar (0f);			// UnSelected
				} else {
					StarBtns [i].setStar (3f);			// Highlighted
				}
			}
		}
	}
}
