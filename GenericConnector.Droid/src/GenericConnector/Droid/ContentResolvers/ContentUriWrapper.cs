/*
 * Holds one content item's name, extension, size and already open stream for the upload code. It
 * reads nothing itself and only hands back what the content URI factory gave it.
 */
using System;
using System.IO;
using RalviVik.Services.Http.Client;
using GenericConnector.Upload.Model;

namespace GenericConnector.Droid.ContentResolvers
{
  class ContentUriWrapper : IFileInfoWrapper 
  {
    private string filename;
    private string extension;
    private long length;
    private Stream stream;
    private string contentType;

    public ContentUriWrapper(string filename, string extension, long length, Stream stream)
    {
      this.filename = filename;
      this.extension = extension;
      this.length = length;
      this.stream = stream;
    }

    /// <summary>
    /// Each call wraps the one stream given to the constructor in a new progress stream, paired
    /// with the stored length.
    /// </summary>
    public Stream CreateStream()
    {
      return new ProgressFileStream(this.stream, this.length);
    }

    public string ContentType
    {
      get
      {
        return this.contentType;
      }
      set 
      {
        this.contentType = value;
      }
    }

    public string Extension
    {
      get
      {
        return this.extension;
      }
    }

    public string Name
    {
      get
      {
        return this.filename;
      }
    }

    public long Length
    {
      get
      {
        return this.length;
      }
    }

    /// <summary>
    /// Returns the current time on each read, as no write time is kept.
    /// </summary>
    public DateTime LastWriteTimeUtc
    {
      get
      {
        return DateTime.UtcNow;
      }
    }
  }
}
