/*
 * Event data with a message code, detail code, text, method name, tag and exception, all settable
 * only inside this assembly.
 */
using System;

namespace Structure
{
	public class DBAEventArgs: EventArgs
	{
		public int MessageCode { get; internal set; }

		public int DetailCode { get; internal set; }

		public string Message { get; internal set; }

		public string MethodeName { get; internal set; }

		public object Tag { get; internal set; }

		public Exception ThrownException { get; internal set; }
	}
}
