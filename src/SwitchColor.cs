/*
 * An asset holding a single colour, which Portal reads for its Color property.
 */
using UnityEngine;

[CreateAssetMenu(menuName = "Roterra/Switches/Switch Color")]
public class SwitchColor : ScriptableObject
{
    public Color color;
}
