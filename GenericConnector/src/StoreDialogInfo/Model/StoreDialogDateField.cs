/*
 * Models a date entry in the store dialog as a nullable DateTime plus a display string kept in
 * step with it. Setting Date writes DateValue as day-first text, and CheckValidity parses that
 * text back into the date. Values exchanged with lists and storage (FieldValue, SetValue,
 * IsSelectedValue, GetSelectListValues) use a month-first format with time, read with en-US
 * culture. Display and filtering use the day-first format.
 */
using System;
using System.Collections.Generic;
using Newtonsoft.Json;
using GenericConnector.Localization;
using System.Globalization;

namespace GenericConnector.StoreDialogInfo.Model
{
	public class StoreDialogDateField : StoreDialogField
	{
		/// <summary>
		/// Day-first display format, shared by DateValue, FilterString, CheckValidity and list
		/// display values.
		/// </summary>
		public static readonly String format = "dd/MM/yyyy";
		/// <summary>
		/// Exchange format: month before day, then 24-hour time. Every use here pairs it with en-US
		/// culture.
		/// </summary>
		private static readonly String extFormat = "MM/dd/yyyy HH:mm:ss";
		/// <summary>
		/// Shown when no date is set; HasValues also treats this exact text as empty.
		/// </summary>
		private static readonly String pick_a_date_string = StringResources.pick_a_date;

		/// <summary>
		/// The date is the typed value and dateValue is its text form; edits to dateValue reach the
		/// date only when CheckValidity runs.
		/// </summary>
		private DateTime? date;
		private String dateValue;

		internal StoreDialogDateField ()
		{
		}

		internal StoreDialogDateField(bool isReadOnly, bool isMandatory, string placeholder, string databaseColumnName, int length, string sample) : base(isReadOnly, isMandatory, placeholder, databaseColumnName, length, sample) 
		{
		}

		internal StoreDialogDateField(bool isReadOnly, bool isMandatory, string placeholder, string databaseColumnName, int length, string sample, DateTime prefilledDate) : base(isReadOnly, isMandatory, placeholder, databaseColumnName, length, sample) 
		{
			// Goes through the Date setter, so DateValue is filled and change notifications are
			// raised.
			this.Date = new DateTime?(prefilledDate);
		}

		public String DateValue {
			set {
				// Equal text returns early so bindings get no redundant change notification.
				if (this.dateValue != null && this.dateValue.Equals (value)) {
					return;
				}
				this.dateValue = value;
				OnPropertyChanged ("DateValue");
			}

			get {
				// The getter never yields null or blank text; it substitutes the placeholder
				// instead.
				if (dateValue == null || "".Equals (dateValue.Trim())) {
					return pick_a_date_string;
				}
				return dateValue;
			}
		}

		public DateTime? Date {
			set {
				if (this.date != null && this.date.Value.Equals(value)) {
					return;
				}
				this.date = value;
				if (this.date != null) {
					// .Date drops the time of day before formatting, so only the calendar day is
					// shown.
					this.DateValue = this.date.Value.Date.ToString (format);
				} else {
					// Clearing the date stores the placeholder itself in dateValue, which
					// HasValues then reports as empty.
					this.DateValue = pick_a_date_string;
				}
				OnPropertyChanged ("Date");
			}

			get {
				return date;
			}
		}

		public override string FilterString {
			get {
				DateTime ret;
				// Reads the backing field rather than the getter, so a null, blank or placeholder
				// value fails to parse and yields "".
				if(DateTime.TryParseExact(this.dateValue, format, null, DateTimeStyles.None, out ret)) {
					return this.dateValue;
				} else {
					return "";
				}
			}
		}

		public String DefaultText {
			get  {
				return pick_a_date_string;
			}
		}

		public override String FieldValue  {
			get {
				if (date == null) {
					return null;
				} else {
					// Null when no date is set; otherwise it is formatted with the exchange
					// format, time included.
					return date.Value.ToString (extFormat, new CultureInfo ("en-US"));
				}
			}
		}

		public override bool HasValues ()
		{
			return dateValue != null && dateValue.Length > 0 && !dateValue.Equals(pick_a_date_string);
		}

		public override void CheckValidity (bool ignoreMandatoryError)
		{
			if (HasValues ()) {
				DateTime ret;
				if(DateTime.TryParseExact(this.dateValue, format, null, DateTimeStyles.None, out ret)) {
					// Writes the backing field directly, so no Date change notification is raised
					// and DateValue is left as typed.
					this.date = ret;
				} else {
					// The % in the message template is replaced by the field's placeholder.
					throw new InvalidFieldException (StringResources.error_wrong_format.Replace ("%", Placeholder));
				}
			} else if (IsMandatory && !ignoreMandatoryError) {
				throw new InvalidFieldException (StringResources.error_mandatory.Replace ("%", Placeholder));
			}
		}

		public override StoreDialogField Copy() {
			// The object initializer copies the backing fields directly, bypassing the setters, so
			// the copy raises no notifications.
			return new StoreDialogDateField (this.IsReadOnly, this.IsMandatory, this.Placeholder, this.DatabaseColumnName, this.Length, this.Sample){
				dateValue = this.dateValue,
				date = this.date
			};
		}

		public override String GetFieldListDisplayValue(String value) {
			if (value == null) {
				return null;
			}
			DateTime ret;
			// Text not in the exchange format is returned unchanged instead of failing.
			if (!DateTime.TryParseExact(value.Trim(), StoreDialogDateField.extFormat, new CultureInfo ("en-US"), DateTimeStyles.None, out ret)) {
				return value;
			}
			return ret.ToString (StoreDialogDateField.format);
		}

		public override void SetValue(String value) {
			// Unlike GetFieldListDisplayValue there is no fallback: text not in the exchange
			// format makes ParseExact throw a FormatException.
			this.Date = new DateTime? (DateTime.ParseExact (value.Trim (), StoreDialogDateField.extFormat, new CultureInfo("en-US")));
		}

		public override bool IsSelectedValue (string value)
		{

			DateTime ret;
			// Text that does not parse in the exchange format is never treated as selected.
			if (!DateTime.TryParseExact (value.Trim (), StoreDialogDateField.extFormat, new CultureInfo ("en-US"), DateTimeStyles.None, out ret)) {
				return false;
			}
			if (Date != null) {
				return ret.Equals (this.Date.Value);
			} else {
				return value.Equals ("");
			}
		}

		public override bool CanHaveMultipleValues ()
		{
			return false;
		}

		public override List<string> GetSelectListValues ()
		{
			List<string> ret = new List<string> ();
			if (date != null) {
				// The list holds at most one entry and is empty, not null, when no date is set.
				ret.Add (this.date.Value.ToString (extFormat, new CultureInfo ("en-US")));
			}
			return ret;
		}

		public override void Update (StoreDialogField field)
		{
			// Requires an exact type match, so subclasses of this field are ignored.
			if (field.GetType () != GetType ())
				return;
			this.Date = (field as StoreDialogDateField).Date;
		}
	}
}
