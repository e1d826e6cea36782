using System.ComponentModel;
using GenericConnector.StoreDialogInfo.Model;

namespace GenericConnector.StoreDialogInfo.ViewModel
{
	/// <summary>
	/// A row of the store dialog page: the field, whether its value passed the last check, and the
	/// native cell that shows it.
	/// </summary>
	public class StoreDialogListItem : INotifyPropertyChanged
	{
		private bool isCorrect = true;

		public StoreDialogListItem (StoreDialogField field)
		{
			Field = field;
		}

		public event PropertyChangedEventHandler PropertyChanged;

		public StoreDialogField Field { get; private set; }

		public bool IsCorrect {
			get { return isCorrect; }
			set {
				if (isCorrect == value) {
					return;
				}
				isCorrect = value;
				PropertyChanged?.Invoke (this, new PropertyChangedEventArgs ("IsCorrect"));
			}
		}

		public object Cell { get; set; }

		/// <summary>Checks the field; a broken rule marks the row and is thrown on.</summary>
		public void Check (bool ignoreMandatoryError)
		{
			try {
				Field.CheckValidity (ignoreMandatoryError);
				IsCorrect = true;
			} catch (InvalidFieldException) {
				IsCorrect = false;
				throw;
			}
		}
	}
}
