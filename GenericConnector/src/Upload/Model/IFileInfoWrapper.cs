using System;
using System.IO;

namespace GenericConnector.Upload.Model
{
    /// <summary>A file to upload, whatever it comes from.</summary>
    public interface IFileInfoWrapper
    {
        Stream CreateStream();

        string ContentType { get; set; }

        string Extension { get; }

        string Name { get; }

        long Length { get; }

        DateTime LastWriteTimeUtc { get; }
    }
}
