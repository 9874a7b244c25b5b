/*
 * An exception that carries only its message and adds no members of its own.
 */
namespace com.evnero.loaders.ac3d
{
	using System;

	public class FileFormatException : Exception
	{
		public FileFormatException(string message) : base(message)
		{
		}
	}
}
