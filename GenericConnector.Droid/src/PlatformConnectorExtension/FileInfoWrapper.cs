/*
 * Adapts a file path to the upload wrapper interface. The name, extension, length and last write
 * time are read from FileInfo. The content type is whatever the caller sets. CreateStream opens a
 * new read stream on each call and wraps it in a ProgressFileStream; whoever calls it owns and
 * must dispose that stream.
 */
using System;
using System.IO;
using RalviVik.Services.Http.Client;
using GenericConnector.Upload.Model;

namespace PlatformConnectorExtension
{
    class FileInfoWrapper : IFileInfoWrapper
    {
        private FileInfo fileInfo;

        private string contentType;

        public FileInfoWrapper(string filename)
        {
            this.fileInfo = new FileInfo(filename);
        }

        public System.IO.Stream CreateStream()
        {
            // FileShare.ReadWrite lets the file be opened even while other handles are reading or
            // writing it.
            FileStream s = this.fileInfo.Open(FileMode.Open, FileAccess.Read, FileShare.ReadWrite);
            ProgressFileStream stream = new ProgressFileStream(s);
            return stream;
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
                return this.fileInfo.Extension;
            }
        }

        public string Name
        {
            get
            {
                return this.fileInfo.Name;
            }
        }

        public long Length
        {
            get
            {
                // FileInfo.Length throws FileNotFoundException if the file does not exist.
                return this.fileInfo.Length;
            }
        }

        public DateTime LastWriteTimeUtc
        {
            get
            {
                // The local time is converted to UTC.
                return this.fileInfo.LastWriteTime.ToUniversalTime();
            }
        }
    }
}
