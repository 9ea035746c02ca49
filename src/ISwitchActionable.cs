/// <summary>
/// Something a switch turns on and off, reporting through ActionComplete whether its action has
/// finished.
/// </summary>
public interface ISwitchActionable {

    void Activate();
    void Deactivate();
    bool ActionComplete();
}
