using System;
using System.Collections.Generic;
using System.ComponentModel;
using Newtonsoft.Json;

namespace GenericConnector.StoreDialogInfo.Model
{
	/// <summary>
	/// One index field of a store dialog, with the value that the user presets for it. Placeholder
	/// is the field's label, DatabaseColumnName the name the server knows it by, and Length the
	/// most characters it takes (0: no limit).
	/// </summary>
	public abstract class StoreDialogField : INotifyPropertyChanged
	{
		protected StoreDialogField ()
		{
		}

		protected StoreDialogField (bool isReadOnly, bool isMandatory, string placeholder, string databaseColumnName, int length, string sample)
		{
			IsReadOnly = isReadOnly;
			IsMandatory = isMandatory;
			Placeholder = placeholder;
			DatabaseColumnName = databaseColumnName;
			Length = length;
			Sample = sample;
		}

		public event PropertyChangedEventHandler PropertyChanged;

		[JsonProperty]
		public bool IsReadOnly { get; private set; }

		[JsonProperty]
		public bool IsMandatory { get; private set; }

		[JsonProperty]
		public string Placeholder { get; private set; }

		[JsonProperty]
		public string DatabaseColumnName { get; private set; }

		[JsonProperty]
		public int Length { get; private set; }

		[JsonProperty]
		public string Sample { get; private set; }

		/// <summary>The value as a filter text.</summary>
		public abstract String FilterString { get; }

		/// <summary>The value as the server takes it.</summary>
		public abstract String FieldValue { get; }

		public abstract bool HasValues ();

		/// <summary>Throws InvalidFieldException with a text for the user when the value breaks a rule.</summary>
		public abstract void CheckValidity (bool ignoreMandatoryError);

		public abstract StoreDialogField Copy ();

		public abstract String GetFieldListDisplayValue (String value);

		public abstract void SetValue (String value);

		public abstract bool IsSelectedValue (string value);

		public abstract bool CanHaveMultipleValues ();

		public abstract List<string> GetSelectListValues ();

		public abstract void Update (StoreDialogField field);

		protected void OnPropertyChanged (string propertyName)
		{
			PropertyChanged?.Invoke (this, new PropertyChangedEventArgs (propertyName));
		}
	}
}
