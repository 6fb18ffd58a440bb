using System;
using System.Collections;
using Gtk;

namespace LessonPlanGtk
{
	/// <summary>
	/// Text buffer of a rich-text box. It turns the named tags of its table on and off over the
	/// selection, or for the text typed next when nothing is selected.
	/// </summary>
	public class TVBuffer : TextBuffer
	{
		/// <summary>
		/// Names of the tags turned on for the text the user types next.
		/// </summary>
		private ArrayList TypingTags = new ArrayList ();
		private int UserActions = 0;
		private int TypedOffset = 0;
		private int TypedLength = 0;

		public TVBuffer (TextTagTable Table) : base (Table)
		{
			UserActionBegun += new EventHandler (UserActionStarted);
			UserActionEnded += new EventHandler (UserActionStopped);
			InsertText += new InsertTextHandler (TextInserting);
			// Connected before any box listens to Changed, so typed text has its tags when the
			// box stores the buffer.
			Changed += new EventHandler (TextChanged);
		}

		/// <summary>
		/// With a selection the tag is turned on over it, or off where it is on at the selection
		/// start. Without one it is turned on or off for the text typed next. An alignment acts on
		/// the whole paragraphs of the selection.
		/// </summary>
		public void SetActiveTag (string TagName)
		{
			TextTag myTag = TagTable.Lookup (TagName);
			TextIter myStart, myEnd;
			bool mySelected = GetSelectionBounds (out myStart, out myEnd);

			if (myTag.JustificationSet)
			{
				myStart.LineOffset = 0;
				if (! myEnd.EndsLine ())
				{
					myEnd.ForwardToLineEnd ();
				}
				RemoveTag (TagTable.Lookup ("leftalign"), myStart, myEnd);
				RemoveTag (TagTable.Lookup ("centeralign"), myStart, myEnd);
				RemoveTag (TagTable.Lookup ("rightalign"), myStart, myEnd);
				ApplyTag (myTag, myStart, myEnd);
			}
			else if (! mySelected)
			{
				if (TypingTags.Contains (TagName))
				{
					TypingTags.Remove (TagName);
				}
				else
				{
					TypingTags.Add (TagName);
				}
				return;
			}
			else if (myStart.HasTag (myTag))
			{
				RemoveTag (myTag, myStart, myEnd);
			}
			else
			{
				ApplyTag (myTag, myStart, myEnd);
			}
			// Tags alone raise no Changed, so it is raised here for the box to store the change.
			GLib.Signal.Emit (this, "changed");
		}

		/// <summary>
		/// Whether the tag is on at the cursor (the selection start), or on for the text typed next.
		/// </summary>
		public bool IsActiveTag (string TagName)
		{
			TextIter myStart, myEnd;
			GetSelectionBounds (out myStart, out myEnd);
			return TypingTags.Contains (TagName) || myStart.HasTag (TagTable.Lookup (TagName));
		}

		private void UserActionStarted (object sender, EventArgs e)
		{
			UserActions++;
		}

		private void UserActionStopped (object sender, EventArgs e)
		{
			UserActions--;
		}

		/// <summary>
		/// Notes where text typed or pasted by the user goes, before it is inserted.
		/// </summary>
		[GLib.ConnectBefore]
		private void TextInserting (object sender, InsertTextArgs args)
		{
			if (UserActions > 0 && TypingTags.Count > 0)
			{
				TypedOffset = args.Pos.Offset;
				TypedLength = args.Text.Length;
			}
		}

		private void TextChanged (object sender, EventArgs e)
		{
			if (TypedLength > 0)
			{
				TextIter myStart = GetIterAtOffset (TypedOffset);
				TextIter myEnd = GetIterAtOffset (TypedOffset + TypedLength);
				TypedLength = 0;
				foreach (string myName in TypingTags)
				{
					ApplyTag (TagTable.Lookup (myName), myStart, myEnd);
				}
			}
		}
	}
}
