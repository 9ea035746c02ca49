/// <summary>
/// Two configuration checks, one at level save and one at runtime.
/// </summary>
public interface ICheckConfig {
    void CheckConfigAtLevelSave();
    void CheckConfigAtRunTime();
}
