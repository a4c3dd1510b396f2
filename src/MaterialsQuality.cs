using UnityEngine;

public class MaterialsQuality : MonoBehaviourExt
{
    public Item[] items;
    public DayNight[] dayNightItems;

    [System.Serializable]
    public class DayNight
    {
        public SceneInfo.Type type;
        public Item currentWeatherTypeItem;
        public Item defaultItem;

        public void SetQuality(SceneInfo.Type type, float value)
        {
            var item = this.type == type
                ? currentWeatherTypeItem
                : defaultItem;

            item.SetQuality(value);
        }
    }

    [System.Serializable]
    public class Item
    {
        public Shader lowShader;
        public Shader highShader;
        public string[] materialsPaths;
        [Range(0f, 1f)]
        public float highShaderValue = 0.5f;

        public void SetQuality(float value)
        {
#if UNITY_EDITOR
            {
                if (!Application.isPlaying) return;
            }
#endif
            var isRaceStarted = RaceController.IsStarted();
            if (isRaceStarted == false)
            {
                value = 1f;
            }

            var shader = value >= this.highShaderValue
                ? this.highShader
                : this.lowShader;

            var materials = this.materialsPaths.GetFromCache();
            for (var i = 0; i < materials.Length; ++i)
            {
                var material = materials[i];
                material.shader = shader;
            }
        }
    }

    public void OnEnable()
    {
        UserData.onLoaded += Reset;
        Settings.onVisualEffectsChanged += OnVisualEffectsChanged;
        RaceController.onEnd += Reset;
        RaceController.onStart += Reset;
        RaceController.onStartShow += Reset;
    }

    public void OnDisable()
    {
        UserData.onLoaded -= Reset;
        Settings.onVisualEffectsChanged -= OnVisualEffectsChanged;
        RaceController.onEnd -= Reset;
        RaceController.onStart -= Reset;
        RaceController.onStartShow -= Reset;
    }

    private void Reset()
    {
        this.OnVisualEffectsChanged(Settings.GetVisualEffects());
    }

    void OnVisualEffectsChanged(float value)
    {
        var sceneInfo = RaceController.GetSceneInfo();
        for (var i = 0; i < this.items.Length; ++i)
        {
            var item = this.items[i];
            item.SetQuality(value);
        }
        if (sceneInfo != null)
        {
            for (var i = 0; i < this.dayNightItems.Length; ++i)
            {
                var item = this.dayNightItems[i];
                item.SetQuality(sceneInfo.type, value);
            }
        }
    }
}
