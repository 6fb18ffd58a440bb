/*
 * Shows one rating star as a stock icon inside an event box. setStar picks the icon from the five
 * public stock names, and it starts on the icon named in myImage.
 */
using Gtk;

namespace LessonPlanGtk
{
	public class StarBtn : EventBox
	{
		public string Selected = "Star";
		public string UnSelected = "Spade";
		public string Highlighted = "GrayStar";
		public string OverSelected = "ShadedStar";
		public string HalfSelected = "Gavel";

		private float Value = 0f;
		private Image myImage = new Image ("Spade", Gtk.IconSize.SmallToolbar);

		public StarBtn()
		{
			this.Add (myImage);
		}

		/// <summary>
		/// Matches exact values only: 0.5, 1, 2 and 3 pick their icons. Any other value, 0
		/// included, falls through to UnSelected.
		/// </summary>
		public void setStar(float newValue) {
			Value = newValue;
			if (Value == 0.5) {
				myImage.Stock = HalfSelected;
				return;
			}
			if (Value == 1) {
				myImage.Stock = Selected;
				return;
			}
			if (Value == 2) {
				myImage.Stock = OverSelected;
				return;
			}
			if (Value == 3) {
				myImage.Stock = Highlighted;
				return;
			}
			myImage.Stock = UnSelected;
		}
	}
}
