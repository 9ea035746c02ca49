/// <summary>
/// Paired Activate and Deactivate hooks for a switch's animation effects.
/// </summary>
public interface ISwitchAnimation {
    void Activate();
    void Deactivate();
}
