/*
 * Keeps serialized arrays of original and atlassed meshes and materials on a GameObject.
 */
using UnityEngine;

public class SavedMeshData : MonoBehaviour
{
    public Mesh[] originalMeshes;
    public Material[] originalMaterials;
    public Mesh[] atlassedMeshes;
    public Material[] atlassedMaterials;
}
