/*
 * Exception with a user-facing text for a field value that breaks a rule.
 */
using System;

namespace GenericConnector.StoreDialogInfo.Model
{
	public class InvalidFieldException : Exception
	{
		public InvalidFieldException (string message) : base (message)
		{
		}
	}
}
