/*
 * Stretches this object to fill an orthographic camera's view; size 5 at 1920x1080 gives 17.78 by
 * 10.
 */
using UnityEngine;

public class BackgroundScaler : MonoBehaviour 
{
	public Camera camera;

	void Awake()
	{
		transform.localScale = Vector3.one;

		float height = camera.orthographicSize * 2;
		float width = height * Screen.width / Screen.height;
		transform.localScale = new Vector3(width, height, 0.1f);
    }
}
