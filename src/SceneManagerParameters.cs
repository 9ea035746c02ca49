using UnityEngine;

public static class SceneManagerParameters
{
    public static string sceneToUnload { get; set; } = null;

    // These are just used to force load the game into the first
    // campaign level.
    public static string forceLoadLevel { get; set; } = null;
    public static Sprite openingSprite { get; set; } = null;
    public static Sprite numberSprite { get; set; } = null;
    public static bool fadeInOpeningSprite { get; set; } = false;     
}
