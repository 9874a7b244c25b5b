/*
 * Stores one material's colours and lighting values as parsed by the loader, with its index being
 * its position in the file. All values are read-only except colour, which has a setter.
 */
namespace com.evnero.loaders.ac3d
{
	using Color = UnityEngine.Color;

	public class AC3DMaterial
	{
		private int _index;

		private string name;
		private Color _colour;
		private Color amb;
		private Color emis;
		private Color spec;
		private float _shininess;
		private float _translucency;

		public AC3DMaterial(int index, string name, Color colour, Color ambient, Color emissive, Color specular, float shininess, float translucency)
		{
			_index = index;
			this.name = name;
			// Translucency becomes the colour's alpha as 1 minus its value, so translucency 0.25
			// gives alpha 0.75; the other colours take only r, g and b, which leaves Unity's
			// default alpha of 1.
			_colour = new Color(colour.r, colour.g, colour.b, 1 - translucency);
			amb = new Color(ambient.r, ambient.g, ambient.b);
			emis = new Color(emissive.r, emissive.g, emissive.b);
			spec = new Color(specular.r, specular.g,specular.b);
			this._shininess = shininess;
			this._translucency = translucency;
		}

		public virtual int index
		{
			get
			{
				return _index;
			}
		}

		public virtual Color colour
		{
			get
			{
				return _colour;
			}
			set
			{
				this._colour = value;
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
				return _shininess;
			}
		}

		public virtual float translucency
		{
			get
			{
				return _translucency;
			}
		}
	}

}
