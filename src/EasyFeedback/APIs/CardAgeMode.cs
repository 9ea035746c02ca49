/*
 * Two card aging modes, regular (0) and pirate (1).
 */
namespace EasyFeedback.APIs {
    public enum CardAgeMode {
        regular,
        pirate,
    }
}
