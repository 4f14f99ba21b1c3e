using System;

namespace Common.CoreStandard.Exceptions
{
	/// <summary>
	/// A repository could not turn the server's reply into its model.
	/// </summary>
	public class RepositoryException : Exception
	{
		public RepositoryException(string message, Exception innerException) : base(message, innerException)
		{
		}
	}
}
