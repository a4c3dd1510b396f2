/*
 * Merges many mesh renderers into a few combined meshes. StaticBatchingItem.Batch groups each
 * single-material renderer by material, then by the grid cell of its bounds center on X and Z when
 * withGrid is set. Each cell fills lists of CombineInstance kept under 65535 vertices, and each
 * list becomes one mesh. In play mode the combined meshes go on new objects under storeRoot and
 * the source renderers are destroyed; outside play mode only the meshes are returned.
 * StaticBatching offers a no-grid shortcut, and StaticBatchingIgnore excludes subtrees.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using System.Linq;

[System.Serializable]
public class StaticBatchingItem {

    /// <summary>
    /// Cell key used for every mesh of a material when grid grouping is off.
    /// </summary>
    public const string NO_GRID_KEY = "NoGrid";

    public GameObject root;
    public Transform storeRoot;
    public bool showGizmos = false;
    public Vector3 offset;
    /// <summary>
    /// Meshes with this many vertices or fewer are left alone.
    /// </summary>
    public int minVertexCount = 180;

    /// <summary>
    /// Keeps the per-material groups after Batch so GetByMaterial can return their roots.
    /// </summary>
    Dictionary<Material, BatchItem> batchItems = new Dictionary<Material, BatchItem>();

    public bool withGrid = true;
    public int sizeX = 200;
    public int sizeY = 200;
    /// <summary>
    /// Cell size in world units along X, and along Z for stepY.
    /// </summary>
    public int stepX = 40;
    public int stepY = 40;
    public int height = 100;

    public void Batch(GameObject batchObjectsRoot, Transform storeRoot) {

        this.root = batchObjectsRoot;
        this.Batch(storeRoot);

    }

    public void Batch(Transform storeRoot) {

        this.storeRoot = storeRoot;
        this.Batch();

    }

    public List<Mesh> Batch() {

        var allBatchingMeshes = this.root.GetComponentsInChildren<MeshRenderer>(true);
        foreach (var meshRenderer in allBatchingMeshes)
        {

            if (meshRenderer.sharedMaterials.Length != 1) continue; // skip if mesh has submeshes

            var key = meshRenderer.sharedMaterial;
            var center = meshRenderer.bounds.center;
            // Rounds to the nearest cell. With steps of 40, a center of (130, y, -10) gives
            // 130/40=3.25→3→120 and -10/40=-0.25→0, so the key is (120, 0), later named "x120_y0".
            var localKey = this.withGrid == true ? new Vector2(Mathf.RoundToInt(center.x / this.stepX) * this.stepX, Mathf.RoundToInt(center.z / this.stepY) * this.stepY) : Vector2.zero;
            var meshFilter = meshRenderer.GetComponent<MeshFilter>();
            if (meshFilter == null) continue;
            // The ignore marker on the object itself or on any ancestor, active or not, excludes
            // the mesh.
            if (StaticBatchingItem.FindInParents<StaticBatchingIgnore>(meshFilter.gameObject) != null) continue;
            if (meshFilter.sharedMesh == null) continue;
            if (meshFilter.sharedMesh.vertexCount <= this.minVertexCount) continue;
            BatchItem item;
            if (this.batchItems.TryGetValue(key, out item) == true) {
                item.Add(localKey, meshRenderer.transform, meshFilter.sharedMesh, this.withGrid);
            } else {
                this.batchItems.Add(key, new BatchItem(key.name, this.storeRoot, localKey, meshRenderer.transform, meshFilter.sharedMesh, this.withGrid));
            }

            // Remove from scene
            if (Application.isPlaying == true) {
                var go = meshRenderer.gameObject;
                GameObject.DestroyImmediate(meshRenderer);
                GameObject.DestroyImmediate(meshFilter);
                // The object itself is removed only when just its Transform remains and it has no
                // children.
                if (go.GetComponents<Component>().Length == 1 && go.transform.childCount == 0) GameObject.DestroyImmediate(go);
            }

        }

        var result = new List<Mesh>();
        // Each group is combined once; afterwards its lists are released.
        foreach (var kv in this.batchItems) result.AddRange(kv.Value.Batch(kv.Key));

        return result;

    }

    public BatchItem GetByMaterial(Material material) {

        BatchItem retVal = null;
        if (this.batchItems.TryGetValue(material, out retVal) == true) return retVal;
        return null;

    }

    public static T FindInParents<T>(GameObject go) where T : Component {

        if (go == null) return null;
        return go.GetComponentsInParent<T>(true).FirstOrDefault();

    }

    public class BatchItem {

        Transform baseRoot;
        public GameObject root;
        public Dictionary<string, CombineItem> items = new Dictionary<string, CombineItem>();
        /// <summary>
        /// The group's root, named after the material, exists only in play mode; outside it the
        /// root stays null.
        /// </summary>
        public BatchItem(string key, Transform baseRoot, Vector2 coords, Transform meshRoot, Mesh mesh, bool withGrid) {

            this.baseRoot = baseRoot;
            if (Application.isPlaying == true) {
                this.root = new GameObject("StaticBatchingBy_" + key);
                this.root.transform.parent = baseRoot;
                this.root.transform.localRotation = Quaternion.identity;
                this.root.transform.localPosition = Vector3.zero;
                this.root.transform.localScale = Vector3.one;
            }
            this.items = new Dictionary<string, CombineItem>();
            this.Add(coords, meshRoot, mesh, withGrid);

        }

        public void Add(Vector2 coords, Transform meshRoot, Mesh mesh, bool withGrid) {

            var itemKey = string.Empty;
            if (withGrid == true) {

                var x = (int)coords.x;
                var y = (int)coords.y;
                itemKey = "x" + x + "_y" + y;

            } else {

                itemKey = NO_GRID_KEY;

            }
            CombineItem item;
            if (this.items.TryGetValue(itemKey, out item) == true) item.Add(meshRoot, mesh);
            else this.items.Add(itemKey, new CombineItem(meshRoot, mesh));

        }

        public List<Mesh> Batch(Material key) {

            var result = new List<Mesh>();

            foreach (var kv in this.items) {

                // Unity's null check on root: without a root, combined meshes are only returned.
                result.AddRange(kv.Value.Batch(this.root != false ? this.root.transform : null, key, kv.Key));
                
            }
            // Combined objects take the layer of the store root.
            if (Application.isPlaying == true) GameObjectExt.SetLayers(this.root, this.baseRoot.gameObject.layer);
            this.items.Clear();
            this.items = null;

            return result;

        }

        public class CombineItem {

            /// <summary>
            /// Vertices in the last list, the one that receives the next mesh.
            /// </summary>
            public int vertexCount;
            public List<List<CombineInstance>> items = new List<List<CombineInstance>>();
            public CombineItem(Transform root, Mesh mesh) {
                this.items = new List<List<CombineInstance>>() { new List<CombineInstance>() };
                this.vertexCount = 0;
                this.Add(root, mesh);
            }

            public void Add(Transform root, Mesh mesh) {

                var inst = new CombineInstance();
                inst.mesh = mesh;
                // World matrix, so combined vertices are in world space.
                inst.transform = root.localToWorldMatrix;
                var newCount = mesh.vertexCount + this.vertexCount;
                // Starts a new list when adding would reach 65535, keeping each combined mesh
                // within 16-bit indices. For example, 60000 + 6000 = 66000 opens a new list
                // counting 6000.
                if (newCount >= 65535) {

                    // Add new list of combine instances
                    this.items.Add(new List<CombineInstance>() { inst });
                    newCount = mesh.vertexCount;

                } else {

                    // Add new combine instance to items
                    this.items[this.items.Count - 1].Add(inst);

                }
                this.vertexCount = newCount;

            }

            public List<Mesh> Batch(Transform root, Material key, string itemKey) {

                var index = 0;

                var result = new List<Mesh>();
                foreach (var items in this.items) {

                    MeshFilter mf = null;
                    if (Application.isPlaying == true) {
                        // Instantiate batch GameObject
                        var batchable = new GameObject("BatchingItem_" + itemKey + "_" + index);
                        batchable.transform.parent = root;
                        batchable.transform.localScale = Vector3.one;
                        // Assign meshfilter with combined mesh
                        mf = batchable.AddComponent<MeshFilter>();
                        var mr = batchable.AddComponent<MeshRenderer>();
                        mr.sharedMaterial = key;
                    }
                    var combinedMesh = new Mesh();          
                    combinedMesh.CombineMeshes(items.ToArray());
                    combinedMesh.RecalculateBounds();
                    // Normals are recomputed from the merged geometry, replacing the source
                    // normals.
                    combinedMesh.RecalculateNormals();
                    if (Application.isPlaying == true) mf.sharedMesh = combinedMesh;

                    result.Add(combinedMesh);
                    ++index;

                }
                // Lists are released, so a CombineItem can be batched only once.
                this.items.Clear();
                this.items = null;

                return result;

            }

        }

    }

}

public static class StaticBatching {

    public static StaticBatchingItem Batch(GameObject objectsRoot) {

		return StaticBatching.Batch(objectsRoot, objectsRoot.transform);

    }
	
	/// <summary>
	/// No grid and minVertexCount 0: every single-material mesh with a filter under the root is
	/// merged per material, with results under storageObjectsRoot.
	/// </summary>
	public static StaticBatchingItem Batch(GameObject objectsRoot, Transform storageObjectsRoot) {

		var item = new StaticBatchingItem();
		item.minVertexCount = 0;
		item.withGrid = false;
        item.Batch(objectsRoot, storageObjectsRoot);
        return item;

    }

    public static void BatchAndSave(GameObject root) {

    }

}

/// <summary>
/// Marker only: renderers on this object or below it are skipped by StaticBatchingItem.Batch.
/// </summary>
public class StaticBatchingIgnore : MonoBehaviour {

}
