/*
 * Builds a ContentUriWrapper for an Android content URI. It asks the content resolver for the
 * item's display name and size, derives the extension from the name, and opens the item's input
 * stream for the wrapper to carry.
 */
using Android.Content;
using Android.Database;
using Android.Net;
using Android.Provider;
using GenericConnector.Upload.Model;
using System;

namespace GenericConnector.Droid.ContentResolvers
{
  public class ContentUriWrapperFactory : AbsFileInfoWrapperFactory
  {
    private Android.Net.Uri uri;
    private ContentResolver contentResolver;

    public ContentUriWrapperFactory(string filename, Android.Net.Uri uri, ContentResolver contentResolver) : base(filename)
    {
      this.uri = uri;
      this.contentResolver = contentResolver;
    }

    public override IFileInfoWrapper createFileInfoWrapper()
    {
      string filename = "";
      long length = 0;

      string[] projection = { IOpenableColumns.DisplayName, IOpenableColumns.Size };
      var cursor = this.contentResolver.Query(this.uri, projection, null, null, null);
      if (cursor != null)
      {
        var nameIndex = cursor.GetColumnIndex(IOpenableColumns.DisplayName);
        var sizeIndex = cursor.GetColumnIndex(IOpenableColumns.Size);

        // Only the first row is read; the cursor is closed even when reading it fails.
        try
        {
          cursor.MoveToFirst();
          filename = cursor.GetString(nameIndex);
          length = cursor.GetLong(sizeIndex);
        }
        finally
        {
          cursor.Close();
        }
      }
      else
      {
        // With no cursor, the name falls back to the URI's last path segment and the length is set
        // to 1, as no size is known.
        filename = this.uri.LastPathSegment;
        length = 1;
      }
      String extension = "";

      if (filename.Contains("."))
      {
        // The extension keeps its dot and starts at the last one, so "scan.final.pdf" gives
        // ".pdf"; a name with no dot keeps an empty extension.
        extension = filename.Substring(filename.LastIndexOf('.'));
      }

      return new ContentUriWrapper(filename, extension, length, this.contentResolver.OpenInputStream( this.uri ));
    }
  }
}
