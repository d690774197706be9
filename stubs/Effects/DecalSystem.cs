// Decal system stand-in (Edelweiss.DecalSystem): plain holders of the projectors, meshes and material set; no decal geometry is built or rendered.
using System.Collections.Generic;
using UnityEngine;

namespace Edelweiss.DecalSystem
{
	// The decals renderer on a decals prefab: keeps its material and the decals mesh last shown.
	public class DS_Decals : MonoBehaviour
	{
		public Material CurrentMaterial;
		public DecalsMesh shownMesh;

		public Transform CachedTransform { get { return transform; } }

		public void UpdateDecalsMeshes(DecalsMesh decalsMesh) { shownMesh = decalsMesh; }
	}

	public class DecalProjector
	{
		public Vector3 position, scale;
		public Quaternion rotation;
		public float cullingAngle, meshOffset;
		public int uvRectangleIndex, uv2RectangleIndex;

		public DecalProjector(Vector3 position, Quaternion rotation, Vector3 scale, float cullingAngle, float meshOffset, int uvRectangleIndex, int uv2RectangleIndex)
		{
			this.position = position;
			this.rotation = rotation;
			this.scale = scale;
			this.cullingAngle = cullingAngle;
			this.meshOffset = meshOffset;
			this.uvRectangleIndex = uvRectangleIndex;
			this.uv2RectangleIndex = uv2RectangleIndex;
		}
	}

	// The projectors and the meshes they are projected on, for one DS_Decals.
	public class DecalsMesh
	{
		public DS_Decals decals;
		public List<DecalProjector> projectors = new List<DecalProjector>();
		public List<Mesh> meshes = new List<Mesh>();

		public DecalsMesh(DS_Decals decals) { this.decals = decals; }

		public void AddProjector(DecalProjector projector) { projectors.Add(projector); }
		public void Add(Mesh mesh, Matrix4x4 worldToDecalsMatrix, Matrix4x4 meshToWorldMatrix) { meshes.Add(mesh); }
		public void RemoveProjector(DecalProjector projector) { projectors.Remove(projector); }
		// No vertices are made, so there are none to offset.
		public void OffsetActiveProjectorVertices() { }
	}

	public class DecalsMeshCutter
	{
		// No triangles are made, so there are none to cut.
		public void CutDecalsPlanes(DecalsMesh decalsMesh) { }
	}
}
