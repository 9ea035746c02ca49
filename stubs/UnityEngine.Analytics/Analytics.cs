// Stand-in for Unity's Analytics namespace (not the engine): JSONParser imports it and calls nothing from it.
namespace UnityEngine.Analytics
{
    public static class Analytics
    {
    }
}
