/*
 * Starts the app and picks its first page. It sets up crash reporting, Forms and the shared native
 * service. When launched by a view or send intent for an image or application item, it builds a
 * file wrapper factory for that item and opens the upload page; otherwise it opens the target
 * list. Content URIs are read through the content resolver, and any other URI as a local file
 * path. Orientation and screen size changes go to the native service rather than recreating the
 * activity.
 */
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.Net;
using Android.OS;
using Android.Runtime;
using GenericConnector.Droid.Library;
using GenericConnector.Droid.Services;
using GenericConnector.ErrorHandling;
using System;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;
using Xamarin;
using System.Net;
using GenericConnector.Upload.Model;
using PlatformConnectorExtension;
using GenericConnector.Droid.ContentResolvers;
using Exception = System.Exception;
using Uri = System.Uri;

namespace GenericConnector.Droid
{
  [Activity(Theme = "@style/AppTheme", MainLauncher = true, ConfigurationChanges = Android.Content.PM.ConfigChanges.Orientation | Android.Content.PM.ConfigChanges.ScreenSize, NoHistory=true)]
  [IntentFilter(new string[]{"android.intent.action.VIEW", "android.intent.action.SEND"}, 
    Categories=new string[]{"android.intent.category.DEFAULT", "android.intent.category.BROWSABLE"}, DataMimeType="image/*")]
  [IntentFilter(new string[]{"android.intent.action.VIEW", "android.intent.action.SEND"}, 
    Categories=new string[]{"android.intent.category.DEFAULT", "android.intent.category.BROWSABLE"}, DataMimeType="application/*")]
  public class MainActivity : FormsApplicationActivity
  {
    protected async override void OnCreate( Bundle bundle )
    {
      base.OnCreate( bundle );

      Insights.HasPendingCrashReport += (sender, isStartupCrash ) =>
      {
        // On a startup crash the pending reports are purged, blocking until that finishes.
        if (isStartupCrash)
        {
          Insights.PurgePendingCrashReports().Wait();
        }
      };

      Insights.Initialize( "YOUR_INSIGHTS_API_KEY", Android.App.Application.Context);

      Forms.Init( this, bundle );

      // Server certificates are accepted only when the SSL check found no policy errors.
      ServicePointManager.ServerCertificateValidationCallback += (sender,  certificate,  chain,  sslPolicyErrors) => sslPolicyErrors == System.Net.Security.SslPolicyErrors.None;

      ActionBar.SetIcon(Resource.Drawable.Actionbar_Icon);

      var nativeService = AndroidService.Instance;
      nativeService.Activity = this;
      nativeService.CredentialsStorage = DatabaseManager.Instance;
      var app = new App(nativeService);
      LoadApplication( app );
      // externe Anwendung will etwas an RalviVik senden
      if ( this.Intent.Action != null && (this.Intent.Action.Equals(Intent.ActionSend) ||
        this.Intent.Action.Equals(Intent.ActionView)) && !this.Intent.Flags.HasFlag(ActivityFlags.LaunchedFromHistory))
      {
        Exception exception = null;
        try
        {
          AbsFileInfoWrapperFactory fileInfoWrapperFactory = null;
          // A send carries the item as its stream extra, a view as the intent's data.
          var extra = this.Intent.Extras?.GetParcelable(Intent.ExtraStream) ?? this.Intent.Data;
          if (extra.ToString().StartsWith("content"))
          {
            var uri = (Android.Net.Uri)extra;
            fileInfoWrapperFactory = new ContentUriWrapperFactory(extra.ToString(), uri,
              this.ContentResolver);
          }
          else
          {
            var uri = new Uri(extra.ToString());
            string path = Uri.UnescapeDataString(uri.AbsolutePath);
            fileInfoWrapperFactory = new FileInfoWrapperFactory(path);
          }
          await app.navigateToUploadPageAsync(fileInfoWrapperFactory);
        }
        catch(Exception e)
        {
          exception = e;
        }
        // On any failure, including a missing extra whose ToString throws, the upload page is
        // still opened, with no factory, before the error is handled.
        if(exception!=null)
        {
          await app.navigateToUploadPageAsync(null);
          ExceptionHelper.Handle( exception );
        }
      } 
      else
      {
          app.navigateToTargetList();
      }
    }

    public override void OnConfigurationChanged(Android.Content.Res.Configuration newConfig)
    {
      base.OnConfigurationChanged(newConfig);

      // The activity declares that it handles orientation and screen size changes itself, so it is
      // not recreated; the new size in dp is forwarded instead.
      AndroidService.Instance.OnConfigurationChange(newConfig.ScreenWidthDp, newConfig.ScreenHeightDp);
    }
  }
}
