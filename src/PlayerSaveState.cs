using UnityEngine;

/// <summary>
/// Player save state is used to save/restore the player progress
/// as they progress through each level.
/// </summary>
/// <remarks>
/// Functions within follow conventions defined here:
/// http://answers.unity3d.com/questions/242794/what-is-your-naming-convention.html
/// http://wiki.unity3d.com/index.php?title=Naming_Conventions
/// </remarks>
public static class PlayerSaveState
{
    public static void SetInt()
    {
    }
}
