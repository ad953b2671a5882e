using System;
using System.Diagnostics.CodeAnalysis;
using IXVEVO.SecurityDashboard.Host.Messaging;
using IXVEVO.SecurityDashboard.Sdk.Services;

namespace IXVEVO.SecurityDashboard.Host.Services
{
	public static class HostServiceExceptionHelper
	{
		/// <summary>
		/// Delegate setup to define the method that will parse the given ErrorCode (and any other internal fields) to create
		///  a human readable ErrorMessage property.
		/// </summary>
		public static Func<HostServiceException, string> ServiceErrorParser =
			exception => $"Parser not defined for Type: {exception.GetType()} & Code: {exception.ErrorCode}";

		[DoesNotReturn]
		public static void ThrowHostServiceException<T>(
			string baseMessage,
			uint errorCode)
		where T : HostServiceException
		{
			ThrowHostServiceException<T>(baseMessage, null, errorCode);
		}

		/// <summary>
		/// T needs a public constructor that takes the message string.
		/// </summary>
		[DoesNotReturn]
		public static void ThrowHostServiceException<T>(
			string baseMessage,
			ExceptionBody? body,
			uint errorCode)
		where T : HostServiceException
		{
			var exception = Activator.CreateInstance(typeof(T), baseMessage) as T ?? Activator.CreateInstance<T>();

			// These fields are set before ServiceErrorParser runs because the parser reads
			// ErrorCode and the others.
			exception.ErrorCode = errorCode;
			// Without a body, the type and message fields are empty strings, never null.
			exception.ExceptionType = body?.ExceptionType ?? string.Empty;
			exception.ExceptionMessage = body?.ExceptionMessage ?? string.Empty;

			// Next: Give the ServiceErrorParser the opportunity to set the ErrorMessage field that has a human readable
			//  value for the given ErrorCode (and any other internal fields), and can be used for trouble shooting
			//  failures.
			exception.ErrorMessage = ServiceErrorParser(exception);

			throw exception;
		}
	}
}
