/*
 * Holds a text entry as a single string; the memo field derives from it. FieldValue and
 * FilterString turn null into empty text, and HasValues treats null and empty alike. CheckValidity
 * applies the maximum length only when text is present and the mandatory rule only when it is
 * absent.
 */
using System;
using System.Collections.Generic;
using Newtonsoft.Json;
using GenericConnector.Localization;

namespace GenericConnector.StoreDialogInfo.Model
{
	public class StoreDialogTextField : StoreDialogField
	{
		private string text;

		internal StoreDialogTextField ()
		{

		}

		internal StoreDialogTextField (bool isReadOnly, bool isMandatory, string placeholder, string databaseColumnName, int length, string sample) : base(isReadOnly, isMandatory, placeholder, databaseColumnName, length, sample)
		{
		}

		public string Text {
			set {
				// A null current value always falls through, so setting null repeatedly raises a
				// notification each time.
				if (this.text != null && this.text.Equals (value)) {
					return;
				}
				this.text = value;
				OnPropertyChanged ("Text");
			}

			get {
				return text;
			}
		}

		public override String FilterString {
			get {
				if (text == null || this.text.Length < 1) {
					return "";
				}
				return this.text;
			}
		}

		public override string FieldValue {
			get {
				if (text == null || this.text.Length < 1) {
					return "";
				}
				return this.text;
			}
		}

		public override bool HasValues ()
		{
			return text != null && text.Length > 0;
		}

		public override void CheckValidity (bool ignoreMandatoryError)
		{
			if (HasValues ()) {
				// A Length of zero or less means no limit. With Length 10, text of 11 characters
				// throws, and the # in the message becomes 10.
				if (Length > 0 && this.text.Length > Length) {
					throw new InvalidFieldException (StringResources.error_wrong_length.Replace ("%", Placeholder).Replace ("#", Length.ToString ()));
				}
			} else if (IsMandatory && !ignoreMandatoryError) {
				throw new InvalidFieldException (StringResources.error_mandatory.Replace ("%", Placeholder));
			}
		}

		public override void Update (StoreDialogField field)
		{
			// Uses an `is` check rather than an exact type, so memo fields are accepted as sources
			// too.
			if (field is StoreDialogTextField) {
				Text = (field as StoreDialogTextField).Text;
			}
		}

		public override void SetValue (String value)
		{
			this.Text = value;
		}

		public override List<string> GetSelectListValues ()
		{
			// Returns null, not an empty list, when the text is null or empty.
			if (Text != null && !"".Equals (Text)) {
				return new List<string> () {
					Text
				};
			} else {
				return null;
			}
		}

		public override String GetFieldListDisplayValue (String value)
		{
			return value;
		}

		public override bool CanHaveMultipleValues ()
		{
			return false;
		}

		public override bool IsSelectedValue (string value)
		{
			return Text != null && Text.Equals (value);
		}

		public override StoreDialogField Copy() {
			// The backing field is copied directly, so the copy raises no Text notification.
			return new StoreDialogTextField (this.IsReadOnly, this.IsMandatory, this.Placeholder, this.DatabaseColumnName, this.Length, this.Sample){
				text = this.text
			};
		}
	}
}
