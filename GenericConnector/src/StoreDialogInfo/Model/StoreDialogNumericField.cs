/*
 * Holds a numeric entry as raw text and checks that it is a number only during validation. Value,
 * FieldValue and FilterString all expose the same string unchanged. CheckValidity checks the
 * mandatory rule, then the maximum length, then number parsing, stopping at the first failure.
 */
using System;
using System.Collections.Generic;
using Newtonsoft.Json;
using GenericConnector.Localization;

namespace GenericConnector.StoreDialogInfo.Model
{
	public class StoreDialogNumericField : StoreDialogField
	{
		/// <summary>
		/// Raw text as entered; null or empty means no value.
		/// </summary>
		private string num;

		internal StoreDialogNumericField ()
		{

		}

		internal StoreDialogNumericField(bool isReadOnly, bool isMandatory, string placeholder, string databaseColumnName, int length, string sample) : base(isReadOnly, isMandatory, placeholder, databaseColumnName, length, sample) 
		{
		}

		public string Value {
			set {
				// A null current value always falls through, so assigning null to a null value
				// still raises a notification.
				if (this.num != null && this.num.Equals (value)) {
					return;
				}
				this.num = value;
				OnPropertyChanged ("Value");
			}

			get {
				return num;
			}
		}

		public override String FilterString {
			get { 
				return this.num;
			}
		}

		public override String FieldValue {
			get{ 
				return this.num; 
			}
		}

		public override bool HasValues ()
		{
			return num != null && num.Length > 0;
		}

		public override void CheckValidity (bool ignoreMandatoryError)
		{
			// An empty optional field is always valid.
			if (!HasValues () && !IsMandatory) { 
				return; 
			} 
			// An empty mandatory field throws unless the caller asks to ignore mandatory errors.
			if (!HasValues () && IsMandatory) {
				if (ignoreMandatoryError) {
					return;
				} else {
					throw new InvalidFieldException (StringResources.error_mandatory.Replace ("%", Placeholder));
				}
			} 


			// A Length of zero or less disables the check. The count includes every character, so
			// with Length 3, "-1,5" (four characters) fails.
			if (Length > 0 && num.Length > Length) {
				throw new InvalidFieldException (StringResources.error_wrong_length.Replace ("%", Placeholder).Replace ("#", Length.ToString ()));
			}

			try {
				// Commas are replaced by dots before conversion. The result is discarded: only
				// parse failure matters, and the stored text is not normalised.
				Convert.ToDouble (num.Replace (',', '.'));
			} catch { 
				throw new InvalidFieldException (StringResources.error_wrong_format.Replace ("%", Placeholder));
			}
		}

		public override void SetValue(String value) {
			this.Value = value;
		}

		public override String GetFieldListDisplayValue(String value) {
			return value;
		}

		public override bool IsSelectedValue (string value)
		{
			return Value != null && Value.Equals (value);
		}

		public override List<string> GetSelectListValues ()
		{
			// Returns null, not an empty list, when there is no value.
			if (Value != null && !"".Equals (Value)) {
				return new List<string> () {
					Value
				};
			} else {
				return null;
			}
		}

		public override bool CanHaveMultipleValues ()
		{
			return false;
		}

		public override StoreDialogField Copy() {
			return new StoreDialogNumericField (this.IsReadOnly, this.IsMandatory, this.Placeholder, this.DatabaseColumnName, this.Length, this.Sample){
				num = this.num
			};
		}

		public override void Update (StoreDialogField field)
		{
			// Requires an exact type match, so subclasses are ignored.
			if (field.GetType () != GetType ())
				return;
			Value = (field as StoreDialogNumericField).Value;
		}
	}
}
