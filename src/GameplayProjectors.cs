using UnityEngine;

// The lights projected under the car in the race: the shadow, and the neon glow in the neon's colour.
public class GameplayProjectors : MonoBehaviourExt
{
    public GameObject shadow;
    public Renderer neon;

    private bool neonState;
    private Color neonColor = Color.white;

    public void Init(bool neonState)
    {
        Init(neonState, neonColor);
    }

    public void Init(bool neonState, Color neonColor)
    {
        this.neonState = neonState;
        this.neonColor = neonColor;

        if (neon != null)
        {
            neon.material.color = neonColor;
            neon.gameObject.SetActive(neonState);
        }
    }

    public void Show()
    {
        gameObject.SetActive(true);
        if (shadow != null) shadow.SetActive(true);
        Init(neonState, neonColor);
    }

    public void Hide()
    {
        gameObject.SetActive(false);
    }
}
