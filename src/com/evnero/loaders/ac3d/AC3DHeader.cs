/*
 * Read-only holder for an AC3D file's first line: its four-character file type and its format
 * version parsed from hex.
 */
namespace com.evnero.loaders.ac3d
{
	public class AC3DHeader
	{
		private string _filetype;

		private int _version;


		public AC3DHeader(string filetype, int version)
		{
			this._filetype = filetype;
			this._version = version;
		}

		public virtual string filetype
		{
			get
			{
				return _filetype;
			}
		}

		public virtual int version
		{
			get
			{
				return _version;
			}
		}
	}
}
