/*
 * Builds a FileInfoWrapper for the path held by the base factory, with a new wrapper on each call.
 */
using GenericConnector.Upload.Model;

namespace PlatformConnectorExtension
{
    public class FileInfoWrapperFactory : AbsFileInfoWrapperFactory
    {
        public FileInfoWrapperFactory(string filename) : base(filename)
        {
        }

        public override IFileInfoWrapper createFileInfoWrapper()
        {
            return new FileInfoWrapper(this.FilePath);
        }
    }
}
