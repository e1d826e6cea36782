using System;
using System.Collections;
using System.Net;
using RalviVik.Services.Http.Client;
using Xamarin.Forms;
using System.Threading.Tasks;
using GenericConnector.Localization;

namespace GenericConnector.ErrorHandling
{
	/// <summary>
	/// Exception helper provides <code>IsIgnorableError</code> and <code>Handle</code>
	/// for all exceptions.
	/// </summary>
	public static class ExceptionHelper
	{
		/// <summary>
		/// Returns true if the type of exception is HttpClientRequestException
		/// or WebException and if the error is a server error
		/// </summary>
		/// <param name="e">Exception that needs to be checked</param>
		/// <returns>True if the exception "e" is a server error</returns>
		private static bool IsServerError(Exception e)
		{
			// Matching uses the exact runtime type, so a subclass of HttpClientRequestException or
			// WebException is never classed as a server error and falls through to false.
			if (e.GetType ().Equals (typeof(HttpClientRequestException))) {
				var ex = e as HttpClientRequestException;
				// These codes must not also appear in IsUserPresentableError, because Handle
				// checks user presentability first and the server branch would never be reached.
				return ex.StatusCode == HttpStatusCode.PaymentRequired
				|| ex.StatusCode == HttpStatusCode.Forbidden
				|| ex.StatusCode == HttpStatusCode.MethodNotAllowed
				|| ex.StatusCode == HttpStatusCode.NotAcceptable
				|| ex.StatusCode == HttpStatusCode.Gone
				|| ex.StatusCode == HttpStatusCode.PreconditionFailed
				|| ex.StatusCode == HttpStatusCode.RequestEntityTooLarge
				|| ex.StatusCode == HttpStatusCode.UnsupportedMediaType
				|| ex.StatusCode == HttpStatusCode.RequestedRangeNotSatisfiable
				|| ex.StatusCode == HttpStatusCode.ExpectationFailed
				|| ex.StatusCode == HttpStatusCode.InternalServerError
				|| ex.StatusCode == HttpStatusCode.NotImplemented
				|| ex.StatusCode == HttpStatusCode.BadGateway
				|| ex.StatusCode == HttpStatusCode.HttpVersionNotSupported
				|| ex.StatusCode == HttpStatusCode.VariantAlsoNegotiates;
			} else if (e.GetType ().Equals (typeof(WebException))) {
				var ex = e as WebException;
				// Only this one WebException status counts as a server error; every other status
				// is either user presentable, ignorable or critical.
				return ex.Status == WebExceptionStatus.ServerProtocolViolation;
			}
			return false;
		}

		/// <summary>
		/// Returns true if the type of exception is HttpClientRequestException
		/// or if the type of exception is Exception or WebException and the exception
		/// messages are understandable by users and use full for them to handle the
		/// exception.
		/// </summary>
		/// <param name="e">Exception that needs to be checked</param>
		/// <returns>True if the exception "e" is a user presentable error</returns>
		private static bool IsUserPresentableError(Exception e)
		{
			// Exact type matching applies here too, so wrapped or derived exceptions end up as
			// critical errors unless Handle unwraps them first.
			if (e.GetType ().Equals (typeof(HttpClientRequestException))) {
				var ex = e as HttpClientRequestException;
				// OK is included because the client can raise this exception with a success code;
				// GetUserMessage then shows the exception's own message for it.
				return ex.StatusCode == HttpStatusCode.OK
				|| ex.StatusCode == HttpStatusCode.Unauthorized
				|| ex.StatusCode == HttpStatusCode.NotFound
				|| ex.StatusCode == HttpStatusCode.ProxyAuthenticationRequired
				|| ex.StatusCode == HttpStatusCode.Conflict
				|| ex.StatusCode == HttpStatusCode.TooManyRequests
				|| ex.StatusCode == (HttpStatusCode)444
				|| ex.StatusCode == HttpStatusCode.ServiceUnavailable
				|| ex.StatusCode == HttpStatusCode.GatewayTimeout
				|| ex.StatusCode == HttpStatusCode.InsufficientStorage;
			} else if (e.GetType ().Equals (typeof(WebException))) {
				var ex = e as WebException;
				return ex.Status == WebExceptionStatus.Success
				|| ex.Status == WebExceptionStatus.NameResolutionFailure
				|| ex.Status == WebExceptionStatus.ConnectFailure
				|| ex.Status == WebExceptionStatus.ReceiveFailure
				|| ex.Status == WebExceptionStatus.SendFailure
				|| ex.Status == WebExceptionStatus.ConnectionClosed
				|| ex.Status == WebExceptionStatus.TrustFailure
				|| ex.Status == WebExceptionStatus.SecureChannelFailure
				|| ex.Status == WebExceptionStatus.KeepAliveFailure
				|| ex.Status == WebExceptionStatus.Timeout
				|| ex.Status == WebExceptionStatus.ProxyNameResolutionFailure
				|| ex.Status == WebExceptionStatus.CacheEntryNotFound
				|| ex.Status == WebExceptionStatus.RequestProhibitedByCachePolicy
				|| ex.Status == WebExceptionStatus.RequestProhibitedByProxy;
			} else if (e.GetType().Equals(typeof(StoreDialogInfo.Model.InvalidFieldException))) {
				return true;
			} else if (e.GetType().Equals(typeof(UploadTargetList.Model.UploadTargetListEmptyException))) {
				return true;
			} else if (e.GetType().Equals(typeof(Database.CredentialsStorageException))) {
				// The storage exception decides for itself whether it can be shown to the user.
				return (e as Database.CredentialsStorageException).UserPresentable;
			} else if (e.GetType ().Equals (typeof(SelectTarget.Model.TargetNotFoundException))) {
				var ex = e as SelectTarget.Model.TargetNotFoundException;
				return ex.IsUserPresentable;
			} else if (e.GetType ().Equals (typeof(ScanConnection.Model.QrCodeScannerException))) {
				return true;
			}
			// Any type not listed here is not user presentable, so Handle reports it as a server
			// or critical error.
			return false;
		}

		/// <summary>
		/// Returns true if the type of exception is Exception or WebException and
		/// the exceptions should not be handled.
		/// </summary>
		/// <param name="e">Exception that needs to be checked</param>
		/// <returns>True if the exception "e" is ignorable</returns>
		public static bool IsIgnorableError(this Exception e)
		{
			// Only the first inner exception is checked, so an AggregateException with several
			// inner exceptions is judged by the first alone. An AggregateException without an
			// inner exception would throw here.
			if (e.GetType().Equals(typeof(AggregateException))) {
				return e.InnerException.IsIgnorableError ();
			} else if (e.GetType().Equals(typeof(TaskCanceledException))) {
				// A cancelled task is ignored because requests are cancelled on purpose when a
				// page is left.
				return true;
			} else if (e.GetType().Equals(typeof(Database.CredentialsStorageException))) {
				return (e as Database.CredentialsStorageException).Ignorable;
			} else if (e.GetType().Equals(typeof(WebException))) {
				var ex = e as WebException;
				// A cancelled web request is ignorable for the same reason as a cancelled task.
				return ex.Status == WebExceptionStatus.RequestCanceled;
			}
			return false;
		}

		/// <summary>
		/// Returns a translated message for users (3rd party exceptions like the
		/// HttpClientRequestException and WebException are translated so that the
		/// user can understand them, the app's own exceptions already carry a
		/// readable message).
		/// </summary>
		/// <param name="e">Exception to get the translated messages from</param>
		/// <returns>Clear message of the exception "e"</returns>
		private static string GetUserMessage(Exception e)
		{
			if (e.GetType().Equals(typeof(HttpClientRequestException)))
			{
				HttpClientRequestException ex = e as HttpClientRequestException;

				// A message sent by the server takes precedence over the generic text for the
				// status code.
				if (ex.Error != null && !string.IsNullOrEmpty(ex.Error.Message)) {
					return ex.Error.Message;
				}
				else
				{
					// The status is switched on as an int so codes without an HttpStatusCode
					// member, such as 444, can still be matched.
					switch ((int)ex.StatusCode)
					{
					case (int)HttpStatusCode.OK:
						return ex.Message;
					case (int)HttpStatusCode.BadRequest:
						return StringResources.Http400;
					case (int)HttpStatusCode.Unauthorized:
						return StringResources.Http401;
					case (int)HttpStatusCode.PaymentRequired:
						return StringResources.Http402;
					case (int)HttpStatusCode.Forbidden:
						return StringResources.Http403;
					case (int)HttpStatusCode.NotFound:
						return StringResources.Http404;
					case (int)HttpStatusCode.MethodNotAllowed:
						return StringResources.Http405;
					case (int)HttpStatusCode.NotAcceptable:
						return StringResources.Http406;
					case (int)HttpStatusCode.ProxyAuthenticationRequired:
						return StringResources.Http407;
					case (int)HttpStatusCode.RequestTimeout:
						return StringResources.Http408;
					case (int)HttpStatusCode.Conflict:
						return StringResources.Http409;
					case (int)HttpStatusCode.Gone:
						return StringResources.Http410;
					case (int)HttpStatusCode.LengthRequired:
						return StringResources.Http411;
					case (int)HttpStatusCode.PreconditionFailed:
						return StringResources.Http412;
					case (int)HttpStatusCode.RequestEntityTooLarge:
						return StringResources.Http413;
					case (int)HttpStatusCode.RequestUriTooLong:
						return StringResources.Http414;
					case (int)HttpStatusCode.UnsupportedMediaType:
						return StringResources.Http415;
					case (int)HttpStatusCode.RequestedRangeNotSatisfiable:
						return StringResources.Http416;
					case (int)HttpStatusCode.ExpectationFailed:
						return StringResources.Http417;
					case (int)HttpStatusCode.UpgradeRequired:
						return StringResources.Http426;
					case (int)HttpStatusCode.TooManyRequests:
						return StringResources.Http429;
					case (int)HttpStatusCode.RequestHeaderFieldsTooLarge:
						return StringResources.Http431;
					case 444:
						return StringResources.Http444;
					case (int)HttpStatusCode.InternalServerError:
						return StringResources.Http500;
					case (int)HttpStatusCode.NotImplemented:
						return StringResources.Http501;
					case (int)HttpStatusCode.BadGateway:
						return StringResources.Http502;
					case (int)HttpStatusCode.ServiceUnavailable:
						return StringResources.Http503;
					case (int)HttpStatusCode.GatewayTimeout:
						return StringResources.Http504;
					case (int)HttpStatusCode.HttpVersionNotSupported:
						return StringResources.Http505;
					case (int)HttpStatusCode.VariantAlsoNegotiates:
						return StringResources.Http506;
					case (int)HttpStatusCode.InsufficientStorage:
						return StringResources.Http507;
					default:
					{
						// Codes without an entry, for example 418, get the generic unknown error
						// text.
						return StringResources.UnknownError;
					}
					}
				}
			}
			else if (e.GetType().Equals(typeof(WebException)))
			{
				WebException ex = e as WebException;

				switch ((int)ex.Status)
				{
				case (int)WebExceptionStatus.Success:
					// Success carries no useful status text, so the exception's own message is
					// shown instead.
					return e.Message;
				case (int)WebExceptionStatus.NameResolutionFailure:
					return StringResources.NameResolutionFailure;
				case (int)WebExceptionStatus.ConnectFailure:
					return StringResources.ConnectFailure;
				case (int)WebExceptionStatus.ReceiveFailure:
					return StringResources.ReceiveFailure;
				case (int)WebExceptionStatus.SendFailure:
					return StringResources.SendFailure;
				case (int)WebExceptionStatus.PipelineFailure:
					return StringResources.PipelineFailure;
				case (int)WebExceptionStatus.RequestCanceled:
					return StringResources.RequestCanceled;
				case (int)WebExceptionStatus.ProtocolError:
					return StringResources.ProtocolError;
				case (int)WebExceptionStatus.ConnectionClosed:
					return StringResources.ConnectionClosed;
				case (int)WebExceptionStatus.TrustFailure:
					return StringResources.TrustFailure;
				case (int)WebExceptionStatus.SecureChannelFailure:
					return StringResources.SecureChannelFailure;
				case (int)WebExceptionStatus.ServerProtocolViolation:
					return StringResources.ServerProtocolViolation;
				case (int)WebExceptionStatus.KeepAliveFailure:
					return StringResources.KeepAliveFailure;
				case (int)WebExceptionStatus.Pending:
					return StringResources.Pending;
				case (int)WebExceptionStatus.Timeout:
					return StringResources.Timeout;
				case (int)WebExceptionStatus.ProxyNameResolutionFailure:
					return StringResources.ProxyNameResolutionFailure;
				case (int)WebExceptionStatus.UnknownError:
					return StringResources.UnknownError;
				case (int)WebExceptionStatus.MessageLengthLimitExceeded:
					return StringResources.MessageLengthLimitExceeded;
				case (int)WebExceptionStatus.CacheEntryNotFound:
					return StringResources.CacheEntryNotFound;
				case (int)WebExceptionStatus.RequestProhibitedByCachePolicy:
					return StringResources.RequestProhibitedByCachePolicy;
				case (int)WebExceptionStatus.RequestProhibitedByProxy:
					return StringResources.RequestProhibitedByProxy;
				default:
					{
						// Status values with no translation fall back to the raw message, which
						// may not be translated.
						return e.Message;
					}
				}
			}
			else if (e.GetType().Equals(typeof(Database.CredentialsStorageException))
				|| e.GetType().Equals(typeof(SelectTarget.Model.TargetNotFoundException))
				|| e.GetType().Equals(typeof(StoreDialogInfo.Model.InvalidFieldException))
				|| e.GetType().Equals(typeof(UploadTargetList.Model.UploadTargetListEmptyException))
				|| e.GetType().Equals(typeof(ScanConnection.Model.QrCodeScannerException)))
			{
				// The app's own exceptions already carry a readable message, so it is passed on
				// unchanged.
				return e.Message;
			}
			// Any other type gets the generic text so raw internal messages never reach the user.
			return StringResources.UnknownError;
		}

		/// <summary>
		/// This method recursively Gets messages from all inner exceptions too.
		/// </summary>
		/// <param name="e">Exception to extract all info</param>
		/// <param name="prefix">Prefix that is used for every line</param>
		/// <returns>Recursively extracted message out of the exception "e"</returns>
		private static string GetDeveloperMessage(Exception e, string prefix)
		{
			// Each nesting level adds one tab to the prefix, so inner exceptions are indented one
			// step further than their parent.
			String message = prefix + "(\n";

			message += prefix + "\tException: " + e.GetType().FullName;
			message += prefix + "\tHResult: " + e.HResult;

			if (e.Message != null)
			{
				message += prefix + "\tMessage: " + e.Message;
			}

			if (e.Source != null)
			{
				message += prefix + "\tSource: " + e.Source;
			}

			if (e.HelpLink != null)
			{
				message += prefix + "\tHelpLink: " + e.HelpLink;
			}

			if (e.Data != null)
			{
				message += prefix + "\t(";

				foreach (DictionaryEntry t in e.Data)
				{
					// Data entries are printed with ToString on both key and value, so a null
					// value in Data would throw here.
					message += prefix + "\t\t" + t.Key.ToString() + " -> " + t.Value.ToString();
				}

				message += prefix + "\t)";
			}

			if (e.StackTrace != null)
			{
				message += prefix + "\tStackTrace:\n" + e.StackTrace + "\n";
			}

			if (e.InnerException != null)
			{
				message += prefix + "\tInnerException:\n";
				// The recursion follows the InnerException chain until it ends. For an
				// AggregateException only the first inner exception is included.
				message += GetDeveloperMessage(e.InnerException, prefix + "\t");
			}

			message += prefix + ")";

			return message;
		}

        /// <summary>
        /// Handles all exceptions and sends the matching error message through the
        /// MessagingCenter so it can be displayed to users.
        ///
        /// If a 3rd party exception like HttpClientRequestException is encountered it will
        /// be translated into a message that is clear for users if the error is
        /// user presentable.
        /// </summary>
        /// <param name="e"> The exception that was thrown </param>
        public static void Handle(this Exception e)
		{
			// An AggregateException is unwrapped before anything is sent, so the message describes
			// the first inner exception and not the wrapper.
			if (e.GetType().Equals(typeof(AggregateException))) {
				e.InnerException.Handle ();
			} else if (!e.IsIgnorableError()) {
                // The order of these checks matters: user presentable comes first, then server,
                // and everything else is critical.
                if (IsUserPresentableError(e))
				{
					MessagingCenter.Send<Exception, string>(e, "UserError", GetUserMessage(e));
				}
                else if (IsServerError(e))
				{
					// IsServerError can be true for a WebException too, so the sender goes as an Exception.
					MessagingCenter.Send<Exception, Tuple<string,string>>(e, "ServerError", new Tuple<string, string>(GetUserMessage(e), GetDeveloperMessage(e, "")));
				}
				else
				{
					// The critical message carries both the user text and the developer dump as a
					// tuple, while the user error message carries only the text.
					MessagingCenter.Send<Exception, Tuple<string,string>>(e, "CriticalError", new Tuple<string, string>(GetUserMessage(e), GetDeveloperMessage(e, "")));
				}
			}
		}
	}
}
