/*
 * A keyword field collects trimmed keywords typed into Text: AddKeyword checks the length, skips
 * duplicates, clears Text and announces the list change. FilterString and FieldValue report only
 * the first keyword, while GetSelectListValues and IsSelectedValue look at all of them.
 * CheckValidity checks every keyword's length, then the mandatory rule, and Update replaces the
 * keywords with a copy of another keyword entry field's list.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using GenericConnector.Localization;

namespace GenericConnector.StoreDialogInfo.Model
{
	/// <summary>
	/// Keyword field: the user types a keyword in Text and adds it; the keywords are the field's
	/// values, each shown in a row of its own (StoreDialogKeywordField).
	/// </summary>
	public class StoreDialogKeywordEntryField : StoreDialogField
	{
		private string text;

		internal StoreDialogKeywordEntryField ()
		{
			Keywords = new List<string> ();
		}

		internal StoreDialogKeywordEntryField (bool isReadOnly, bool isMandatory, string placeholder, string databaseColumnName, int length, string sample) : base (isReadOnly, isMandatory, placeholder, databaseColumnName, length, sample)
		{
			Keywords = new List<string> ();
		}

		public List<string> Keywords { get; set; }

		/// <summary>The keyword being typed, not yet a value.</summary>
		public string Text {
			get { return text; }
			set {
				if (text == value) {
					return;
				}
				text = value;
				OnPropertyChanged ("Text");
			}
		}

		/// <summary>Adds the typed keyword after checking its length; an empty text adds nothing.</summary>
		public void AddKeyword ()
		{
			// Trimming makes " a " and "a" count as the same keyword.
			var keyword = Text?.Trim ();
			if (string.IsNullOrEmpty (keyword)) {
				return;
			}
			// The check runs before adding, so a keyword that is too long throws and Text is kept
			// for the user to fix.
			CheckLength (keyword);
			if (!Keywords.Contains (keyword)) {
				Keywords.Add (keyword);
			}
			Text = null;
			OnPropertyChanged ("Keywords");
		}

		public void RemoveKeyword (string keyword)
		{
			if (Keywords.Remove (keyword)) {
				OnPropertyChanged ("Keywords");
			}
		}

		private void CheckLength (string keyword)
		{
			// Length 0 means no limit. Example: with Length 5, "abcdef" (6 characters) throws and
			// "abcde" passes.
			if (Length > 0 && keyword.Length > Length) {
				throw new InvalidFieldException (StringResources.error_wrong_length.Replace ("%", Placeholder).Replace ("#", Length.ToString ()));
			}
		}

		public override string FilterString {
			// With no keywords the filter is empty text, while FieldValue below gives null.
			get { return Keywords.FirstOrDefault () ?? ""; }
		}

		public override string FieldValue {
			get { return Keywords.FirstOrDefault (); }
		}

		public override bool HasValues ()
		{
			return Keywords.Count > 0;
		}

		public override void CheckValidity (bool ignoreMandatoryError)
		{
			foreach (var keyword in Keywords) {
				CheckLength (keyword);
			}
			if (!HasValues () && IsMandatory && !ignoreMandatoryError) {
				throw new InvalidFieldException (StringResources.error_mandatory.Replace ("%", Placeholder));
			}
		}

		public override StoreDialogField Copy ()
		{
			return new StoreDialogKeywordEntryField (IsReadOnly, IsMandatory, Placeholder, DatabaseColumnName, Length, Sample) {
				Keywords = new List<string> (Keywords)
			};
		}

		public override string GetFieldListDisplayValue (string value)
		{
			return value;
		}

		public override void SetValue (string value)
		{
			// Going through AddKeyword means the value is trimmed, its length is checked, a
			// duplicate is skipped and Text is cleared.
			Text = value;
			AddKeyword ();
		}

		public override bool IsSelectedValue (string value)
		{
			return Keywords.Contains (value);
		}

		public override bool CanHaveMultipleValues ()
		{
			return true;
		}

		public override List<string> GetSelectListValues ()
		{
			// No keywords gives null rather than an empty list.
			return HasValues () ? new List<string> (Keywords) : null;
		}

		public override void Update (StoreDialogField field)
		{
			// A field of another type leaves the keywords as they are.
			if (field.GetType () != GetType ())
				return;
			// A new list, so later changes to either field don't affect the other.
			Keywords = new List<string> ((field as StoreDialogKeywordEntryField).Keywords);
			OnPropertyChanged ("Keywords");
		}
	}
}
