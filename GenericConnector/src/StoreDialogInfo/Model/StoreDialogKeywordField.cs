/*
 * A row for one keyword of a keyword entry field, taking that field's flags, labels and length;
 * Remove deletes the keyword from the entry field's list. HasValues always answers true, the row
 * does no validity check of its own, and Update ignores the given field.
 */
using System.Collections.Generic;

namespace GenericConnector.StoreDialogInfo.Model
{
	/// <summary>
	/// The row of one keyword of a keyword field; removing it removes the keyword from its field.
	/// </summary>
	public class StoreDialogKeywordField : StoreDialogField
	{
		internal StoreDialogKeywordField (StoreDialogKeywordEntryField entryField, string keyword) : base (entryField.IsReadOnly, entryField.IsMandatory, entryField.Placeholder, entryField.DatabaseColumnName, entryField.Length, entryField.Sample)
		{
			EntryField = entryField;
			Keyword = keyword;
		}

		public StoreDialogKeywordEntryField EntryField { get; private set; }

		public string Keyword { get; private set; }

		public void Remove ()
		{
			EntryField.RemoveKeyword (Keyword);
		}

		public override string FilterString {
			get { return Keyword; }
		}

		public override string FieldValue {
			get { return Keyword; }
		}

		public override bool HasValues ()
		{
			return true;
		}

		/// <summary>The keyword's rules are checked by its entry field.</summary>
		public override void CheckValidity (bool ignoreMandatoryError)
		{
		}

		public override StoreDialogField Copy ()
		{
			// The copy shares the same entry field, so removing through it changes that field.
			return new StoreDialogKeywordField (EntryField, Keyword);
		}

		public override string GetFieldListDisplayValue (string value)
		{
			return value;
		}

		public override void SetValue (string value)
		{
			// Only this row's keyword changes, not the entry field's list.
			Keyword = value;
		}

		public override bool IsSelectedValue (string value)
		{
			return Keyword == value;
		}

		public override bool CanHaveMultipleValues ()
		{
			return false;
		}

		public override List<string> GetSelectListValues ()
		{
			return new List<string> { Keyword };
		}

		public override void Update (StoreDialogField field)
		{
		}
	}
}
