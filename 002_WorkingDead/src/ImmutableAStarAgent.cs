/*
 * Read-only view of an agent: current tile, speed, whether reached, direction, and per-tile-type
 * cost.
 */
namespace WorkingDead
{
    public interface ImmutableAStarAgent
    {
        AStarMap.ImmutableTile CurrentTile { get; }
        double Speed { get; }
        bool Reached { get; }
        AStarMap.Direction CurrentDirection { get; }

        double GetCost(int tileType);
    }
}
