namespace com.evnero.loaders.ac3d
{
	public class AC3DSurface
	{
		private int type;
		private bool fill;
		private bool line_Renamed;
		private int material_Renamed;
		private int[] surfVerts_Renamed;
		private float[][] textCoords_Renamed;

		/// <param name="type"> the surface type: 0 polygon, 1 closed line, 2 line </param>
		/// <param name="material"> the index of the model's material </param>
		/// <param name="surfVerts"> the indices of the object's vertices, one a reference </param>
		/// <param name="textCoords"> the texture coordinates (u, v), one pair a reference </param>
		public AC3DSurface(int type, bool fill, bool line, int material, int[] surfVerts, float[][] textCoords)
		{
			this.type = type;
			this.fill = fill;
			line_Renamed = line;
			material_Renamed = material;
			surfVerts_Renamed = surfVerts;
			textCoords_Renamed = textCoords;
		}

		public virtual bool line
		{
			get
			{
				return line_Renamed;
			}
		}

		public virtual int material
		{
			get
			{
				return material_Renamed;
			}
		}

		public virtual int vertexReferenceCount
		{
			get
			{
				return surfVerts_Renamed.Length;
			}
		}

		public virtual int[] surfVerts
		{
			get
			{
				return surfVerts_Renamed;
			}
			set
			{
				surfVerts_Renamed = value;
			}
		}

		public virtual float[][] textCoords
		{
			get
			{
				return textCoords_Renamed;
			}
			set
			{
				textCoords_Renamed = value;
			}
		}

		/// <summary>
		/// A surface of the same type and material, sharing the references until they are set anew.
		/// </summary>
		public virtual AC3DSurface copy
		{
			get
			{
				return new AC3DSurface(type, fill, line_Renamed, material_Renamed, surfVerts_Renamed, textCoords_Renamed);
			}
		}
	}
}
