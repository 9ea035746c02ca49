/*
 * Hides every mesh renderer on this object and its children at Awake, so the marker is visible
 * only in the editor.
 */
using UnityEngine;

public class CameraTarget : MonoBehaviour
{
    private void Awake()
    {
        // turn off mesh renderers within this object
        var renderers = GetComponentsInChildren<MeshRenderer>();
		if(renderers.Length>0)
		{
			for(int i = 0; i < renderers.Length; ++i)
			{
				renderers[i].enabled =false;
			}
		}
    }
}
