/*
 * Builds a fixed-size window that stacks a banner, a tagline, an icon beside the name, version and
 * website passed in, a notice line, an image and a closing line. Each child is packed with expand
 * and fill off and 2 pixels of padding, so it keeps its natural height. The constructor never
 * shows the window; the caller does.
 */
using System;
using Gtk;
using Gdk;
using GLib;

namespace LessonPlanGtk
{
	/// <summary>
	/// Summary description for FormAbout.
	/// </summary>
	public class FormAbout : Gtk.Window
	{
		public FormAbout(string ProductName, string ProductVersion, string ProductWebsite, FindOS OS) : 
			base("About Lesson Plan 101")
		{
			// Uses the stock id "LP" at dialog size; the icon beside the product name uses the
			// same id.
			Icon = RenderIcon("LP",IconSize.Dialog,"LP");
			VBox MainPanel = new VBox();
			EventBox labelbox1 = new EventBox();
			labelbox1.ModifyBg(StateType.Normal, new Color(0,153,255));
			Label label1 = new Label("Lesson Plan");
			// Markup replaces the plain text with itself wrapped in bold, extra-large span tags.
			label1.Markup = "<b><span size='x-large'>" + label1.Text + "</span></b>";
			label1.ModifyFg(StateType.Normal,new Color(255,255,255));
			labelbox1.Add(label1);
			MainPanel.Add(labelbox1);
			MainPanel.SetChildPacking(labelbox1,false,false,2,PackType.Start);
			Label label2 = new Label("the blueprint for your class");
			label2.Markup = "<i>" + label2.Text + "</i>";
			label2.ModifyFg(StateType.Normal,new Color(0,153,255));
			MainPanel.Add(label2);
			MainPanel.SetChildPacking(label2,false,false,2,PackType.Start);
			HBox IconAndName = new HBox();
			Gtk.Image iconpic = new Gtk.Image("LP",IconSize.Dialog);
			iconpic.Xpad = 3;
			IconAndName.Add(iconpic);
			VBox namecontainer = new VBox();
			Label name = new Label(ProductName);
			Label version = new Label("Version: " + ProductVersion);
			Label website = new Label(ProductWebsite);
			namecontainer.Add(name);
			namecontainer.Add(version);
			namecontainer.Add(website);
			IconAndName.Add(namecontainer);
			MainPanel.Add(IconAndName);
			MainPanel.SetChildPacking(IconAndName,false,false,2,PackType.Start);
			Label licensing = new Label("Copyright Sam Placeholder and Placeholder Studio 2005");
			licensing.Markup = "<i>" + licensing.Text + "</i>";
			MainPanel.Add(licensing);
			MainPanel.SetChildPacking(licensing,false,false,2,PackType.Start);
			licensing.Xpad = 8;
			// The FindOS argument is used only here, to supply the image data through PicStream.
			Gtk.Image schoolpic = new Gtk.Image(OS.PicStream("school.jpg"));
			MainPanel.Add(schoolpic);
			MainPanel.SetChildPacking(schoolpic,false,false,2,PackType.Start);
			Label ad = new Label("Make a POSITIVE difference!");
			MainPanel.Add(ad);
			MainPanel.SetChildPacking(ad,false,false,2,PackType.Start);
			ad.ModifyFg(StateType.Normal, new Color(153,0,0));
			
			// Resizable off keeps the window at the packed size; the Menu hint and CenterOnParent
			// guide how the window manager treats and places it.
			Add(MainPanel);
			Resizable = false;
			TypeHint = WindowTypeHint.Menu;
			WindowPosition = WindowPosition.CenterOnParent;
		}
	}
}
