namespace com.evnero.loaders.ac3d
{
	using System;

	/// <summary>
	/// Splits a line into tokens at any of the delimiter characters (white space unless given).
	/// </summary>
	public class StringTokenizer
	{
		private string[] tokens;
		private int next;

		public StringTokenizer(string str) : this(str, " \t\n\r\f")
		{
		}

		public StringTokenizer(string str, string delim)
		{
			tokens = str.Split(delim.ToCharArray(), StringSplitOptions.RemoveEmptyEntries);
		}

		public virtual string nextToken()
		{
			if (next >= tokens.Length)
			{
				throw new InvalidOperationException("StringTokenizer: no more tokens");
			}
			return tokens[next++];
		}
	}
}
