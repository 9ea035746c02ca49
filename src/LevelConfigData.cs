/*
 * A per-level settings asset created from the asset menu, holding sky lighting, light rotation, a
 * music playlist, story sprites, and the next level's data and scene name.
 */
using UnityEngine;

[CreateAssetMenu(menuName = "Roterra/Level Configuration")]
public class LevelConfigData : ScriptableObject
{
    [Space(10)]
    [Header("Lighting Settings")]
    public SkyLighting skyLighting;
    public Vector3 sceneLightRotation = new Vector3(32, 128, 128);

    [Space(10)]
    [Header("Music Settings")]
    public AudioClip[] backgroundMusicPlaylist;

    [Space(10)]
    [Header("Story Panels")]
    public Sprite openingStorySprite;
    public Sprite levelNumberSprite;
    public Sprite closingStorySprite;

    [Space(10)]
    public LevelConfigData nextLevelData;
    public string nextScene;
}
