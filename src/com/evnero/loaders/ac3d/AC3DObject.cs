namespace com.evnero.loaders.ac3d
{
	using System.Collections.Generic;
	using System.IO;
	using System.Linq;
	using UnityEngine;

	using CVLog = com.evnero.util.CVLog;

	/// <summary>
	/// One OBJECT of an AC3D file (type 0 world, 1 poly, 2 group, 200 light) with its vertices, surfaces and kids.
	/// </summary>
	public class AC3DObject
	{
		private int _type;
		private string _name;
		private string texture;
		private string texturePath;
		private float[] rotation;
		private float[] location;
		private float[][] vertices;
		private float texrepX, texrepY, texoffX, texoffY;
		private float crease;
		private List<AC3DSurface> surfaces = new List<AC3DSurface>();
		private List<AC3DObject> kids = new List<AC3DObject>();
		private AC3DObject _parent;
		private Texture2D textureImage;

		public AC3DObject(int type, string name, string texture, string texturePath, float[] rotation, float[] location, float[][] vertices, float texrepX, float texrepY, float texoffX, float texoffY, float crease)
		{
			_type = type;
			_name = name;
			this.texture = texture;
			this.texturePath = texturePath;
			this.rotation = rotation;
			this.location = location;
			this.vertices = vertices;
			this.texrepX = texrepX;
			this.texrepY = texrepY;
			this.texoffX = texoffX;
			this.texoffY = texoffY;
			this.crease = crease;
		}

		public virtual int type
		{
			get
			{
				return _type;
			}
		}

		public virtual string name
		{
			get
			{
				return _name;
			}
		}

		public virtual AC3DObject parent
		{
			get
			{
				return _parent;
			}
			set
			{
				_parent = value;
			}
		}

		public virtual void addSurface(AC3DSurface surface)
		{
			surfaces.Add(surface);
		}

		public virtual void addObject(AC3DObject kid)
		{
			kid.parent = this;
			kids.Add(kid);
		}

		/// <summary>
		/// Turns the vertices of this object and its kids by their rotation (made left-handed by the loader when
		/// the model converts), so that each object is placed by its location alone.
		/// </summary>
		public virtual void adjustVertices()
		{
			float[] r = rotation;
			for (int i = 0; i < vertices.Length; i++)
			{
				float[] v = vertices[i];
				vertices[i] = new float[] { r[0] * v[0] + r[1] * v[1] + r[2] * v[2], r[3] * v[0] + r[4] * v[1] + r[5] * v[2], r[6] * v[0] + r[7] * v[1] + r[8] * v[2] };
			}
			foreach (AC3DObject kid in kids)
			{
				kid.adjustVertices();
			}
		}

		/// <summary>
		/// Orders the surfaces of this object and its kids by material, so that each material is one run of triangles.
		/// </summary>
		public virtual void organizeSurfaces()
		{
			surfaces = surfaces.OrderBy(s => s.material).ToList();
			foreach (AC3DObject kid in kids)
			{
				kid.organizeSurfaces();
			}
		}

		/// <summary>
		/// Reads the texture images of this object and its kids from the model's folder.
		/// </summary>
		public virtual void preloadTextures()
		{
			if (texture != null)
			{
				string file = Path.Combine(texturePath, texture);
				if (File.Exists(file))
				{
					textureImage = new Texture2D(2, 2);
					textureImage.name = texture;
					textureImage.LoadImage(File.ReadAllBytes(file));
				}
				else
				{
					CVLog.log("AC3DObject:preloadTextures: texture not found: " + file);
				}
			}
			foreach (AC3DObject kid in kids)
			{
				kid.preloadTextures();
			}
		}

		/// <summary>
		/// Places go by this object's location, gives it the mesh of the surfaces and adds one child a kid.
		/// </summary>
		internal virtual void build(GameObject go, List<AC3DMaterial> materials)
		{
			go.transform.localPosition = new Vector3(location[0], location[1], location[2]);
			if (surfaces.Count > 0)
			{
				addMesh(go, materials);
			}
			foreach (AC3DObject kid in kids)
			{
				GameObject kidObject = new GameObject(kid.name);
				kidObject.transform.SetParent(go.transform, false);
				kid.build(kidObject, materials);
			}
		}

		private void addMesh(GameObject go, List<AC3DMaterial> materials)
		{
			List<Vector3> meshVertices = new List<Vector3>();
			List<Vector2> uv = new List<Vector2>();
			List<List<int>> triangles = new List<List<int>>();
			List<Material> meshMaterials = new List<Material>();
			int lastMaterial = -1;
			foreach (AC3DSurface surface in surfaces)
			{
				if (surface.material != lastMaterial)
				{
					lastMaterial = surface.material;
					Material material = new Material(Shader.Find("Standard"));
					material.color = materials[lastMaterial].colour;
					material.mainTexture = textureImage;
					material.mainTextureScale = new Vector2(texrepX, texrepY);
					material.mainTextureOffset = new Vector2(texoffX, texoffY);
					meshMaterials.Add(material);
					triangles.Add(new List<int>());
				}
				int first = meshVertices.Count;
				for (int i = 0; i < surface.vertexReferenceCount; i++)
				{
					float[] v = vertices[surface.surfVerts[i]];
					meshVertices.Add(new Vector3(v[0], v[1], v[2]));
					uv.Add(new Vector2(surface.textCoords[i][0], surface.textCoords[i][1]));
				}
				// a polygon as a fan of triangles around its first reference
				for (int i = 2; i < surface.vertexReferenceCount; i++)
				{
					triangles[triangles.Count - 1].AddRange(new int[] { first, first + i - 1, first + i });
				}
			}
			Mesh mesh = new Mesh();
			mesh.name = _name;
			mesh.vertices = meshVertices.ToArray();
			mesh.uv = uv.ToArray();
			mesh.subMeshCount = triangles.Count;
			for (int i = 0; i < triangles.Count; i++)
			{
				mesh.SetTriangles(triangles[i].ToArray(), i);
			}
			mesh.RecalculateNormals();
			go.AddComponent<MeshFilter>().sharedMesh = mesh;
			go.AddComponent<MeshRenderer>().sharedMaterials = meshMaterials.ToArray();
		}
	}
}
