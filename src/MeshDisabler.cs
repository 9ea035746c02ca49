/*
 * Hides this object's MeshRenderer once at Start, leaving its other components active.
 */
using UnityEngine;

public class MeshDisabler : MonoBehaviour
{
    void Start()
    {
        GetComponent<MeshRenderer>().enabled = false;
    }
}
