using System.Collections;
using UnityEngine;

/// <summary>
/// A slide puzzle: cubes standing on a grid of places, one of which is always free. A tapped
/// cube next to the free place slides into it.
/// </summary>
public class SlidePuzzle : MonoBehaviour
{
    /// <summary>
    /// The grid's places; the one no cube of this puzzle stands on is free.
    /// </summary>
    public Transform[] places;

    /// <summary>
    /// Distance between two neighbouring places.
    /// </summary>
    public float placeSpacing = 1f;

    /// <summary>
    /// Seconds a slide takes.
    /// </summary>
    public float slideDuration = 0.25f;

    // How far from a whole spacing a neighbour may be, as a fraction of the spacing
    private const float PLACE_TOLERANCE = 0.1f;

    private bool isSliding;

    /// <summary>
    /// Slides the cube into the free place when that place is next to it; otherwise nothing moves.
    /// </summary>
    public void MoveCube(GameObject cube)
    {
        if (isSliding)
        {
            return;
        }

        Transform freePlace = FindFreePlace();
        if (freePlace != null && Vector3.Distance(cube.transform.position, freePlace.position) <= placeSpacing * (1f + PLACE_TOLERANCE))
        {
            StartCoroutine(Slide(cube.transform, freePlace.position));
        }
    }

    /// <summary>
    /// Returns the first place that none of this puzzle's cubes stands on, or null.
    /// </summary>
    private Transform FindFreePlace()
    {
        SlidePuzzleCube[] puzzleCubes = FindObjectsOfType<SlidePuzzleCube>();
        foreach (Transform place in places)
        {
            bool occupied = false;
            foreach (SlidePuzzleCube puzzleCube in puzzleCubes)
            {
                if (puzzleCube.slidePuzzle == this
                    && Vector3.Distance(puzzleCube.transform.parent.position, place.position) < placeSpacing * 0.5f)
                {
                    occupied = true;
                    break;
                }
            }

            if (!occupied)
            {
                return place;
            }
        }
        return null;
    }

    private IEnumerator Slide(Transform cube, Vector3 target)
    {
        isSliding = true;
        Vector3 start = cube.position;
        for (float t = 0f; t < slideDuration; t += Time.deltaTime)
        {
            cube.position = Vector3.Lerp(start, target, Curves.Instance.cubeMoveCurve.Evaluate(t / slideDuration));
            yield return null;
        }
        cube.position = target;
        isSliding = false;
    }
}
