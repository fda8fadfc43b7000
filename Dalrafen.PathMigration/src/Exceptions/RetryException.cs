/*
 * Signals that an operation may be retried and carries how many seconds to wait first;
 * DelaySeconds is 5 unless the thrower sets it.
 */
using System;
using System.Runtime.Serialization;

namespace Dalrafen.PathMigration.Exceptions
{
	public class RetryException : Exception
	{
		public int DelaySeconds { get; set; } = 5;
		public RetryException() : base()
		{
		}

		public RetryException(string message) : base(message)
		{
		}

		public RetryException(string message, Exception inner) : base(message, inner)
		{
		}

		protected RetryException(SerializationInfo info, StreamingContext context) : base(info, context)
		{
		}
	}
}
