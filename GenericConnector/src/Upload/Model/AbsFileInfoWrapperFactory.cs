namespace GenericConnector.Upload.Model
{
    /// <summary>Makes the wrapper of a shared file when it is needed.</summary>
    public abstract class AbsFileInfoWrapperFactory
    {
        protected AbsFileInfoWrapperFactory(string filename)
        {
            FilePath = filename;
        }

        public string FilePath { get; private set; }

        public abstract IFileInfoWrapper createFileInfoWrapper();
    }
}
