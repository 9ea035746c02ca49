/// <summary>
/// Contract for actors that take a waypoint target, find a path and move.
/// </summary>
public interface IPathingActor {
    void UpdateMovement();
    void FindPathToWaypoint();
    void SetPathTarget(PathfindingWaypoint target);
}
