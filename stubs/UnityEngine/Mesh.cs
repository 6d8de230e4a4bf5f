// Stand-in for UnityEngine's Mesh (holds its arrays, bounds recomputed from the vertices), MeshFilter,
// CombineInstance and BoneWeight. Array getters return copies, as Unity's do.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public struct BoneWeight
	{
		public int boneIndex0 { get; set; }
		public int boneIndex1 { get; set; }
		public int boneIndex2 { get; set; }
		public int boneIndex3 { get; set; }
	}

	public struct CombineInstance
	{
		public Mesh mesh { get; set; }
		public Matrix4x4 transform { get; set; }
	}

	public class Mesh : Object
	{
		// Serialized, so that Instantiate copies them.
		[SerializeField] internal Vector3[] m_Vertices = new Vector3[0];
		[SerializeField] internal int[] m_Triangles = new int[0];
		[SerializeField] Vector3[] normalsArray = new Vector3[0];
		[SerializeField] Color[] colorsArray = new Color[0];
		[SerializeField] BoneWeight[] boneWeightsArray = new BoneWeight[0];
		[SerializeField] Bounds meshBounds;

		static T[] Copy<T>(T[] a) { return a == null ? new T[0] : (T[])a.Clone(); }

		public Vector3[] vertices
		{
			get { return Copy(m_Vertices); }
			set
			{
				m_Vertices = Copy(value);
				RecalculateBounds();
			}
		}

		public int[] triangles { get { return Copy(m_Triangles); } set { m_Triangles = Copy(value); } }
		public Vector3[] normals { get { return Copy(normalsArray); } set { normalsArray = Copy(value); } }
		public Color[] colors { get { return Copy(colorsArray); } set { colorsArray = Copy(value); } }
		public BoneWeight[] boneWeights { get { return Copy(boneWeightsArray); } set { boneWeightsArray = Copy(value); } }
		// Nothing reads these back.
		public Vector2[] uv { get; set; }
		public Vector2[] uv2 { get; set; }
		public Matrix4x4[] bindposes { get; set; }
		public int subMeshCount { get; set; } = 1;
		public int vertexCount { get { return m_Vertices.Length; } }
		public Bounds bounds { get { return meshBounds; } set { meshBounds = value; } }

		public void RecalculateBounds()
		{
			if (m_Vertices.Length == 0)
			{
				meshBounds = new Bounds(Vector3.zero, Vector3.zero);
				return;
			}
			Bounds b = new Bounds(m_Vertices[0], Vector3.zero);
			foreach (Vector3 v in m_Vertices)
				b.Encapsulate(v);
			meshBounds = b;
		}

		// One normal per vertex, all zero: normals are only carried along, nothing is lit or drawn.
		public void RecalculateNormals()
		{
			normalsArray = new Vector3[m_Vertices.Length];
		}

		public void Optimize()
		{
		}

		// Appends the meshes into this one (vertices and normals moved by each instance's matrix when useMatrices);
		// all triangles end up in one list.
		public void CombineMeshes(CombineInstance[] combine, bool mergeSubMeshes, bool useMatrices)
		{
			List<Vector3> verts = new List<Vector3>(), norms = new List<Vector3>();
			List<Color> cols = new List<Color>();
			List<int> tris = new List<int>();
			foreach (CombineInstance ci in combine)
			{
				Mesh m = ci.mesh;
				if (m == null)
					continue;
				int offset = verts.Count;
				Matrix4x4 t = ci.transform;
				foreach (Vector3 v in m.m_Vertices)
					verts.Add(useMatrices ? t.MultiplyPoint3x4(v) : v);
				foreach (Vector3 v in m.normalsArray)
					norms.Add(useMatrices ? t.MultiplyVector(v).normalized : v);
				cols.AddRange(m.colorsArray);
				foreach (int i in m.m_Triangles)
					tris.Add(i + offset);
			}
			m_Vertices = verts.ToArray();
			m_Triangles = tris.ToArray();
			normalsArray = norms.Count == verts.Count ? norms.ToArray() : new Vector3[0];
			colorsArray = cols.Count == verts.Count ? cols.ToArray() : new Color[0];
			subMeshCount = 1;
			RecalculateBounds();
		}
	}

	public class MeshFilter : Component
	{
		public Mesh sharedMesh;
		[NonSerialized]
		Mesh ownMesh;

		// The filter's own copy of the shared mesh, made on first use (a new empty mesh when there is none).
		public Mesh mesh
		{
			get
			{
				if (ownMesh == null || ownMesh != sharedMesh)
				{
					sharedMesh = sharedMesh != null ? Instantiate(sharedMesh) : new Mesh();
					ownMesh = sharedMesh;
				}
				return sharedMesh;
			}
			set
			{
				sharedMesh = value;
				ownMesh = value;
			}
		}
	}
}
