// Stand-in for the Unity 4 rendering components (Renderer, Material, Texture, Light, TextMesh, Animator...): plain state, nothing is drawn; not the real engine.
using System.Collections.Generic;

namespace UnityEngine
{
	public class Texture : Object
	{
		public int width, height;
	}

	public class Texture2D : Texture
	{
		Color[] m_pixels;
		public Texture2D(int _width, int _height) { width = _width; height = _height; m_pixels = new Color[_width * _height]; }
		// Repeat wrap mode, as a new Unity texture.
		int Index(int _x, int _y) { return ((_y % height + height) % height) * width + (_x % width + width) % width; }
		public void SetPixel(int _x, int _y, Color _color) { m_pixels[Index(_x, _y)] = _color; }
		/// <summary>
		/// Apply does nothing here, while in Unity it uploads the pixels set so far to the graphics
		/// card.
		/// </summary>
		public void Apply() { }
	}

	public class RenderTexture : Texture
	{
		public int depth;
		public RenderTexture(int _width, int _height, int _depth) { width = _width; height = _height; depth = _depth; }
	}

	public class Material : Object
	{
		// Colours and vectors share one table, as in Unity (SetVector then GetColor reads it back).
		readonly Dictionary<string, Vector4> m_vectors = new Dictionary<string, Vector4>();
		readonly Dictionary<string, Texture> m_textures = new Dictionary<string, Texture>();
		readonly Dictionary<string, Vector2> m_offsets = new Dictionary<string, Vector2>(), m_scales = new Dictionary<string, Vector2>();

		internal Material(string _name) { name = _name; }
		public Material(Material _source)
		{
			name = _source.name;
			m_vectors = new Dictionary<string, Vector4>(_source.m_vectors);
			m_textures = new Dictionary<string, Texture>(_source.m_textures);
			m_offsets = new Dictionary<string, Vector2>(_source.m_offsets);
			m_scales = new Dictionary<string, Vector2>(_source.m_scales);
		}

		public Color color { get { return GetColor("_Color"); } set { SetColor("_Color", value); } }
		public Texture mainTexture { get { return GetTexture("_MainTex"); } set { SetTexture("_MainTex", value); } }
		public Vector2 mainTextureScale { get { return GetTextureScale("_MainTex"); } set { SetTextureScale("_MainTex", value); } }

		public void SetColor(string _property, Color _color) { m_vectors[_property] = _color; }
		public Color GetColor(string _property) { Vector4 v; return m_vectors.TryGetValue(_property, out v) ? (Color)v : Color.white; }
		public void SetVector(string _property, Vector4 _vector) { m_vectors[_property] = _vector; }
		public Vector4 GetVector(string _property) { Vector4 v; return m_vectors.TryGetValue(_property, out v) ? v : Vector4.zero; }
		public void SetTexture(string _property, Texture _texture) { m_textures[_property] = _texture; }
		public Texture GetTexture(string _property) { Texture t; return m_textures.TryGetValue(_property, out t) ? t : null; }
		public void SetTextureOffset(string _property, Vector2 _offset) { m_offsets[_property] = _offset; }
		public Vector2 GetTextureOffset(string _property) { Vector2 v; return m_offsets.TryGetValue(_property, out v) ? v : Vector2.zero; }
		public void SetTextureScale(string _property, Vector2 _scale) { m_scales[_property] = _scale; }
		public Vector2 GetTextureScale(string _property) { Vector2 v; return m_scales.TryGetValue(_property, out v) ? v : Vector2.one; }
	}

	public class Renderer : Component
	{
		Material[] m_materials = new Material[0];
		int m_instancesOwner;

		public bool enabled = true;
		public bool castShadows = true;

		// The art is not written: a renderer without a material gets a blank one.
		public Material[] sharedMaterials
		{
			get
			{
				if (m_materials.Length == 0) m_materials = new[] { new Material("Default-Diffuse") };
				return (Material[])m_materials.Clone();
			}
			set { m_materials = (Material[])value.Clone(); m_instancesOwner = 0; }
		}

		public Material sharedMaterial
		{
			get { return sharedMaterials[0]; }
			set { Material[] m = sharedMaterials; m[0] = value; sharedMaterials = m; }
		}

		// Like Unity: the first read gives this renderer its own copies (also after Instantiate copied the renderer).
		public Material[] materials
		{
			get
			{
				if (m_instancesOwner != GetInstanceID())
				{
					Material[] m = sharedMaterials;
					for (int i = 0; i < m.Length; i++) if (m[i] != null) m[i] = new Material(m[i]) { name = m[i].name + " (Instance)" };
					m_materials = m;
					m_instancesOwner = GetInstanceID();
				}
				return (Material[])m_materials.Clone();
			}
			set { sharedMaterials = value; }
		}

		public Material material { get { return materials[0]; } set { sharedMaterial = value; } }

		// Seen by an enabled camera: its position inside that camera's view.
		public bool isVisible
		{
			get
			{
				// Unity judges visibility from the renderer's bounds as last drawn by any camera,
				// shadow passes included; this stub tests only the transform's position, so a
				// large object whose centre is off-screen reads false here.
				if (!enabled || !gameObject.activeInHierarchy) return false;
				foreach (Camera c in Object.FindObjectsOfType<Camera>())
				{
					if (!c.enabled) continue;
					Vector3 v = c.WorldToViewportPoint(transform.position);
					if (v.z >= c.nearClipPlane && v.z <= c.farClipPlane && v.x >= 0f && v.x <= 1f && v.y >= 0f && v.y <= 1f) return true;
				}
				return false;
			}
		}
	}

	public class MeshRenderer : Renderer { }
	public class SkinnedMeshRenderer : Renderer { }

	public class LineRenderer : Renderer
	{
		Vector3[] m_positions = new Vector3[2];
		public float startWidth = 1f, endWidth = 1f;

		// The vertex count is set in the art (not written): a position past the end grows the line.
		public void SetPosition(int _index, Vector3 _position)
		{
			// Unity rejects an index at or past the vertex count with an error instead of growing
			// the line.
			Vector3[] p = new Vector3[System.Math.Max(_index + 1, m_positions.Length)];
			m_positions.CopyTo(p, 0);
			p[_index] = _position;
			m_positions = p;
		}
		public void SetWidth(float _start, float _end) { startWidth = _start; endWidth = _end; }
		// host: read back what the game set.
		public Vector3 GetPosition(int _index) { return m_positions[_index]; }
		public int positionCount { get { return m_positions.Length; } }
	}

	public class TrailRenderer : Renderer
	{
		public float time = 5f;
	}

	public class Light : Behaviour
	{
		public float intensity = 1f;
	}

	public class TextMesh : Component
	{
		public string text = "";
	}

	public class GUIElement : Behaviour { }

	public class GUIText : GUIElement
	{
		public string text = "";
	}

	public class GUITexture : GUIElement
	{
		public Color color = new Color(0.5f, 0.5f, 0.5f, 0.5f);
		public Texture texture;
	}

	public class Animator : Behaviour
	{
		// Parameters and layer weights, copied on first write after Instantiate copied the animator (owner: instance id).
		Dictionary<string, object> m_parameters;
		Dictionary<int, float> m_layerWeights;
		int m_owner;

		void Own()
		{
			if (m_owner == GetInstanceID()) return;
			m_parameters = m_parameters == null ? new Dictionary<string, object>() : new Dictionary<string, object>(m_parameters);
			m_layerWeights = m_layerWeights == null ? new Dictionary<int, float>() : new Dictionary<int, float>(m_layerWeights);
			m_owner = GetInstanceID();
		}

		T Get<T>(string _name) { object v; return m_parameters != null && m_parameters.TryGetValue(_name, out v) && v is T ? (T)v : default(T); }

		/// <summary>
		/// Any parameter name is stored here; Unity sets only parameters that the controller
		/// defines and logs a warning for an unknown name.
		/// </summary>
		public void SetBool(string _name, bool _value) { Own(); m_parameters[_name] = _value; }
		public void SetFloat(string _name, float _value) { Own(); m_parameters[_name] = _value; }
		public void SetInteger(string _name, int _value) { Own(); m_parameters[_name] = _value; }
		public float GetFloat(string _name) { return Get<float>(_name); }
		public int GetInteger(string _name) { return Get<int>(_name); }
		// Base layer 0 weighs 1, the other layers 0 until set.
		public float GetLayerWeight(int _layer) { float w; return m_layerWeights != null && m_layerWeights.TryGetValue(_layer, out w) ? w : (_layer == 0 ? 1f : 0f); }
		public void SetLayerWeight(int _layer, float _weight) { Own(); m_layerWeights[_layer] = _weight; }
	}
}
