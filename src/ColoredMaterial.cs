/*
 * Pushes the IColoredObject colour into _TeamColor on every child MeshRenderer's property block,
 * both at Start and on inspector edits.
 */
using UnityEngine;

[RequireComponent(typeof(IColoredObject))]
public class ColoredMaterial : MonoBehaviour
{
    private void Start()
    {
        SetMaterialColor(GetComponent<IColoredObject>().Color);
    }

    private void SetMaterialColor(Color color)
    {
        var renderer = GetComponentsInChildren<MeshRenderer>();
        MaterialPropertyBlock props = new MaterialPropertyBlock();

        for (int i = 0; i < renderer.Length; i++)
        {
            // Reading the existing block first keeps its other overrides, and the shared material
            // itself is never modified.
            renderer[i].GetPropertyBlock(props);
            props.SetColor("_TeamColor", color);
            renderer[i].SetPropertyBlock(props);
        }
    }

    private void OnValidate()
    {
        SetMaterialColor(GetComponent<IColoredObject>().Color);
    }
}
