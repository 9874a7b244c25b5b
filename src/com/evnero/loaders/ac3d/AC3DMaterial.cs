namespace com.evnero.loaders.ac3d
{
	using Color = UnityEngine.Color;

	public class AC3DMaterial
	{
		private int index_Renamed;

		private string name;
		private Color colour_Renamed;
		private Color amb;
		private Color emis;
		private Color spec;
		private float shininess_Renamed;
		private float translucency_Renamed;

		public AC3DMaterial(int index, string name, Color colour, Color ambient, Color emissive, Color specular, float shininess, float translucency)
		{
			index_Renamed = index;
			this.name = name;
			colour_Renamed = new Color(colour.r, colour.g, colour.b, 1 - translucency);
			amb = new Color(ambient.r, ambient.g, ambient.b);
			emis = new Color(emissive.r, emissive.g, emissive.b);
			spec = new Color(specular.r, specular.g,specular.b);
			this.shininess_Renamed = shininess;
			this.translucency_Renamed = translucency;
		}

		public virtual int index
		{
			get
			{
				return index_Renamed;
			}
		}

		public virtual Color colour
		{
			get
			{
				return colour_Renamed;
			}
			set
			{
				this.colour_Renamed = value;
			}
		}

		public virtual Color ambience
		{
			get
			{
				return amb;
			}
		}

		public virtual Color emissive
		{
			get
			{
				return emis;
			}
		}

		public virtual Color specular
		{
			get
			{
				return spec;
			}
		}

		public virtual float shininess
		{
			get
			{
				return shininess_Renamed;
			}
		}

		public virtual float translucency
		{
			get
			{
				return translucency_Renamed;
			}
		}
	}

}
