/*
 * Exception carrying a message and whether that message may be shown to the user.
 */
using System;

namespace GenericConnector.SelectTarget.Model
{
    public class TargetNotFoundException : Exception
    {
        public TargetNotFoundException(string message, bool isUserPresentable) : base(message)
        {
            IsUserPresentable = isUserPresentable;
        }

        public bool IsUserPresentable { get; set; }
    }
}
