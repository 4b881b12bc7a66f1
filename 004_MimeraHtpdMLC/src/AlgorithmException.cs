using System;

namespace Mimera.Htpd.MLC
{
	/// <summary>
	/// Thrown when a numerical algorithm fails, e.g. does not converge.
	/// </summary>
	public class AlgorithmException : Exception
	{
		public AlgorithmException(string message) : base(message)
		{
		}
	}
}
