/*
 * Empty ViewCell subclass; it adds no content or behaviour beyond a parameterless constructor.
 */
using Xamarin.Forms;
using GenericConnector.Localization;
using GenericConnector.StoreDialogInfo.ViewModel;
using GenericConnector.TargetList.View;

namespace GenericConnector.StoreDialogInfo.View
{
	public class FieldViewCell : ViewCell
	{
		public FieldViewCell () {
		}
	}
}
