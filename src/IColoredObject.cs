/*
 * Lets a type expose a single read-only Color.
 */
using UnityEngine;

public interface IColoredObject {
    Color Color { get; }
}
