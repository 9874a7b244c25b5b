namespace com.evnero.loaders.ac3d
{
	public class AC3DHeader
	{
		private string filetype_Renamed;

		private int version_Renamed;


		public AC3DHeader(string filetype, int version)
		{
			this.filetype_Renamed = filetype;
			this.version_Renamed = version;
		}

		public virtual string filetype
		{
			get
			{
				return filetype_Renamed;
			}
		}

		public virtual int version
		{
			get
			{
				return version_Renamed;
			}
		}
	}
}
