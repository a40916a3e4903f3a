// Part of the plain stand-in for the Unity engine (not Unity's code): shaders, materials, renderers, cameras, animation, audio, meshes, textures.
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Text;

namespace UnityEngine
{
	public class Shader : Object
	{
		public static Shader Find(string name)
		{
			Shader s = new Shader();
			s.name = name;
			return s;
		}
	}

	public class Material : Object
	{
		public Shader shader;
		public Color color = Color.white;

		public Material(Shader shader) { this.shader = shader; }
	}

	public class Renderer : Component
	{
		public bool enabled = true;
		public Material sharedMaterial;
		public Material[] materials = new Material[0];
	}

	public class SkinnedMeshRenderer : Renderer
	{
	}

	public class Camera : Behaviour
	{
		public float fieldOfView = 60f;
		public float[] layerCullDistances = new float[32];
	}

	public class Animation : Behaviour
	{
		// The clip last asked for, and every clip asked for in order.
		public string clip;
		public List<string> played = new List<string>();

		void Ask(string name)
		{
			clip = name;
			played.Add(name);
		}

		public void Play(string animation) { Ask(animation); }
		public void CrossFade(string animation) { Ask(animation); }
		public void CrossFade(string animation, float fadeLength) { Ask(animation); }
		public void CrossFadeQueued(string animation, float fadeLength, QueueMode queue) { Ask(animation); }
	}

	public class AudioSource : Behaviour
	{
		public int playCount;

		public void Play() { playCount++; }
	}

	public class Mesh : Object
	{
		Vector3[] _vertices = new Vector3[0];
		int[] _triangles = new int[0];

		// Unity hands out and takes in copies of the arrays.
		public Vector3[] vertices
		{
			get { return (Vector3[])_vertices.Clone(); }
			set { _vertices = value == null ? new Vector3[0] : (Vector3[])value.Clone(); }
		}

		public int[] triangles
		{
			get { return (int[])_triangles.Clone(); }
			set { _triangles = value == null ? new int[0] : (int[])value.Clone(); }
		}

		public void RecalculateNormals() { }
		public void RecalculateBounds() { }

		internal Mesh Copy()
		{
			Mesh m = new Mesh();
			m.name = name + " Instance";
			m._vertices = (Vector3[])_vertices.Clone();
			m._triangles = (int[])_triangles.Clone();
			return m;
		}
	}

	public class MeshFilter : Component
	{
		public Mesh sharedMesh;
		Mesh ownMesh;

		// As in Unity: the first read makes this filter's own copy of the shared mesh
		// (which then also becomes the shared mesh) and returns that copy from then on.
		public Mesh mesh
		{
			get
			{
				if (ownMesh == null || !ReferenceEquals(ownMesh, sharedMesh))
				{
					ownMesh = sharedMesh != null ? sharedMesh.Copy() : new Mesh();
					sharedMesh = ownMesh;
				}
				return ownMesh;
			}
			set
			{
				sharedMesh = value;
				ownMesh = value;
			}
		}
	}

	public class Texture2D : Object
	{
		readonly int _width, _height;

		public Texture2D(int width, int height, TextureFormat format, bool mipmap)
		{
			_width = width;
			_height = height;
		}

		public int width { get { return _width; } }
		public int height { get { return _height; } }

		public void ReadPixels(Rect source, int destX, int destY) { }
		public void Apply() { }

		// A blank (black) 8-bit RGB PNG of the texture's size.
		public byte[] EncodeToPNG()
		{
			int w = Math.Max(1, _width), h = Math.Max(1, _height);
			MemoryStream png = new MemoryStream();
			png.Write(new byte[] { 0x89, 0x50, 0x4E, 0x47, 0x0D, 0x0A, 0x1A, 0x0A }, 0, 8);

			byte[] ihdr = new byte[13];
			PutBE(ihdr, 0, (uint)w);
			PutBE(ihdr, 4, (uint)h);
			ihdr[8] = 8;	// bit depth
			ihdr[9] = 2;	// colour type: RGB
			// compression, filter, interlace: 0
			Chunk(png, "IHDR", ihdr);

			MemoryStream z = new MemoryStream();
			using (ZLibStream zs = new ZLibStream(z, CompressionLevel.Optimal, true))
			{
				byte[] row = new byte[1 + w * 3];	// filter byte 0, then black pixels
				for (int y = 0; y < h; y++) zs.Write(row, 0, row.Length);
			}
			Chunk(png, "IDAT", z.ToArray());
			Chunk(png, "IEND", new byte[0]);
			return png.ToArray();
		}

		static void PutBE(byte[] b, int at, uint v)
		{
			b[at] = (byte)(v >> 24); b[at + 1] = (byte)(v >> 16); b[at + 2] = (byte)(v >> 8); b[at + 3] = (byte)v;
		}

		static void Chunk(Stream s, string type, byte[] data)
		{
			byte[] head = new byte[8];
			PutBE(head, 0, (uint)data.Length);
			Encoding.ASCII.GetBytes(type, 0, 4, head, 4);
			s.Write(head, 0, 8);
			s.Write(data, 0, data.Length);
			uint crc = Crc32(head, 4, 4, 0xFFFFFFFFu);
			crc = Crc32(data, 0, data.Length, crc) ^ 0xFFFFFFFFu;
			byte[] tail = new byte[4];
			PutBE(tail, 0, crc);
			s.Write(tail, 0, 4);
		}

		static uint[] crcTable;

		static uint Crc32(byte[] b, int start, int count, uint crc)
		{
			if (crcTable == null)
			{
				uint[] t = new uint[256];
				for (uint n = 0; n < 256; n++)
				{
					uint c = n;
					for (int k = 0; k < 8; k++) c = (c & 1) != 0 ? 0xEDB88320u ^ (c >> 1) : c >> 1;
					t[n] = c;
				}
				crcTable = t;
			}
			for (int i = start; i < start + count; i++) crc = crcTable[(crc ^ b[i]) & 0xFF] ^ (crc >> 8);
			return crc;
		}
	}
}
