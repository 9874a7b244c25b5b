namespace com.evnero.loaders.ac3d
{
	public class AC3DSurface
	{
		private int type;
		private bool fill;
		private bool _line;
		private int _material;
		private int[] _surfVerts;
		private float[][] _textCoords;

		/// <param name="type"> the surface type: 0 polygon, 1 closed line, 2 line </param>
		/// <param name="material"> the index of the model's material </param>
		/// <param name="surfVerts"> the indices of the object's vertices, one a reference </param>
		/// <param name="textCoords"> the texture coordinates (u, v), one pair a reference </param>
		public AC3DSurface(int type, bool fill, bool line, int material, int[] surfVerts, float[][] textCoords)
		{
			this.type = type;
			this.fill = fill;
			_line = line;
			_material = material;
			_surfVerts = surfVerts;
			_textCoords = textCoords;
		}

		public virtual bool line
		{
			get
			{
				return _line;
			}
		}

		public virtual int material
		{
			get
			{
				return _material;
			}
		}

		public virtual int vertexReferenceCount
		{
			get
			{
				return _surfVerts.Length;
			}
		}

		public virtual int[] surfVerts
		{
			get
			{
				return _surfVerts;
			}
			set
			{
				_surfVerts = value;
			}
		}

		public virtual float[][] textCoords
		{
			get
			{
				return _textCoords;
			}
			set
			{
				_textCoords = value;
			}
		}

		/// <summary>
		/// A surface of the same type and material, sharing the references until they are set anew.
		/// </summary>
		public virtual AC3DSurface copy
		{
			get
			{
				return new AC3DSurface(type, fill, _line, _material, _surfVerts, _textCoords);
			}
		}
	}
}
