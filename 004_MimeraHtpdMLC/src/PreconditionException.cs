using System;

namespace Mimera.Htpd.MLC
{
	/// <summary>
	/// Thrown when the state a method needs does not hold.
	/// </summary>
	public class PreconditionException : Exception
	{
		public PreconditionException()
		{
		}

		public PreconditionException(string message) : base(message)
		{
		}

		public PreconditionException(string message, Exception innerException) : base(message, innerException)
		{
		}
	}
}
