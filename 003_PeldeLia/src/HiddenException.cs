/*
 * An exception that carries only a message, passed straight to Exception.
 */
using System;

namespace PeldeLia
{
	public class HiddenException : Exception
	{
		public HiddenException(string NewMessage) : base(NewMessage)
		{
		}
	}
}
