/*
 * Lists paint colors and applies one to a car material, either at once or as a half-second tween.
 * ApplyToMaterial snapshots the material into a temporary copy. Apply_INTERNAL then interpolates
 * each shader property from that snapshot toward the item's values. The copy is destroyed once the
 * blend ends.
 */
using UnityEngine;
using System;

public class ColorsInfo : ScriptableObject
{
    // INNER TYPES

    [Serializable]
    public class Item
    {
        // VARIABLES

        public int id;

        public bool canShare;

        public Cost cost;

        public Color color, candyColor;

        [SerializeField] Texture2D icon;

        /// <summary>
        /// Range only limits the inspector slider; the code does not clamp these values.
        /// </summary>
        [Range(0f, 1.3f)]
        public float frenselPower = 0.5f;

        [Range(0f, 2f)]
        public float frenselScale = 0.5f;

        [Range(0.1f, 10f)]
        public float colorFrenselPower = 0.5f;

        [Range(0f, 3f)]
        public float colorFrenselScale = 0.5f;

        public float shellacPower = 0.5f;

        public float metallicPower = 0.5f;
        
        // PUBLIC METHODS
        
        public Texture2D GetIcon()
        {
            return icon;
        }

        public void ApplyToMaterial(Material material, ME.Tweener tweener = null)
        {
            float duration = 0.5f;
            // The copy fixes the start values, so each tween step blends from the original look
            // rather than from values already moved.
            Material fromMaterial = new Material(material);
            if (tweener == null)
            {
                Apply_INTERNAL(fromMaterial, material, 1f);
                Destroy(fromMaterial);
            }
            else
            {
                // Removing tweens tagged with this material keeps an earlier color change from
                // running alongside the new one.
                tweener.removeTweens(material);
                // The tween is tagged with the material, so a later call on the same material can
                // find and remove it.
                tweener.addTween(this, duration, 0f, 1f).tag(material).onUpdate((Item obj, float value) =>
                {
                    Apply_INTERNAL(fromMaterial, material, value);
                }).onComplete(obj => Destroy(fromMaterial));
            }
		}

        // PRIVATE METHODS

        void Apply_INTERNAL(Material fromMaterial, Material material, float value)
        {
            // value 0 keeps the snapshot values and 1 gives the item's values; 0.5 lands halfway.
            // Each named shader property must exist on the material.
            material.color = Color.Lerp(fromMaterial.color, color, value);
            material.SetColor("_CandyColor", Color.Lerp(fromMaterial.GetColor("_CandyColor"), candyColor, value));
            material.SetFloat("_Fresnel_pow", Mathf.Lerp(fromMaterial.GetFloat("_Fresnel_pow"), frenselPower, value));
            material.SetFloat("_Fresnel_scale", Mathf.Lerp(fromMaterial.GetFloat("_Fresnel_scale"), frenselScale, value));
            material.SetFloat("_CFresnel_pow", Mathf.Lerp(fromMaterial.GetFloat("_CFresnel_pow"), colorFrenselPower, value));
            material.SetFloat("_CFresnel_scale", Mathf.Lerp(fromMaterial.GetFloat("_CFresnel_scale"), colorFrenselScale, value
));
            material.SetFloat("_Reflection_pow", Mathf.Lerp(fromMaterial.GetFloat("_Reflection_pow"), shellacPower, value));
            material.SetFloat("_Metall_pow", Mathf.Lerp(fromMaterial.GetFloat("_Metall_pow"), metallicPower, value));
        }
    };

    // VARIABLES

    public Item[] items;
};
