/*
 * Exception type that adds nothing to Exception but a message constructor.
 */
using System;

namespace GenericConnector.UploadTargetList.Model
{
    public class UploadTargetListEmptyException : Exception
    {
        public UploadTargetListEmptyException(string message) : base(message)
        {
        }
    }
}
