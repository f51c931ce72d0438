// Stand-in for Unity's rendering types (textures, sprites, materials, meshes, renderers, camera, canvas): the host engine is not on this machine; only what the game calls.
// Nothing is drawn: textures keep their size and no pixels, the rest hold the values set on them.
using System;

namespace UnityEngine
{
	public enum TextureFormat
	{
		RGB24 = 3,
		RGBA32 = 4,
	}

	public class Texture : Object
	{
		public int width { get; internal set; }
		public int height { get; internal set; }
	}

	public class Texture2D : Texture
	{
		public TextureFormat format { get; private set; }

		public Texture2D(int width, int height) : this(width, height, TextureFormat.RGBA32, true) { }

		public Texture2D(int width, int height, TextureFormat textureFormat, bool mipChain)
		{
			this.width = width;
			this.height = height;
			format = textureFormat;
		}

		/// <summary>
		/// Takes the size from a PNG's IHDR header (bytes 16-23, big-endian) and returns true; any
		/// other data returns false and leaves the texture as it was. No pixels are kept.
		/// </summary>
		public bool LoadImage(byte[] data)
		{
			byte[] signature = { 0x89, 0x50, 0x4E, 0x47, 0x0D, 0x0A, 0x1A, 0x0A };
			if (data == null || data.Length < 24) return false;
			for (int i = 0; i < signature.Length; i++) {
				if (data[i] != signature[i]) return false;
			}
			width = data[16] << 24 | data[17] << 16 | data[18] << 8 | data[19];
			height = data[20] << 24 | data[21] << 16 | data[22] << 8 | data[23];
			return true;
		}

		// Pixels are not kept (no renderer here, and the game's atlases are hundreds of millions of
		// pixels): writes are accepted and reads give no pixels.
		public void SetPixel(int x, int y, Color color) { }
		public void SetPixels(int x, int y, int blockWidth, int blockHeight, Color[] colors) { }
		public Color[] GetPixels() { return Array.Empty<Color>(); }
		public void Apply() { }
	}

	public class Sprite : Object
	{
		public Texture2D texture { get; private set; }
		/// <summary>The part of the texture the sprite shows, in pixels.</summary>
		public Rect rect { get; private set; }

		public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot)
		{
			return new Sprite { texture = texture, rect = rect };
		}
	}

	public static class Graphics
	{
		/// <summary>Textures keep no pixels, so there is nothing to copy.</summary>
		public static void CopyTexture(Texture src, int srcElement, int srcMip, int srcX, int srcY, int srcWidth, int srcHeight, Texture dst, int dstElement, int dstMip, int dstX, int dstY) { }
	}

	public class Material : Object
	{
		public Color color { get; set; } = Color.white;
	}

	public class Mesh : Object
	{
	}

	public class Renderer : Component
	{
		public Material material { get; set; }
		public bool enabled { get; set; } = true;
	}

	public class MeshRenderer : Renderer
	{
	}

	public class SkinnedMeshRenderer : Renderer
	{
		public Mesh sharedMesh { get; set; }
	}

	public class SpriteRenderer : Renderer
	{
		public Color color { get; set; } = Color.white;
	}

	public class LineRenderer : Renderer
	{
		public void SetPosition(int index, Vector3 position) { }
	}

	public class TextMesh : Component
	{
		public string text { get; set; } = "";
	}

	public class Camera : Behaviour
	{
		public float nearClipPlane { get; set; } = 0.3f;

		/// <summary>The enabled Camera on the first active GameObject tagged "MainCamera"; null when there is none.</summary>
		public static Camera main {
			get {
				foreach (GameObject go in GameObject.FindGameObjectsWithTag("MainCamera")) {
					Camera cam = go.GetComponent<Camera>();
					if (cam != null && cam.enabled) return cam;
				}
				return null;
			}
		}

		// Nothing is projected here: screen, viewport and world points are the same.
		public Vector3 ScreenToWorldPoint(Vector3 position) { return position; }
		public Vector3 ViewportToWorldPoint(Vector3 position) { return position; }
		public Vector3 WorldToScreenPoint(Vector3 position) { return position; }
	}

	public class Canvas : Behaviour
	{
		public Camera worldCamera { get; set; }
		public string sortingLayerName { get; set; } = "Default";
	}

	public class CanvasGroup : Behaviour
	{
		public float alpha { get; set; } = 1f;
		public bool interactable { get; set; } = true;
		public bool blocksRaycasts { get; set; } = true;
	}
}
