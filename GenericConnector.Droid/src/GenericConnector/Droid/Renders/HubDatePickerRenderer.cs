/*
 * Turns the date label into a tap target. A tap opens Android's date dialog at the element's date,
 * or at today if it has none. The date picked is written back to the element, and then its Update
 * is called.
 */
[assembly: Xamarin.Forms.ExportRenderer(typeof(GenericConnector.View.HubDatePicker), typeof(GenericConnector.Droid.Renders.HubDatePickerRenderer))]
namespace GenericConnector.Droid.Renders
{
    using System;
    using Android.App;
    using Android.Runtime;
    using Android.Views;
    using Android.Widget;
    using Xamarin.Forms;
    using Xamarin.Forms.Platform.Android;
    using GenericConnector.View;

    public class HubDatePickerRenderer : LabelRenderer, Android.Views.View.IOnClickListener, DatePickerDialog.IOnDateSetListener
    {
        protected override void OnElementChanged(ElementChangedEventArgs<Label> e)
        {
            base.OnElementChanged(e);

            Control.SetOnClickListener(this);
        }

        public void OnClick(Android.Views.View view)
        {
            var currentDate = (Element as HubDatePicker).Date ?? DateTime.Now;
            // Android months are zero-based, so March (3) is passed as 2.
            var dialog = new DatePickerDialog(Context, this, currentDate.Year, currentDate.Month - 1, currentDate.Day);
            dialog.Show();
        }

        /// <summary>
        /// The date is read from the picker's DateTime, not built from the year, month and day
        /// arguments.
        /// </summary>
        public void OnDateSet(Android.Widget.DatePicker view, int year, int monthOfYear, int dayOfMonth)
        {
            (Element as HubDatePicker).Date = view.DateTime;
            (Element as HubDatePicker).Update();
        }
    }
}
