using System;

namespace Dalrafen.PathMigration.Exceptions
{
	/// <summary>
	/// A 4xx answer from a web API, with its status code and body.
	/// </summary>
	public class BadRequestException : Exception
	{
		public int StatusCode { get; }

		public BadRequestException(int statusCode, string message) : base(message)
		{
			StatusCode = statusCode;
		}
	}
}
