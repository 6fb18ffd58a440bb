// Stand-in for undolib, the outside undo library that no package registry serves. Entity keeps
// the history of a property's earlier values that Undos, UndoEntry and UndoTextView undo and
// redo.
using System;
using System.Collections;
using System.Reflection;

namespace undolib
{
	/// <summary>
	/// Records each change of a named property and sets that property back to its earlier or
	/// later value.
	/// </summary>
	[Serializable]
	public class Entity
	{
		private ArrayList UndoHistory = new ArrayList();
		private ArrayList RedoHistory = new ArrayList();
		private bool Applying = false;

		public bool CanUndo
		{
			get { return UndoHistory.Count > 0; }
		}

		public bool CanRedo
		{
			get { return RedoHistory.Count > 0; }
		}

		/// <summary>
		/// Records the value a property had before it changed. A new change ends the redo history;
		/// changes made while an undo or redo is applied are not recorded.
		/// </summary>
		public void AddHistory(string PropertyName, object OldValue)
		{
			if (Applying)
			{
				return;
			}
			UndoHistory.Add(new DictionaryEntry(PropertyName, OldValue));
			RedoHistory.Clear();
		}

		public void HistoryUndo()
		{
			MoveHistory(UndoHistory, RedoHistory);
		}

		public void HistoryRedo()
		{
			MoveHistory(RedoHistory, UndoHistory);
		}

		public void ClearHistory()
		{
			UndoHistory.Clear();
			RedoHistory.Clear();
		}

		/// <summary>
		/// Takes the last change off one history, keeps the property's present value on the other
		/// and sets the property to the value taken.
		/// </summary>
		private void MoveHistory(ArrayList FromHistory, ArrayList ToHistory)
		{
			if (FromHistory.Count == 0)
			{
				return;
			}
			DictionaryEntry myChange = (DictionaryEntry) FromHistory[FromHistory.Count - 1];
			FromHistory.RemoveAt(FromHistory.Count - 1);
			PropertyInfo myProperty = GetType().GetProperty((string) myChange.Key);
			ToHistory.Add(new DictionaryEntry(myChange.Key, myProperty.GetValue(this, null)));
			Applying = true;
			try
			{
				myProperty.SetValue(this, myChange.Value, null);
			}
			finally
			{
				Applying = false;
			}
		}
	}
}
