/*
 * Exception type whose only constructor passes a message to the base Exception.
 */
using System;

namespace Structure
{
	public class ReferenceNotFoundException : Exception
	{
		public ReferenceNotFoundException(string message) : base(message)
		{
			
		}
	}
}
