/*
 * Date picker button that shows the calendar's date as text with a drop-down arrow, and on click
 * opens a popup holding a shared Calendar. A double-click on a day, or the popup losing focus,
 * accepts the choice. Accepting optionally snaps the date to Monday, writes it into the bound
 * DataRow column named after the widget's Name, refreshes the label and raises CurrentDateChanged.
 * Deleting the popup instead resets the calendar to the displayed date. SetValue binds a row and
 * loads its date.
 */
using System;
using Gtk;
using System.Data;

namespace LessonPlanGtk
	{

		public class ChooseDate : Gtk.Button
			{
				internal Gtk.Window myDialog;
				internal Gtk.Label currentDate = new Gtk.Label("");
				public Gtk.Calendar WeeklyCalendar = new Gtk.Calendar();
				internal bool OnlyMondaybool = false;
				/// <summary>
				/// 0 shows the short date form and 1 the long form; any other value falls back to
				/// short.
				/// </summary>
				internal int StringType =0;
				internal EventHandler DaySelectedHandler;
				public DataRow myRow;	
				
	     //This is an event handler which will look for DateChanged events
				//http://www.codeproject.com/csharp/DelegatesAndEventsInCsharp.asp
				event EventHandler CurrentDateChangedHandlers;
		public event EventHandler CurrentDateChanged
		{
			// Synchronized makes add and remove lock on this instance, so concurrent subscriptions
			// do not lose handlers.
			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
			add
			{
				CurrentDateChangedHandlers += value;
			}
			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
			remove
			{
				CurrentDateChangedHandlers -= value;
			}
		}
				
		public ChooseDate(int DisplayStringType, bool OnlyMonday)
			{
				OnlyMondaybool = OnlyMonday;
				StringType = DisplayStringType;
				// The empty DateChanged handler keeps the delegate non-null, so changeDate can
				// invoke it with no outside subscriber.
				this.CurrentDateChangedHandlers+= new EventHandler(this.DateChanged);
				DisplayDate();
				HBox mybox = new HBox();
				Gtk.Image dropdown = new Gtk.Image(Gtk.Stock.GotoBottom, Gtk.IconSize.SmallToolbar);
				currentDate.Xpad =2;
				mybox.Add(currentDate);
				mybox.Add(dropdown);
				this.Add (mybox);
				DaySelectedHandler = new EventHandler(DaySelectedDoubleClick);
				this.Clicked +=  new System.EventHandler(this.chooseDate_Clicked);
			}
			
			private void chooseDate_Clicked(object sender, System.EventArgs e)
			{
				myDialog = new Gtk.Window("Choose Date");
				myDialog.Icon = this.RenderIcon("LP",Gtk.IconSize.Dialog,"LP");
				myDialog.Add(WeeklyCalendar);
				myDialog.WindowPosition = Gtk.WindowPosition.Mouse;
				myDialog.Resizable = false;
				myDialog.TypeHint = Gdk.WindowTypeHint.Menu;
				myDialog.SkipTaskbarHint = true;
				myDialog.FocusOutEvent += new Gtk.FocusOutEventHandler(this.DialogLostFocus);
				myDialog.DeleteEvent += new Gtk.DeleteEventHandler(this.DialogDelete);
			// Each popup hooks the double-click handler afresh; DaySelected and DialogDelete
			// unhook it so a later popup does not fire it twice.
			WeeklyCalendar.DaySelectedDoubleClick += DaySelectedHandler;
				myDialog.ShowAll();
			}
			
			private void DaySelectedDoubleClick(object sender, System.EventArgs e){DaySelected();}
			private void DialogLostFocus(object sender, Gtk.FocusOutEventArgs e){DaySelected();}
			private void DialogDelete(object sender, Gtk.DeleteEventArgs e)
			{
				// The label's date is parsed back, discarding any day browsed but not accepted.
				WeeklyCalendar.Date = DateTime.Parse(currentDate.Text);
			WeeklyCalendar.DaySelectedDoubleClick -= DaySelectedHandler;
				// The shared calendar is taken out, so closing the window does not destroy it.
				myDialog.Remove(WeeklyCalendar);
			}
			private void DaySelected()
			{
				// The shared calendar is taken out first, so destroying the window leaves it for
				// the next popup.
				myDialog.Remove(WeeklyCalendar);
				myDialog.Destroy();
			WeeklyCalendar.DaySelectedDoubleClick -= DaySelectedHandler;
				if ((OnlyMondaybool) == true)
				{
					SetMonday(WeeklyCalendar.Date);	
				}
				if ((myRow != null))
				{
					myRow[this.Name] = WeeklyCalendar.Date;
				}
				changeDate();
			}
			/// <summary>
			/// Subtracts DayOfWeek minus one days: a Wednesday (3) goes back 2 days, a Saturday (6)
			/// back 5, and a Sunday (0) forward 1 day to the following Monday.
			/// </summary>
			public void SetMonday(System.DateTime myDate)
			{
				if (Convert.ToInt32(myDate.DayOfWeek) != 1 )			
				{
					
					WeeklyCalendar.Date = System.DateTime.FromOADate((myDate.ToOADate()) - (Convert.ToDouble(myDate.DayOfWeek)-1));
				}
			}
			
			public void changeDate(System.DateTime NewDate)
			{
				WeeklyCalendar.Date = NewDate;
				DisplayDate();
				this.CurrentDateChangedHandlers(this,new EventArgs());
			}
			public void changeDate()
			{
				DisplayDate();
				this.CurrentDateChangedHandlers(this,new EventArgs());
			}
			
			public void SetValue(DataRow row)
			{
				myRow=row;
				if ((myRow != null))
				{
					//If value doesn't exist then store and save today's date as a backup
					if (myRow.IsNull(this.Name))
					{
						myRow[this.Name] = System.DateTime.Now;
						WeeklyCalendar.Date = System.DateTime.Now;
					}
					WeeklyCalendar.Date = (System.DateTime)(myRow[this.Name]);
				}	
				// Runs even when row is null, so the label refreshes and listeners are notified
				// from the current calendar date.
				changeDate();	
			}
			
			void DisplayDate()
			{
				switch (StringType)
					{
						case 0:
							currentDate.Text = WeeklyCalendar.Date.ToShortDateString();
							break;
						case 1:
							currentDate.Text = WeeklyCalendar.Date.ToLongDateString();
							break;
						default:
							currentDate.Text = WeeklyCalendar.Date.ToShortDateString();
							break;
					}
			}

			private void DateChanged(object sender, EventArgs e)
			{
				
			}
		}
}
