// Stand-in for the Unity engine (rendering: Renderer kinds, Material, Mesh, ParticleSystem): holds the values set on them; nothing is drawn.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	/// <summary>Named properties: floats, vectors, textures with offset and scale ("_MainTex" for the main one).</summary>
	public class Material : Object
	{
		readonly Dictionary<string, float> floats = new Dictionary<string, float>();
		readonly Dictionary<string, Vector4> vectors = new Dictionary<string, Vector4>();
		readonly Dictionary<string, Texture> textures = new Dictionary<string, Texture>();
		readonly Dictionary<string, Vector2> offsets = new Dictionary<string, Vector2>();
		readonly Dictionary<string, Vector2> scales = new Dictionary<string, Vector2>();

		public Material() { }
		public Material(Material source)
		{
			name = source.name;
			floats = new Dictionary<string, float>(source.floats);
			vectors = new Dictionary<string, Vector4>(source.vectors);
			textures = new Dictionary<string, Texture>(source.textures);
			offsets = new Dictionary<string, Vector2>(source.offsets);
			scales = new Dictionary<string, Vector2>(source.scales);
		}

		static T Get<T>(Dictionary<string, T> d, string name, T fallback) { T v; return d.TryGetValue(name, out v) ? v : fallback; }

		public Texture mainTexture { get { return GetTexture("_MainTex"); } set { SetTexture("_MainTex", value); } }
		public Vector2 mainTextureOffset { get { return GetTextureOffset("_MainTex"); } set { SetTextureOffset("_MainTex", value); } }
		public Vector2 mainTextureScale { get { return GetTextureScale("_MainTex"); } set { SetTextureScale("_MainTex", value); } }

		public float GetFloat(string name) { return Get(floats, name, 0f); }
		public void SetFloat(string name, float value) { floats[name] = value; }
		public Vector4 GetVector(string name) { return Get(vectors, name, Vector4.zero); }
		public void SetVector(string name, Vector4 value) { vectors[name] = value; }
		public Texture GetTexture(string name) { return Get(textures, name, null); }
		public void SetTexture(string name, Texture value) { textures[name] = value; }
		public Vector2 GetTextureOffset(string name) { return Get(offsets, name, Vector2.zero); }
		public void SetTextureOffset(string name, Vector2 value) { offsets[name] = value; }
		public Vector2 GetTextureScale(string name) { return Get(scales, name, Vector2.one); }
		public void SetTextureScale(string name, Vector2 value) { scales[name] = value; }
	}

	/// <summary>Vertex data; a getter gives a copy and a setter keeps a copy, as in Unity.</summary>
	public class Mesh : Object
	{
		Vector3[] _vertices = new Vector3[0];
		Vector2[][] uvs = { new Vector2[0], new Vector2[0], new Vector2[0], new Vector2[0] };

		public Vector3[] vertices { get { return (Vector3[])_vertices.Clone(); } set { _vertices = (Vector3[])value.Clone(); } }
		public int vertexCount { get { return _vertices.Length; } }

		public Bounds bounds
		{
			get
			{
				if (_vertices.Length == 0)
					return new Bounds(Vector3.zero, Vector3.zero);
				Vector3 min = _vertices[0], max = _vertices[0];
				foreach (Vector3 v in _vertices) { min = Vector3.Min(min, v); max = Vector3.Max(max, v); }
				return new Bounds((min + max) * 0.5f, max - min);
			}
		}

		public void GetUVs(int channel, List<Vector2> uvs)
		{
			uvs.Clear();
			uvs.AddRange(this.uvs[channel]);
		}

		public void SetUVs(int channel, List<Vector2> uvs)
		{
			var copy = (Vector2[][])this.uvs.Clone(); // a new outer array too: an Instantiate copy shares the old one
			copy[channel] = uvs.ToArray();
			this.uvs = copy;
		}
	}

	public class Renderer : Component
	{
		public bool enabled = true;
		public bool receiveShadows = true;
		public Material[] sharedMaterials = new Material[0];
		[NonSerialized] bool instanced;

		public Material sharedMaterial
		{
			get { return sharedMaterials.Length > 0 ? sharedMaterials[0] : null; }
			set { if (sharedMaterials.Length == 0) sharedMaterials = new Material[1]; sharedMaterials[0] = value; instanced = false; }
		}

		/// <summary>As in Unity, this renderer's own copies of its materials ("Name (Instance)"), made on first use; a renderer with none gets a blank one.</summary>
		public Material[] materials
		{
			get
			{
				if (!instanced)
				{
					instanced = true;
					if (sharedMaterials.Length == 0)
						sharedMaterials = new Material[] { new Material { name = "Default-Material" } };
					var copies = new Material[sharedMaterials.Length];
					for (int i = 0; i < copies.Length; i++)
						copies[i] = sharedMaterials[i] == null ? null : new Material(sharedMaterials[i]) { name = sharedMaterials[i].name + " (Instance)" };
					sharedMaterials = copies;
				}
				return sharedMaterials;
			}
			set { sharedMaterials = value; instanced = true; }
		}

		public Material material { get { return materials[0]; } set { sharedMaterial = value; instanced = true; } }

		/// <summary>The world box of the mesh (a unit cube where there is none) under the transform.</summary>
		public Bounds bounds
		{
			get
			{
				Mesh mesh = LocalMesh();
				Bounds local = mesh != null && mesh.vertexCount > 0 ? mesh.bounds : new Bounds(Vector3.zero, Vector3.one);
				Vector3 min, max;
				Physics.WorldBox(transform, local.center, local.extents, out min, out max);
				return new Bounds((min + max) * 0.5f, max - min);
			}
		}

		internal virtual Mesh LocalMesh() { return null; }
	}

	public class MeshRenderer : Renderer { }

	public class SkinnedMeshRenderer : Renderer
	{
		public Mesh sharedMesh;
		internal override Mesh LocalMesh() { return sharedMesh; }
	}

	public class SpriteRenderer : Renderer
	{
		public Color color = Color.white;
	}

	public class TrailRenderer : Renderer
	{
		public float time = 5f;
	}

	/// <summary>Plays until stopped (systems loop); emission can be switched off.</summary>
	public class ParticleSystem : Component
	{
		[NonSerialized] bool playing;
		public bool enableEmission = true;
		public float startSize = 1f;
		public bool isPlaying { get { return playing; } }

		/// <summary>As in Unity, with the child systems by default.</summary>
		public void Play(bool withChildren = true) { Each(withChildren, true); }
		public void Stop(bool withChildren = true) { Each(withChildren, false); }

		void Each(bool withChildren, bool play)
		{
			foreach (ParticleSystem ps in withChildren ? GetComponentsInChildren<ParticleSystem>(true) : new[] { this })
				ps.playing = play;
		}
	}
}
