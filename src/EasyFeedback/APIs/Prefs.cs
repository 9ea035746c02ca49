/*
 * Board preference record. Nullable fields let a value that was never set stay null rather than
 * becoming false or an enum's first member; the two background image fields are untyped objects.
 */
using LitJson;

namespace EasyFeedback.APIs
{
    [System.Serializable]
    public struct Prefs
    {
        public PermissionLevel? permissionLevel;
        public AccessibilityLevel? voting, comments;
        public Invitations? invitations;
        public bool? selfJoin, cardCovers;
        public CardAgeMode? cardAging;
        public bool? calendarFeedEnabled;
        public string background;
        public object backgroundImage, backgroundImageScaled;
        public bool? backgroundTile;
        public string backgroundBrightness;
        public string backgroundColor;
        public bool? canBePublic, canBeOrg, canBePrivate, canInvite;
    }
}
