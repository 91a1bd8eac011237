// Stand-in for the game engine's value types (Vector3, Vector4, Color, Mathf) and built-in
// components and assets (Renderer, Material, Texture2D, TextAsset, Camera, Collider,
// ParticleSystem, AudioSource). Nothing is drawn or played: they keep their state.
using System;
using System.Text;

namespace UnityEngine {

	[Serializable]
	public struct Vector3 {
		public float x, y, z;

		public Vector3(float x, float y, float z) {
			this.x = x;
			this.y = y;
			this.z = z;
		}

		public Vector3(float x, float y) : this(x, y, 0) {
		}

		public static Vector3 zero { get { return new Vector3(0, 0, 0); } }
		public static Vector3 one { get { return new Vector3(1, 1, 1); } }
		public static Vector3 up { get { return new Vector3(0, 1, 0); } }
		public static Vector3 down { get { return new Vector3(0, -1, 0); } }
		public static Vector3 back { get { return new Vector3(0, 0, -1); } }

		public static Vector3 operator +(Vector3 a, Vector3 b) { return new Vector3(a.x + b.x, a.y + b.y, a.z + b.z); }
		public static Vector3 operator -(Vector3 a, Vector3 b) { return new Vector3(a.x - b.x, a.y - b.y, a.z - b.z); }
		public static Vector3 operator -(Vector3 a) { return new Vector3(-a.x, -a.y, -a.z); }
		public static Vector3 operator *(Vector3 a, float d) { return new Vector3(a.x * d, a.y * d, a.z * d); }
		public static Vector3 operator *(float d, Vector3 a) { return a * d; }
		/// <summary>
		/// Components must match exactly, where Unity treats vectors within a small tolerance of
		/// each other as equal.
		/// </summary>
		public static bool operator ==(Vector3 a, Vector3 b) { return a.x == b.x && a.y == b.y && a.z == b.z; }
		public static bool operator !=(Vector3 a, Vector3 b) { return !(a == b); }

		public override bool Equals(object other) { return other is Vector3 && this == (Vector3)other; }
		public override int GetHashCode() { return x.GetHashCode() ^ y.GetHashCode() << 2 ^ z.GetHashCode() >> 2; }
		public override string ToString() { return "(" + x + ", " + y + ", " + z + ")"; }
	}

	[Serializable]
	public struct Vector4 {
		public float x, y, z, w;

		public Vector4(float x, float y, float z, float w) {
			this.x = x;
			this.y = y;
			this.z = z;
			this.w = w;
		}
	}

	[Serializable]
	public struct Color {
		public float r, g, b, a;

		public Color(float r, float g, float b, float a) {
			this.r = r;
			this.g = g;
			this.b = b;
			this.a = a;
		}

		public static Color white { get { return new Color(1, 1, 1, 1); } }
		public static Color grey { get { return new Color(0.5f, 0.5f, 0.5f, 1); } }
	}

	public static class Mathf {
		public static float Ceil(float f) {
			return (float)Math.Ceiling(f);
		}
	}

	public class Renderer : Component {
		public Material sharedMaterial;
	}

	public class MeshRenderer : Renderer {
	}

	public class Material : Object {
		public Texture mainTexture;
	}

	public class Texture : Object {
		public int width;
		public int height;
		public FilterMode filterMode;
	}

	public enum FilterMode { Point, Bilinear, Trilinear }

	public enum TextureFormat { RGB24, ARGB32 }

	public class Texture2D : Texture {
		public Texture2D(int width, int height) {
			this.width = width;
			this.height = height;
		}

		public Texture2D(int width, int height, TextureFormat format, bool mipmap) : this(width, height) {
		}

		public void Apply(bool updateMipmaps, bool makeNoLongerReadable) {
		}

		// Reads the size from the PNG header; false when the bytes are not a PNG.
		public bool LoadImage(byte[] data) {
			// Only PNG is accepted and no pixels are kept, where Unity also decodes JPG and loads
			// its image data.
			if (data == null || data.Length < 24 || data[1] != 'P' || data[2] != 'N' || data[3] != 'G')
				return false;
			width = data[16] << 24 | data[17] << 16 | data[18] << 8 | data[19];
			height = data[20] << 24 | data[21] << 16 | data[22] << 8 | data[23];
			return true;
		}
	}

	public class TextAsset : Object {
		private readonly byte[] data;

		public TextAsset(byte[] data) {
			this.data = data;
		}

		public byte[] bytes {
			get { return data; }
		}

		public string text {
			get { return Encoding.UTF8.GetString(data); }
		}
	}

	public class Camera : Behaviour {
	}

	public class Collider : Behaviour {
	}

	public class ParticleSystem : Component {
		public bool isPlaying;

		public void Play() {
			isPlaying = true;
		}
	}

	public class AudioClip : Object {
	}

	public class AudioSource : Behaviour {
		public AudioClip clip;
		public float volume = 1;
		public bool loop;
		public bool isPlaying;

		public void Play() {
			// isPlaying then stays true until Stop, even for a clip that does not loop, where
			// Unity clears it once the clip ends.
			isPlaying = true;
		}

		public void Stop() {
			isPlaying = false;
		}
	}
}
