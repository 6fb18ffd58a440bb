using System;
using System.Collections;
using System.IO;
using System.Text.RegularExpressions;
using System.Xml;
using Gtk;

namespace LessonPlanGtk
{
	/// <summary>
	/// Turns a rich-text buffer into the XML text kept in a row, and back. Each run of text with
	/// the same tags is a Text element, each inserted picture a Picture element holding a PNG;
	/// named tags are listed by name, font tags by their font description.
	/// </summary>
	public static class TVBufferArchiver
	{
		#region XML
		public static string CodeXML (TextBuffer Buffer)
		{
			StringWriter myText = new StringWriter ();
			XmlWriterSettings mySettings = new XmlWriterSettings ();
			mySettings.OmitXmlDeclaration = true;
			mySettings.NewLineHandling = NewLineHandling.Entitize;
			XmlWriter myWriter = XmlWriter.Create (myText, mySettings);
			myWriter.WriteStartElement ("TVBuffer");

			TextIter myIter = Buffer.StartIter;
			while (! myIter.IsEnd)
			{
				TextIter myEnd = myIter;
				myEnd.ForwardChar ();
				string myTags = TagNames (myIter, false);
				string myFonts = TagNames (myIter, true);
				if (myIter.Pixbuf != null)
				{
					WriteRun (myWriter, "Picture", myTags, myFonts, Convert.ToBase64String (myIter.Pixbuf.SaveToBuffer ("png")));
				}
				else
				{
					// A run goes on while the tags stay the same and no picture comes.
					while (! myEnd.IsEnd && myEnd.Pixbuf == null && TagNames (myEnd, false) == myTags && TagNames (myEnd, true) == myFonts)
					{
						myEnd.ForwardChar ();
					}
					WriteRun (myWriter, "Text", myTags, myFonts, Buffer.GetText (myIter, myEnd, true));
				}
				myIter = myEnd;
			}

			myWriter.WriteEndElement ();
			myWriter.Close ();
			return myText.ToString ();
		}

		/// <summary>
		/// Puts CodeXML's text back into the buffer in place of what it held. An empty value leaves
		/// the buffer empty, and any other text is shown as it is.
		/// </summary>
		public static void DecodeXML (TextBuffer Buffer, string XML)
		{
			Buffer.Text = "";
			if (XML == "")
			{
				return;
			}
			XmlDocument myDoc = new XmlDocument ();
			myDoc.PreserveWhitespace = true;
			try
			{
				myDoc.LoadXml (XML);
			}
			catch (XmlException)
			{
				Buffer.Text = XML;
				return;
			}
			if (myDoc.DocumentElement.Name != "TVBuffer")
			{
				Buffer.Text = XML;
				return;
			}

			foreach (XmlNode myNode in myDoc.DocumentElement.ChildNodes)
			{
				XmlElement myRun = myNode as XmlElement;
				if (myRun == null)
				{
					continue;
				}
				TextIter myEnd = Buffer.EndIter;
				int myStart = myEnd.Offset;
				if (myRun.Name == "Picture")
				{
					Buffer.InsertPixbuf (ref myEnd, new Gdk.Pixbuf (Convert.FromBase64String (myRun.InnerText)));
				}
				else
				{
					Buffer.Insert (ref myEnd, myRun.InnerText);
				}
				TextIter myFrom = Buffer.GetIterAtOffset (myStart);
				foreach (string myName in Split (myRun.GetAttribute ("Tags")))
				{
					Buffer.ApplyTag (myName, myFrom, Buffer.EndIter);
				}
				foreach (string myFont in Split (myRun.GetAttribute ("Fonts")))
				{
					TextTag myTag = new TextTag (null);
					myTag.Font = myFont;
					Buffer.TagTable.Add (myTag);
					Buffer.ApplyTag (myTag, myFrom, Buffer.EndIter);
				}
			}
		}

		private static void WriteRun (XmlWriter Writer, string Element, string Tags, string Fonts, string Content)
		{
			Writer.WriteStartElement (Element);
			if (Tags != "")
			{
				Writer.WriteAttributeString ("Tags", Tags);
			}
			if (Fonts != "")
			{
				Writer.WriteAttributeString ("Fonts", Fonts);
			}
			Writer.WriteString (Content);
			Writer.WriteEndElement ();
		}

		/// <summary>
		/// The named tags on a character joined by "|", or with Fonts the font descriptions of its
		/// tags without a name.
		/// </summary>
		private static string TagNames (TextIter Iter, bool Fonts)
		{
			string myNames = "";
			foreach (TextTag myTag in Iter.Tags)
			{
				if ((myTag.Name == null) == Fonts)
				{
					myNames += (myNames == "" ? "" : "|") + (Fonts ? myTag.Font : myTag.Name);
				}
			}
			return myNames;
		}

		private static string[] Split (string Names)
		{
			return Names == "" ? new string[0] : Names.Split ('|');
		}
		#endregion XML

		#region HTML
		/// <summary>
		/// Reads the HTML of the RTF converter into the buffer in place of what it held: paragraphs
		/// and line breaks become new lines, and bold, italic, underline and text alignment become
		/// the tags of the same names.
		/// </summary>
		public static void DecodeHTML (TextBuffer Buffer, string HTML)
		{
			Buffer.Text = "";
			// Each open element with the tags it turns on.
			ArrayList myOpen = new ArrayList ();
			bool myLineBroken = false;

			foreach (Match myPart in Regex.Matches (HTML, @"<(/?)(\w+)([^>]*)>|[^<]+"))
			{
				string myElement = myPart.Groups [2].Value.ToLower ();
				if (myElement == "")
				{
					ArrayList myTags = new ArrayList ();
					foreach (DictionaryEntry myEntry in myOpen)
					{
						myTags.AddRange ((ArrayList) myEntry.Value);
					}
					TextIter myEnd = Buffer.EndIter;
					Buffer.InsertWithTagsByName (ref myEnd, System.Net.WebUtility.HtmlDecode (myPart.Value), (string[]) myTags.ToArray (typeof (string)));
					myLineBroken = false;
				}
				else if (myElement == "br")
				{
					TextIter myEnd = Buffer.EndIter;
					Buffer.Insert (ref myEnd, "\n");
					myLineBroken = true;
				}
				else if (myPart.Groups [1].Value == "")
				{
					myOpen.Add (new DictionaryEntry (myElement, HTMLTags (myElement, myPart.Groups [3].Value.ToLower ())));
				}
				else
				{
					for (int i = myOpen.Count - 1; i >= 0; i--)
					{
						if ((string) ((DictionaryEntry) myOpen [i]).Key == myElement)
						{
							myOpen.RemoveRange (i, myOpen.Count - i);
							break;
						}
					}
					// A paragraph ends its line, unless a line break already did.
					if (myElement == "p" && ! myLineBroken)
					{
						TextIter myEnd = Buffer.EndIter;
						Buffer.Insert (ref myEnd, "\n");
					}
					myLineBroken = myElement == "p";
				}
			}

			// The last paragraph's line end is not kept.
			TextIter myLast = Buffer.EndIter;
			if (myLast.BackwardChar () && myLast.Char == "\n")
			{
				TextIter myEnd = Buffer.EndIter;
				Buffer.Delete (ref myLast, ref myEnd);
			}
		}

		/// <summary>
		/// The tags an HTML element turns on through its name or its style.
		/// </summary>
		private static ArrayList HTMLTags (string Element, string Attributes)
		{
			ArrayList myTags = new ArrayList ();
			if (Element == "b" || Element == "strong" || Attributes.IndexOf ("font-weight:bold") != -1)
			{
				myTags.Add ("bold");
			}
			if (Element == "i" || Element == "em" || Attributes.IndexOf ("font-style:italic") != -1)
			{
				myTags.Add ("italic");
			}
			if (Element == "u" || Attributes.IndexOf ("text-decoration:underline") != -1)
			{
				myTags.Add ("underline");
			}
			Match myAlign = Regex.Match (Attributes, @"text-align:\s*(left|center|right)");
			if (myAlign.Success)
			{
				myTags.Add (myAlign.Groups [1].Value + "align");
			}
			return myTags;
		}
		#endregion HTML
	}
}
