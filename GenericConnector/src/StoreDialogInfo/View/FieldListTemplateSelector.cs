/*
 * Picks the Xamarin.Forms row template for each store dialog list item by the exact runtime type
 * of its field. Numeric, date, memo and text fields each have a read-only variant chosen from
 * IsReadOnly. Keyword and keyword-entry fields get a single template whatever IsReadOnly says. Any
 * type not matched, including subclasses of the listed fields, falls back to the text rows.
 */
using Xamarin.Forms;
using GenericConnector.TargetList.View;
using GenericConnector.StoreDialogInfo.ViewModel;
using GenericConnector.StoreDialogInfo.Model;

namespace GenericConnector.StoreDialogInfo.View
{
	public class FieldListTemplateSelector : DataTemplateSelector
	{

		public DataTemplate TextRow { get; set; }

		public DataTemplate MemoRow { get; set; }

		public DataTemplate NumericRow { get; set; }

		public DataTemplate KeywordEntryRow { get; set; }

		public DataTemplate KeywordRow { get; set; }

		public DataTemplate DateRow { get; set; }

		public DataTemplate ReadOnlyTextRow { get; set; }

		public DataTemplate ReadOnlyMemoRow { get; set; }

		public DataTemplate ReadOnlyDateRow { get; set; }

		public DataTemplate ReadOnlyNumericRow { get; set; }

		public FieldListTemplateSelector ()
		{
		}

		protected override DataTemplate OnSelectTemplate (object item, BindableObject container)
		{
			// Assumes every item is a StoreDialogListItem with a non-null Field.
			StoreDialogListItem fi = item as StoreDialogListItem;

			// Comparisons use exact types, so the memo check is needed even though memo derives
			// from text.
			if (fi.Field.GetType () == typeof(StoreDialogNumericField)) {
				if (fi.Field.IsReadOnly) {
					return this.ReadOnlyNumericRow;
				}
				return this.NumericRow;
			} else if (fi.Field.GetType () == typeof(StoreDialogDateField)) {
				if (fi.Field.IsReadOnly) {
					return this.ReadOnlyDateRow;
				}
				return this.DateRow;
			} else if (fi.Field.GetType () == typeof(StoreDialogKeywordEntryField)) {
				return this.KeywordEntryRow;
			} else if (fi.Field.GetType () == typeof(StoreDialogKeywordField)) {
				return this.KeywordRow;
			} else if (fi.Field.GetType () == typeof(StoreDialogMemoField)) {
				if (fi.Field.IsReadOnly) {
					return this.ReadOnlyMemoRow;
				}
				return this.MemoRow;
			} else {
				// Plain text fields and all unmatched field types end up here.
				if (fi.Field.IsReadOnly) {
					return this.ReadOnlyTextRow;
				}
				return this.TextRow;
			}
		}
	}
}
