/*
 * Merges this object's meshes per material at Start, storing the results under it.
 */
using UnityEngine;

public class StaticBatchingOnStart : MonoBehaviour {

    void Start() {

        StaticBatching.Batch(this.gameObject);
        
    }

}
