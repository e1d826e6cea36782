using System;
using Xamarin.Forms;

namespace GenericConnector.View
{
    /// <summary>
    /// A label that shows a date; a tap opens the phone's date dialog (see its renderer), which
    /// sets Date and calls Update.
    /// </summary>
    public class HubDatePicker : Label
    {
        public static readonly BindableProperty DateProperty = BindableProperty.Create(nameof(Date), typeof(DateTime?), typeof(HubDatePicker), null, BindingMode.TwoWay);

        public DateTime? Date
        {
            get { return (DateTime?)GetValue(DateProperty); }
            set { SetValue(DateProperty, value); }
        }

        /// <summary>Shows the date that was set, in the format of the date fields.</summary>
        public void Update()
        {
            if (Date != null)
            {
                Text = Date.Value.ToString(StoreDialogInfo.Model.StoreDialogDateField.format);
            }
        }
    }
}
