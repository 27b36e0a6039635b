/*
 * Sets RenderCam's render scale from the saved resolution setting. Fixed settings apply their
 * scale and stop; Auto starts at full scale, waits one real-time second, samples the frame rate
 * for another second, then applies a scale chosen from the samples.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class FrameResolutionTimer : MonoBehaviour
{
    public List<int> fps;

    public bool testEnd;

    public RenderCam renderScript;

    public float scale;

    IEnumerator Start()
    {
        ResolutionType targetResolution = SaveManager.Instance.SaveData.config.resolution;
        switch (targetResolution)
        {
            case ResolutionType.Auto:
                renderScript.Setup(1f);

                break;
            
            case ResolutionType.Native:
                renderScript.Setup(1f);

                yield break;

            case ResolutionType.x2Downscale:
                renderScript.Setup(0.8f);

                yield break;

            case ResolutionType.x3Downscale:
                renderScript.Setup(0.6f);

                yield break;

            default:
                yield break;
        }

        yield return new WaitForSecondsRealtime(1);

        fps = new List<int>();

        // The repeat interval is the last frame's duration, so sampling runs roughly once per
        // frame.
        InvokeRepeating("CheckFps", 0, Time.deltaTime);

        yield return new WaitForSecondsRealtime(1);

        testEnd = true;

        renderScript.Setup(GetFpsAutoResolutionScale());
    }

    private void CheckFps()
    {
        if (testEnd)
        {
            CancelInvoke("CheckFps");
            return;
        }

        // Instantaneous fps from unscaled frame time, e.g. 0.025 s gives 40.
        fps.Add((int)(1f / Time.unscaledDeltaTime));
    }

    private float GetFpsAutoResolutionScale()
    {
        int targetFps = 0;

        for (int i = 0; i < fps.Count; i++)
        {
            // Keeps the first nonzero sample; later samples never replace it.
            targetFps = targetFps == 0 ? fps[i] : targetFps;
        }

        targetFps = Mathf.Clamp(targetFps, 1, 60);

        Debug.Log(targetFps);

        // 39 fps or less gives 0.6, up to 52 gives 0.8, above that 1; an empty list clamps 0 up to
        // 1 and so gives 0.6.
        if (targetFps <= 39) { scale = 0.6f; }
        else if (targetFps <= 52) { scale = 0.8f; }
        else { scale = 1f; }

        return scale;
    }
}
