/*
 * Switches this object's Canvas on at Awake, whatever its saved state.
 */
using UnityEngine;

public class CanvasActivator : MonoBehaviour
{
    private void Awake()
    {
        gameObject.GetComponent<Canvas>().enabled = true;
    }
}
