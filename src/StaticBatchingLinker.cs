/*
 * Shows or hides the combined objects built for the high-visual-effects materials, according to
 * the visual effects setting. They are on above 0.5 and off otherwise. Init must run after data
 * has been batched; it collects those roots, applies the current setting and drops data. While the
 * component is disabled, setting changes are ignored.
 */
using UnityEngine;

using System.Collections.Generic;

public class StaticBatchingLinker : MonoBehaviourExt {

    public StaticBatchingItem data;

    private bool isActive = false;
    public List<GameObject> highQualityObjects = new List<GameObject>();
    private float lastValue = -1f;

    public void Awake() {

        Settings.onVisualEffectsChanged += this.OnVisualEffectsChanged;
        this.OnVisualEffectsChanged(Settings.GetVisualEffects());

    }

    public override void OnDestroy() {
        
        base.OnDestroy();

        Settings.onVisualEffectsChanged -= this.OnVisualEffectsChanged;

    }

    public void OnEnable() {

        this.isActive = true;

    }

    public void OnDisable() {

        this.isActive = false;

    }

    public void Init() {
        
        if (this.data == null) return;

        var items = Settings.GetHighVisualEffectsMaterials();
        foreach (var item in items) {

            var batchItem = this.data.GetByMaterial(item);
            if (batchItem == null) continue;
            this.highQualityObjects.Add(batchItem.root);

        }
        // Reset so the current value is applied even if it matches the last one. The Awake call,
        // for example, runs before OnEnable and returns early.
        this.lastValue = -1f;
        this.OnVisualEffectsChanged(Settings.GetVisualEffects());
        this.data = null;

    }

    void OnVisualEffectsChanged(float value) {

        if (this.isActive == false) return;
        if (this.lastValue == value) return;
        var state = value > 0.5f;
        foreach (var obj in this.highQualityObjects) obj.SetActive(state);
        this.lastValue = value;

    }

}
