/*
 * Two invitation settings, admins (0) and members (1).
 */
namespace EasyFeedback.APIs {
    public enum Invitations {
        admins,
        members,
    }
}
