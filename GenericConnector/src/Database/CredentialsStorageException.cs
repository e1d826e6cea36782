using System;

namespace GenericConnector.Database
{
    public class CredentialsStorageException : Exception
    {
        public CredentialsStorageException(string message) : base(message)
        {
        }

        /// <summary>True when the message may be shown to the user as it is.</summary>
        public bool UserPresentable { get; set; }

        /// <summary>True when the error needs no handling at all.</summary>
        public bool Ignorable { get; set; }
    }
}
