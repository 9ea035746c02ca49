using UnityEngine;

/// <summary>
/// Sits on the tap collider (layer 14) of a slide-puzzle cube, which is its parent, and names
/// the puzzle the cube belongs to.
/// </summary>
public class SlidePuzzleCube : MonoBehaviour
{
    public SlidePuzzle slidePuzzle;
}
