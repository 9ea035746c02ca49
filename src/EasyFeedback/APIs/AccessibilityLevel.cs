/*
 * Access levels from disabled to public; @public escapes the C# keyword.
 */
namespace EasyFeedback.APIs {
    public enum AccessibilityLevel {
        disabled,
        members,
        observers,
        org,
        @public,
    }
}
