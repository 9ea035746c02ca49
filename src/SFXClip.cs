/*
 * Serializable pairing of a name, an audio clip and a volume.
 */
using UnityEngine;

[System.Serializable]
public struct SFXClip {
    public string name;
    public AudioClip clip;
    public float volume;
}
