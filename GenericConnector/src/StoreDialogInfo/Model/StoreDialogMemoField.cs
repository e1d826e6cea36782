/*
 * A memo field inherits all of StoreDialogTextField's behaviour. It overrides only Copy, so a copy
 * keeps the memo type, which the template selector uses to choose memo rows.
 */
using GenericConnector.Localization;

namespace GenericConnector.StoreDialogInfo.Model
{
	public class StoreDialogMemoField : StoreDialogTextField
	{
		internal StoreDialogMemoField() {
		}

		internal StoreDialogMemoField (bool isReadOnly, bool isMandatory, string placeholder, string databaseColumnName, int length, string sample) : base(isReadOnly, isMandatory, placeholder, databaseColumnName, length, sample)
		{
		}

		public override StoreDialogField Copy() {
			StoreDialogMemoField copy = new StoreDialogMemoField (this.IsReadOnly, this.IsMandatory, this.Placeholder, this.DatabaseColumnName, this.Length, this.Sample);
			// Set through the Text property, so the new copy raises a Text change notification.
			copy.Text = this.Text;
			return copy;
		}
	}
}
