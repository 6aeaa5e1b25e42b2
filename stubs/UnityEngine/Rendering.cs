// Stands in for UnityEngine's rendering: renderers, materials, meshes, textures, cameras and settings keep state only (nothing is drawn).
using System.Collections.Generic;

namespace UnityEngine
{
	public class Texture : Object
	{
		TextureWrapMode m_WrapMode;

		public TextureWrapMode wrapMode { get { return m_WrapMode; } set { m_WrapMode = value; } }
	}

	// Its pixels are not kept: nothing is drawn.
	public class Texture2D : Texture
	{
		// A blank placeholder (as Resources gives for missing art).
		public Texture2D()
		{
		}

		/// <summary>
		/// The size is dropped; a Unity texture keeps it as its width and height.
		/// </summary>
		public Texture2D(int width, int height)
		{
		}

		public void SetPixel(int x, int y, Color color)
		{
		}

		public void Apply()
		{
		}
	}

	public enum TextureWrapMode
	{
		Repeat = 0
	}

	public class Sprite : Object
	{
	}

	public class Shader : Object
	{
		static readonly Dictionary<string, Color> globalColors = new Dictionary<string, Color>();

		public static void SetGlobalColor(string name, Color color)
		{
			globalColors[name] = color;
		}
	}

	public class Material : Object
	{
		Texture m_MainTexture;
		Vector2 m_MainTextureOffset;
		Dictionary<string, float> m_Floats = new Dictionary<string, float>();

		public Texture mainTexture { get { return m_MainTexture; } set { m_MainTexture = value; } }
		public Vector2 mainTextureOffset { get { return m_MainTextureOffset; } set { m_MainTextureOffset = value; } }

		public void SetFloat(string name, float value)
		{
			m_Floats[name] = value;
		}
	}

	// Arrays are handed out as copies, as Unity does.
	public class Mesh : Object
	{
		Vector3[] m_Vertices = new Vector3[0];
		Vector3[] m_Normals = new Vector3[0];
		Vector2[] m_UV = new Vector2[0];
		int[] m_Triangles = new int[0];

		public Vector3[] vertices { get { return (Vector3[])m_Vertices.Clone(); } set { m_Vertices = (Vector3[])value.Clone(); } }
		public Vector3[] normals { get { return (Vector3[])m_Normals.Clone(); } set { m_Normals = (Vector3[])value.Clone(); } }
		public Vector2[] uv { get { return (Vector2[])m_UV.Clone(); } set { m_UV = (Vector2[])value.Clone(); } }
		/// <summary>
		/// Indices are not checked against the vertex count; Unity rejects triangles that refer
		/// past the last vertex.
		/// </summary>
		public int[] triangles { get { return (int[])m_Triangles.Clone(); } set { m_Triangles = (int[])value.Clone(); } }
	}

	public class MeshFilter : Component
	{
		Mesh m_Mesh;

		public Mesh mesh
		{
			get
			{
				if (m_Mesh == null) m_Mesh = new Mesh();
				return m_Mesh;
			}
			set { m_Mesh = value; }
		}
	}

	public class Renderer : Component
	{
		bool m_Enabled = true;
		Material m_Material;

		public bool enabled { get { return m_Enabled; } set { m_Enabled = value; } }

		public Material material
		{
			get
			{
				if (m_Material == null) m_Material = new Material();
				return m_Material;
			}
			set { m_Material = value; }
		}

		// World box around the mesh's vertices, or a point box at the object's position when there is no mesh.
		public Bounds bounds
		{
			get
			{
				Bounds b = new Bounds(transform.position, Vector3.zero);
				MeshFilter filter = GetComponent<MeshFilter>();
				if (filter == null) return b;
				Vector3[] vertices = filter.mesh.vertices;
				for (int i = 0; i < vertices.Length; i++)
				{
					Vector3 p = transform.TransformPoint(vertices[i]);
					if (i == 0) b = new Bounds(p, Vector3.zero);
					else b.Encapsulate(p);
				}
				return b;
			}
		}
	}

	public class MeshRenderer : Renderer
	{
	}

	public class LineRenderer : Renderer
	{
		public void SetWidth(float start, float end)
		{
		}

		public void SetPosition(int index, Vector3 position)
		{
		}
	}

	public class ParticleSystem : Component
	{
		int m_MaxParticles = 1000;

		public int maxParticles { get { return m_MaxParticles; } set { m_MaxParticles = value; } }
	}

	// A perspective camera (60 degrees vertical field of view, near plane 0.3) over the whole screen.
	public class Camera : Behaviour
	{
		const float FieldOfView = 60f;
		const float NearClipPlane = 0.3f;

		// The first enabled camera tagged "MainCamera".
		public static Camera main
		{
			get
			{
				foreach (Object o in FindObjectsOfType(typeof(Camera)))
				{
					Camera c = (Camera)o;
					if (c.isActiveAndEnabled && c.gameObject.tag == "MainCamera") return c;
				}
				return null;
			}
		}

		static float TanHalfFov { get { return Mathf.Tan(FieldOfView * 0.5f * Mathf.Deg2Rad); } }
		static float Aspect { get { return Screen.height > 0 ? (float)Screen.width / Screen.height : 1f; } }

		public Vector3 WorldToViewportPoint(Vector3 position)
		{
			Vector3 local = Quaternion.Inverse(transform.rotation) * (position - transform.position);
			float h = local.z * TanHalfFov;
			if (Mathf.Approximately(h, 0f)) return new Vector3(0.5f, 0.5f, local.z);
			return new Vector3((local.x / (h * Aspect) + 1f) * 0.5f, (local.y / h + 1f) * 0.5f, local.z);
		}

		public Vector3 WorldToScreenPoint(Vector3 position)
		{
			Vector3 v = WorldToViewportPoint(position);
			return new Vector3(v.x * Screen.width, v.y * Screen.height, v.z);
		}

		public Vector3 ViewportToWorldPoint(Vector3 position)
		{
			float h = position.z * TanHalfFov;
			Vector3 local = new Vector3((position.x * 2f - 1f) * h * Aspect, (position.y * 2f - 1f) * h, position.z);
			return transform.position + transform.rotation * local;
		}

		// The ray starts on the near plane and passes through the screen point.
		public Ray ScreenPointToRay(Vector3 position)
		{
			float vx = Screen.width > 0 ? position.x / Screen.width : 0.5f;
			float vy = Screen.height > 0 ? position.y / Screen.height : 0.5f;
			Vector3 local = new Vector3((vx * 2f - 1f) * TanHalfFov * Aspect, (vy * 2f - 1f) * TanHalfFov, 1f);
			Vector3 direction = transform.rotation * local;
			return new Ray(transform.position + direction * NearClipPlane, direction);
		}
	}

	public class Canvas : Behaviour
	{
		Camera m_WorldCamera;

		public Camera worldCamera { get { return m_WorldCamera; } set { m_WorldCamera = value; } }
	}

	public class CanvasGroup : Behaviour
	{
		float m_Alpha = 1f;
		bool m_Interactable = true;
		bool m_BlocksRaycasts = true;

		public float alpha { get { return m_Alpha; } set { m_Alpha = Mathf.Clamp01(value); } }
		public bool interactable { get { return m_Interactable; } set { m_Interactable = value; } }
		public bool blocksRaycasts { get { return m_BlocksRaycasts; } set { m_BlocksRaycasts = value; } }
	}

	public enum FogMode
	{
		ExponentialSquared = 3
	}

	public static class RenderSettings
	{
		static bool s_Fog;
		static FogMode s_FogMode = FogMode.ExponentialSquared;
		static Color s_FogColor = new Color(0.5f, 0.5f, 0.5f, 1f);
		static float s_FogDensity = 0.01f;
		static float s_FogStartDistance = 0f;
		static float s_FogEndDistance = 300f;
		static Color s_AmbientLight = new Color(0.2f, 0.2f, 0.2f, 1f);
		static float s_HaloStrength = 0.5f;
		static float s_FlareStrength = 1f;
		static Material s_Skybox;

		public static bool fog { get { return s_Fog; } set { s_Fog = value; } }
		public static FogMode fogMode { get { return s_FogMode; } set { s_FogMode = value; } }
		public static Color fogColor { get { return s_FogColor; } set { s_FogColor = value; } }
		public static float fogDensity { get { return s_FogDensity; } set { s_FogDensity = value; } }
		public static float fogStartDistance { get { return s_FogStartDistance; } set { s_FogStartDistance = value; } }
		public static float fogEndDistance { get { return s_FogEndDistance; } set { s_FogEndDistance = value; } }
		public static Color ambientLight { get { return s_AmbientLight; } set { s_AmbientLight = value; } }
		public static float haloStrength { get { return s_HaloStrength; } set { s_HaloStrength = value; } }
		public static float flareStrength { get { return s_FlareStrength; } set { s_FlareStrength = value; } }
		public static Material skybox { get { return s_Skybox; } set { s_Skybox = value; } }
	}

	public static class Gizmos
	{
		static Color s_Color = Color.white;

		public static Color color { get { return s_Color; } set { s_Color = value; } }

		public static void DrawWireCube(Vector3 center, Vector3 size)
		{
		}
	}

	public enum ScaleMode
	{
		StretchToFill = 0,
		ScaleToFit = 2
	}

	public static class GUI
	{
		static Color s_Color = Color.white;
		static int s_Depth;

		public static Color color { get { return s_Color; } set { s_Color = value; } }
		public static int depth { get { return s_Depth; } set { s_Depth = value; } }

		public static void DrawTexture(Rect position, Texture image)
		{
			DrawTexture(position, image, ScaleMode.StretchToFill);
		}

		public static void DrawTexture(Rect position, Texture image, ScaleMode scaleMode)
		{
		}
	}
}
