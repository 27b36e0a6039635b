/*
 * Renders the main camera into a texture sized as a fraction of the screen, and shows that texture
 * on a mesh's material.
 */
using UnityEngine;
public class RenderCam : MonoBehaviour
{
    public Camera cam;
    public MeshRenderer outputTarget;
    private RenderTexture rt;
    void Awake()
    {
        cam = Camera.main;
    }
    public void Setup(float scale)
    {
        // Fractions are truncated, so a scale of 0.5 on a 1920×1080 screen gives a 960×540
        // texture. A matching size reuses the current texture.
        int w = (int)(Screen.width * scale),
         h = (int)(Screen.height * scale);
        Debug.Log($"NEW RES: {w}x{h}");
        rt = cam.targetTexture;
        if (rt && rt.width == w && rt.height == h)
            return;
        // The old texture is released and destroyed before being replaced, freeing its GPU memory.
        if (rt)
        {
            rt.Release();
            Destroy(rt);
        }
        cam.targetTexture = rt = new RenderTexture(w, h, 24);
        outputTarget.material.SetTexture("_MainTex", cam.targetTexture);
    }
}
