/*
 * Debug builds only: draws the smoothed frame rate as a large label near the top-left.
 */
using UnityEngine;

public class FPSMonitor : MonoBehaviour {
	private bool visible = true;

	void OnGUI() {
		if(!Debug.isDebugBuild || !visible)
			return;

		GUI.skin.GetStyle("label").fontSize = 32;
		GUI.Label(new Rect(150, 10, 200, 40), string.Format("FPS: {0}", (int)(1.0 / Time.smoothDeltaTime)));
	}
}
