/*
 * Restyles every Xamarin.Forms Entry on Android. It gives a white background with left padding,
 * takes hint and text colors from the app's resources, uses italic type while empty and normal
 * type once text is present, and sets a selection action mode that never opens.
 */
using Android.Content;
using Android.Graphics;
using Android.Views;
using Android.Widget;
using GenericConnector.Upload.AddFile;
using GenericConnector.Droid.ContentResolvers;
using System;
using System.ComponentModel;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;
using ActionMode = Android.Views.ActionMode;
using Color = Xamarin.Forms.Color;
[assembly: Xamarin.Forms.ExportRenderer(typeof(Xamarin.Forms.Entry), typeof(GenericConnector.Droid.Renders.HubEntryRender))]

namespace GenericConnector.Droid.Renders
{
  public class HubEntryRender : EntryRenderer, ActionMode.ICallback
  {
    protected override void OnElementChanged( ElementChangedEventArgs<Xamarin.Forms.Entry> e )
    {
      // The base call creates the native control, so it must run before Control is read.
      base.OnElementChanged( e );

      var control = this.Control;

      control.SetBackgroundColor(Android.Graphics.Color.White);
      control.SetPadding(10, 0, 0, 0);

      //setting hint color
      Color entryHintColor = (Color)App.ResourceManager.getResource( "EntryHintColor" );
      // Forms colors hold channels from 0 to 1, which are scaled and truncated to 0–255, so 0.5
      // gives 127; alpha is dropped.
      int entryHintRed = (int)(entryHintColor.R * 255); 
      int entryHintGreen = (int)(entryHintColor.G * 255); 
      int entryHintBlue = (int)(entryHintColor.B * 255); 
      control.SetHintTextColor(Android.Graphics.Color.Rgb(entryHintRed, entryHintGreen, entryHintBlue));

      //Setting the text color
      Color entryTextColor = (Color)App.ResourceManager.getResource( "EntryTextColor" );
      int entryTextRed = (int)(entryTextColor.R * 255); 
      int entryTextGreen = (int)(entryTextColor.G * 255); 
      int entryTextBlue = (int)(entryTextColor.B * 255); 
      control.SetTextColor(Android.Graphics.Color.Rgb(entryTextRed,entryTextGreen,entryTextBlue));

      // Disable copy+paste
      control.CustomSelectionActionModeCallback = this;

      UpdateStyle();
    }
    
    private void UpdateStyle()
    {
      var control = this.Control;

      // The typeface tracks whether the text is empty, so the hint shows in italics. This runs
      // once on attach and again on each Text change.
      if (control.Text.Length == 0)
      {
        control.SetTypeface(null, TypefaceStyle.Italic);
      }
      else
      {
        control.SetTypeface(null, TypefaceStyle.Normal);
      }
    }

    protected override void OnElementPropertyChanged( object sender, PropertyChangedEventArgs e )
    {
      base.OnElementPropertyChanged( sender, e );

      if (e.PropertyName.Equals("Text"))
      {
        UpdateStyle();
      }
    }

    public bool OnPrepareActionMode(ActionMode mode, IMenu menu)
    {
      return false;
    }

    /// <summary>
    /// Returning false cancels the action mode, so the selection toolbar with copy, cut and paste
    /// never appears.
    /// </summary>
    public bool OnCreateActionMode(ActionMode mode, IMenu menu)
    {
      return false;
    }

    public bool OnActionItemClicked(ActionMode mode, IMenuItem item)
    {
      return false;
    }

    public void OnDestroyActionMode(ActionMode mode)
    {
    }
  }
}
