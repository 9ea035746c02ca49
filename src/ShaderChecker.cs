using UnityEngine;

/// <summary>
/// Marks a level's config object as checked for shaders; holds no behaviour.
/// </summary>
public class ShaderChecker : MonoBehaviour
{
}
