namespace com.evnero.loaders.ac3d
{
	using System.Collections.Generic;
	using UnityEngine;

	/// <summary>
	/// A loaded AC3D file: its header, material palette and world object.
	/// </summary>
	public class AC3DModel
	{
		/// <summary>
		/// When set, the loader turns the file's right-handed coordinates into the engine's left-handed ones.
		/// </summary>
		public static bool convertLeftHanded = true;

		private string texturePath;
		private string _modelName;
		private AC3DHeader _header;
		private AC3DObject _worldObject;
		private List<AC3DMaterial> materials = new List<AC3DMaterial>();

		public AC3DModel(string texturePath)
		{
			this.texturePath = texturePath;
		}

		public virtual string modelName
		{
			get
			{
				return _modelName;
			}
			set
			{
				_modelName = value;
			}
		}

		public virtual AC3DHeader header
		{
			get
			{
				return _header;
			}
			set
			{
				_header = value;
			}
		}

		public virtual AC3DObject worldObject
		{
			get
			{
				return _worldObject;
			}
			set
			{
				_worldObject = value;
			}
		}

		public virtual void addMaterial(AC3DMaterial material)
		{
			materials.Add(material);
		}

		/// <summary>
		/// A new root named after the model, standing for the world object, with one child object an AC3D
		/// object nested as in the file, each placed by its location and showing its surfaces.
		/// </summary>
		public GameObject createGameObject()
		{
			GameObject root = new GameObject(_modelName);
			if (_worldObject != null)
			{
				_worldObject.build(root, materials);
			}
			return root;
		}
	}
}
