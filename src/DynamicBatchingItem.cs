/*
 * Splits large or scaled meshes under a root into pieces of at most maxVertices vertices. Each
 * piece goes on a new child object with the same single material, so the pieces stay small enough
 * to batch. Batch walks every MeshFilter, hands qualifying ones to Split, then removes the
 * original filter and renderer. Split bakes the object's scale into vertex positions, then cuts
 * the triangle list in order into chunks. It remaps indices and copies only the vertex attributes
 * the source mesh has.
 */
using UnityEngine;
using System.Collections.Generic;

[System.Serializable]
public class DynamicBatchingItem {

    public GameObject root;
    public int maxVertices = 180; // 60 triangles

    public List<GameObject> Batch(bool markAsStaticAfterBatch = false) {

        // Without a root there is nothing to walk; callers get null rather than an empty list.
        if (this.root == null) return null;

        var allObjects = this.root.GetComponentsInChildren<MeshFilter>(true);
        var result = new List<GameObject>();
        foreach (var child in allObjects) {

            var mesh = child.sharedMesh;
            if (mesh == null) continue;

            var renderer = child.GetComponent<MeshRenderer>();
            // A mesh is split when it is over the limit or has non-unit local scale. A 100-vertex
            // mesh scaled by 2 is still split, so its scale ends up baked into the pieces.
            if (mesh.vertexCount <= this.maxVertices && child.transform.localScale == Vector3.one) continue;
            if (renderer == null || renderer.sharedMaterials.Length != 1) continue; // skip sub meshes and meshes not drawn

            result.AddRange(this.Split(child.gameObject, mesh, renderer.sharedMaterial, markAsStaticAfterBatch));
            // The pieces under the same object now draw the mesh, so the source filter and
            // renderer are removed to avoid drawing it twice.
            Object.DestroyImmediate(child);
            Object.DestroyImmediate(renderer);

        }

        return result;
        
    }

    [System.Flags]
    private enum AttributeMask {

        Positions = 1 << 0,
        Colors = 1 << 1,
        UVs = 1 << 2,
        UV2s = 1 << 3,
        Normals = 1 << 4,
        Tangents = 1 << 5,
        BoneWeights = 1 << 6,
        Bindposes = 1 << 7,

    }

    private List<GameObject> Split(GameObject root, Mesh mesh, Material material, bool markAsStaticAfterBatch) {

        // Bit set of the attributes present in the source, so pieces only get the arrays it
        // actually has.
        AttributeMask mask = 0;
        mask |= mesh.vertices.Length > 0 ? AttributeMask.Positions : 0;
        mask |= mesh.colors32.Length > 0 ? AttributeMask.Colors : 0;
        mask |= mesh.uv.Length > 0 ? AttributeMask.UVs : 0;
        mask |= mesh.uv2.Length > 0 ? AttributeMask.UV2s : 0;
        mask |= mesh.normals.Length > 0 ? AttributeMask.Normals : 0;
        mask |= mesh.tangents.Length > 0 ? AttributeMask.Tangents : 0;
        mask |= mesh.boneWeights.Length > 0 ? AttributeMask.BoneWeights : 0;
        mask |= mesh.bindposes.Length > 0 ? AttributeMask.Bindposes : 0;

        var total = false;
        var offset = 0;

        var lossy = root.transform.localScale;
        // Scale is reset here and multiplied into positions below, so pieces with unit scale keep
        // the original size.
        root.transform.localScale = Vector3.one;

        var result = new List<GameObject>();
		int index = 0;
        while (total == false) {

            // Create an empty game object
			GameObject gameObject = new GameObject("DynamicBatching" + index);

			gameObject.transform.parent = root.transform;
			gameObject.transform.localPosition = Vector3.zero;
			gameObject.transform.localRotation = Quaternion.identity;
			gameObject.transform.localScale = Vector3.one;
			if (markAsStaticAfterBatch) gameObject.isStatic = true;
            // Assign the mesh object and renderer
            var meshFilter = gameObject.AddComponent<MeshFilter>();
            var meshRenderer = gameObject.AddComponent<MeshRenderer>();
            var part = new Mesh();

            // Generate triangles
            var newIndices = new Dictionary<int, int>();
            var triangles = new List<int>();
            var a = 0;
            int newIndex;
			int i;
            int oldIndex;
            // Takes whole triangles in order until the next one might not fit. A new triangle adds
            // up to 3 vertices, so it starts only while a <= maxVertices - 3; with 180 that caps a
            // piece at 180.
            while (total == false) {

                if (a > this.maxVertices - 3)
                    break;

                for (i = 0; i < 3; i++) {
                    oldIndex = mesh.triangles[offset + i];
                    // Shared vertices are mapped once: a triangle reusing old index 17 gets the
                    // same new index as before, so a counts distinct vertices, not corners.
                    if (newIndices.TryGetValue(oldIndex, out newIndex) == false) {
                        newIndex = a++;
                        newIndices.Add(oldIndex, newIndex);
                    }
                    triangles.Add(newIndex);
                }

                offset += 3;
                if (offset == mesh.triangles.Length)
                    total = true;

            }

            // Assign mesh data for given attributes
            var vertices = (mask & AttributeMask.Positions) != 0 ? new Vector3[a] : null;
            var colors = (mask & AttributeMask.Colors) != 0 ? new Color32[a] : null;
            var uvs = (mask & AttributeMask.UVs) != 0 ? new Vector2[a] : null;
            var uv2s = (mask & AttributeMask.UV2s) != 0 ? new Vector2[a] : null;
            var normals = (mask & AttributeMask.Normals) != 0 ? new Vector3[a] : null;
            var tangents = (mask & AttributeMask.Tangents) != 0 ? new Vector4[a] : null;
            var boneWeights = (mask & AttributeMask.BoneWeights) != 0 ? new BoneWeight[a] : null;
            var bindposes = (mask & AttributeMask.Bindposes) != 0 ? mesh.bindposes : null; // one a bone, as the bone weights index them
            // Each mapping copies one source vertex's attributes to its new slot.
            foreach (var map in newIndices) {
                if ((mask & AttributeMask.Positions) != 0) {
                    var tmp = mesh.vertices[map.Key];
                    vertices[map.Value] = new Vector3(tmp.x * lossy.x, tmp.y * lossy.y, tmp.z * lossy.z);
                }
                if ((mask & AttributeMask.Colors) != 0)
                    colors[map.Value] = mesh.colors32[map.Key];
                if ((mask & AttributeMask.UVs) != 0)
                    uvs[map.Value] = mesh.uv[map.Key];
				if ((mask & AttributeMask.UV2s) != 0)
					uv2s[map.Value] = mesh.uv2[map.Key];
                if ((mask & AttributeMask.Normals) != 0)
                    normals[map.Value] = mesh.normals[map.Key];
                if ((mask & AttributeMask.Tangents) != 0)
                    tangents[map.Value] = mesh.tangents[map.Key];
                if ((mask & AttributeMask.BoneWeights) != 0)
                    boneWeights[map.Value] = mesh.boneWeights[map.Key];
            }
            if ((mask & AttributeMask.Positions) != 0)
                part.vertices = vertices;
            if ((mask & AttributeMask.Colors) != 0)
                part.colors32 = colors;
            if ((mask & AttributeMask.UVs) != 0)
                part.uv = uvs;
			if ((mask & AttributeMask.UV2s) != 0)
				part.uv2 = uv2s;
            if ((mask & AttributeMask.Normals) != 0)
                part.normals = normals;
            if ((mask & AttributeMask.Tangents) != 0)
                part.tangents = tangents;
            if ((mask & AttributeMask.BoneWeights) != 0)
                part.boneWeights = boneWeights;
            if ((mask & AttributeMask.Bindposes) != 0)
                part.bindposes = bindposes;
            part.triangles = triangles.ToArray();
            part.RecalculateBounds();
            // Passing true frees the CPU copy after upload, so the piece's data cannot be read
            // back from script afterwards.
            part.UploadMeshData(true);
            meshFilter.sharedMesh = part;
            meshRenderer.sharedMaterial = material;

            result.Add(gameObject);
			index++;

        }

        return result;

    }

}
