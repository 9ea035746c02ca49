/*
 * Org, private and public; @private and @public escape C# keywords.
 */
namespace EasyFeedback.APIs {
    public enum PermissionLevel {
        org,
        @private,
        @public,
    }
}
