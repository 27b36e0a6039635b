/*
 * Scrolls a material's main texture downward every 0.03 s. Because the material is shared, every
 * renderer using it scrolls together.
 */
using UnityEngine;

public class ScrollingTexture : MonoBehaviour
{
    public Renderer rend;
    public readonly float scrollSpeed = -0.03f, fadeOutValue = -1.5f, fadeInValue = 1.32f;
    // Use this for initialization
    void Awake()
    {
        rend = GetComponent<Renderer>();
    }
    // Use this for initialization
    void Start()
    {
        InvokeRepeating("Scroll", 0, 0.03f);
    }
    void Scroll()
    {
        float offset = rend.sharedMaterial.GetTextureOffset("_MainTex").y;
        float newOffset = offset + scrollSpeed;
        // Starting from 0, about 50 steps reach -1.5, and the offset then jumps to 1.32.
        newOffset = newOffset <= fadeOutValue ? fadeInValue : newOffset;
        rend.sharedMaterial.SetTextureOffset("_MainTex", new Vector2(0, newOffset));
    }
}
