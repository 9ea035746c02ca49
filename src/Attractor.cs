/*
 * Hides this marker's mesh at startup, so the object stays in the scene but is not seen.
 */
using UnityEngine;

public class Attractor : MonoBehaviour
{
    void Start()
    {
        GetComponent<MeshRenderer>().enabled = false;
    }
}
