/*
 * Exception type for internal failures. The DmxError constructor formats the code in hex, so 26
 * becomes "DMX_Err:0x1A.".
 */
using System;

namespace Ixtevik.SqvWriting
{
	public class DMxInternalException : Exception
	{
		public DMxInternalException(string message, Exception inner) : base(message, inner)
		{
		}

		public DMxInternalException(string message) : base(message)
		{
		}

		public DMxInternalException()
		{
		}

		internal DMxInternalException(DmxError error) : base(string.Format("DMX_Err:0x{0:X}.", (int)error))
		{
		}
	}
}
