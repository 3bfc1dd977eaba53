/*
 * Plans and walks a route for one agent on the hexagonal tile map. FindRoute runs a best-first
 * search over this agent's own grid of tileWithScore records. It prices each step with the
 * overridable GetCost and SetPenalty and estimates the rest of the way by the hex distance to the
 * nearest goal, then stores the chosen tiles in routeTiles. Move turns elapsed time into distance
 * and walks routeTiles one tile at a time through MoveOneTile, which keeps the map's occupancy
 * marker and CurrentDirection in step with the position. Reached turns true once routeTiles is
 * empty.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace WorkingDead
{
    public class AStarAgent : ImmutableAStarAgent
    {
        /// <summary>
        /// Search record for one map tile, used only by this agent: parent links back toward the
        /// start, cost is the summed step cost from the start, score adds the distance estimate,
        /// and penalty is the extra cost SetPenalty puts on entering the tile.
        /// </summary>
        public class tileWithScore
        {
            public AStarMap.ImmutableTile tile;
            public tileWithScore parent { get; set; }
            public state status { get; set; }
            public double cost { get; set; }
            public double score { get; set; }
            public double penalty { get; set; }

            public tileWithScore(AStarMap.ImmutableTile tile)
            {
                this.tile = tile;
                status = state.unprocessed;
            }

            public enum state
            {
                unprocessed = 0,
                opened,
                closed
            }
        }

        protected AStarMap myMap;

        /// <summary>
        /// Distance per second, in the same unit as the map's TileSize.
        /// </summary>
        public double Speed { get; set; } = 1;

        public AStarMap.ImmutableTile CurrentTile { get; set; }
        public bool Reached
        {
            get
            {
                return 0 == routeTiles.Count;
            }
        }
        /// <summary>
        /// Set only by MoveOneTile here; OfficeOccupant.SetPenalty reads it for every agent on the
        /// map.
        /// </summary>
        public AStarMap.Direction CurrentDirection { get; protected set; }
        /// <summary>
        /// Indexed [x][y] with the map's shape. The records are reused by every FindRoute call,
        /// which resets status, penalty and parent; cost and score are overwritten as tiles are
        /// reached.
        /// </summary>
        public tileWithScore[][] tiles;
        /// <summary>
        /// Tiles still to walk, in walking order. It leaves out the tile the agent stands on and
        /// ends with the goal.
        /// </summary>
        private List<tileWithScore> routeTiles = new List<tileWithScore>();

        /// <summary>
        /// Distance travelled that did not add up to a whole tile, carried into the next Move call.
        /// </summary>
        double resLength = 0;

        public AStarAgent(AStarMap map)
        {
            this.myMap = map;
            // CurrentTile must be set before AddAgent, because AddAgent calls SetPosition, which
            // clears the marker on CurrentTile; every agent therefore starts at tile (0, 0).
            this.CurrentTile = myMap.GetTile(0, 0);
            tiles = new tileWithScore[map.XTiles][];
            myMap.AddAgent(this, 0, 0);
            for (int i = 0; i < tiles.Length; i++)
            {
                tiles[i] = new tileWithScore[map.YTiles];
                for (int j = 0; j < tiles[i].Length; j++)
                    tiles[i][j] = new tileWithScore(myMap.GetTile(i, j));
            }
        }

        /// <summary>
        /// Clears the map's marker on the old tile before marking the new one, so the agent is
        /// marked on one tile at a time.
        /// </summary>
        public void SetPosition(int x, int y)
        {
            myMap.ResetAgent(CurrentTile.X, CurrentTile.Y);
            CurrentTile = myMap.GetTile(x, y);
            myMap.SetAgent(this, x, y);
        }

        /// <summary>
        /// Turns elapsed time into whole tile steps. With Speed 1, sec 1, TileSize 0.4 and nothing
        /// carried, resDis is 1.0, so two steps are tried and 0.2 is carried. Returns true once the
        /// route is finished.
        /// </summary>
        public bool Move(double sec)
        {
            if (0 == routeTiles.Count)
                return true;
            double resDis = Speed * sec + resLength;
            int count = (int)Math.Floor(resDis / myMap.TileSize);
            for (int i = 0; i < count; i++)
            {
                // A step blocked by another agent returns false and still uses up one of the
                // counted steps.
                if (MoveOneTile())
                {
                    resLength = 0;
                    return true;
                }
            }
            resLength = resDis % myMap.TileSize;
            return false;
        }

        /// <summary>
        /// Moves onto routeTiles[0] unless another agent stands there, and returns true only when
        /// the route is then empty.
        /// </summary>
        public bool MoveOneTile()
        {
            if (null != routeTiles[0].tile.Agent)
                return false;
            if (0 < routeTiles.Count)
            {
                var nextTile = routeTiles[0].tile;
                // The direction is found by matching the next tile against each neighbour; a tile
                // that is not adjacent leaves CurrentDirection unchanged.
                if (CurrentTile.UpTile != null && CurrentTile.UpTile.Equals(nextTile))
                    CurrentDirection = AStarMap.Direction.Up;
                if (CurrentTile.RightUpTile != null && CurrentTile.RightUpTile.Equals(nextTile))
                    CurrentDirection = AStarMap.Direction.RightUp;
                if (CurrentTile.RightDownTile != null && CurrentTile.RightDownTile.Equals(nextTile))
                    CurrentDirection = AStarMap.Direction.RightDown;
                if (CurrentTile.DownTile != null && CurrentTile.DownTile.Equals(nextTile))
                    CurrentDirection = AStarMap.Direction.Down;
                if (CurrentTile.LeftUpTile != null && CurrentTile.LeftUpTile.Equals(nextTile))
                    CurrentDirection = AStarMap.Direction.LeftUp;
                if (CurrentTile.LeftDownTile != null && CurrentTile.LeftDownTile.Equals(nextTile))
                    CurrentDirection = AStarMap.Direction.LeftDown;
                SetPosition(nextTile.X, nextTile.Y);
                routeTiles.Remove(routeTiles[0]);
            }
            return (0 == routeTiles.Count);
        }

        /// <summary>
        /// The base step cost is the tile type itself, and FindRoute treats a cost of 0 as
        /// impassable.
        /// </summary>
        public virtual double GetCost(int tileType)
        {
            return tileType;
        }

        /// <summary>
        /// Returns true and leaves the route in routeTiles when any goal is reachable. On false,
        /// routeTiles is empty. Standing on a goal already gives true with an empty route.
        /// </summary>
        public bool FindRoute(List<AStarMap.ImmutableTile> goals)
        {
            routeTiles.Clear();

            if (goals.Contains(CurrentTile))
                return true;
            if (0 == goals.Count)
                return false;

            var processedTiles = new List<tileWithScore>();
            var nowTiles = new List<tileWithScore>();
            for (int i = 0; i < tiles.Length; i++)
            {
                for (int j = 0; j < tiles[i].Length; j++)
                {
                    tiles[i][j].status = tileWithScore.state.unprocessed;
                    tiles[i][j].penalty = 0;
                    tiles[i][j].parent = null;
                }
            }
            // Penalties are cleared above and then filled by the override before any step cost is
            // computed.
            SetPenalty();

            tiles[CurrentTile.X][CurrentTile.Y].cost = 0;
            nowTiles.Add(tiles[CurrentTile.X][CurrentTile.Y]);

            // Each pass takes the open tile with the lowest score, breaking ties by lower cost and
            // then by list order.
            while (true)
            {
                tileWithScore nowTile = null;
                var mincost = double.MaxValue;
                var minscore = double.MaxValue;
                foreach (var tws in nowTiles)
                {
                    if (tws.score < minscore || (tws.score == minscore && tws.cost < mincost))
                    {
                        minscore = tws.score;
                        mincost = tws.cost;
                        nowTile = tws;
                    }
                }
                // Follows parent links back to the first tile after the start; the start tile,
                // whose parent is null, stays out of the route.
                if (goals.Contains(nowTile.tile))
                {
                    routeTiles.Add(nowTile);
                    while (null != nowTile.parent.parent)
                    {
                        nowTile = nowTile.parent;
                        routeTiles.Add(nowTile);
                    }
                    routeTiles.Reverse();
                    return true;
                }
                processedTiles.Add(nowTile);
                nowTiles.Remove(nowTile);
                nowTile.status = tileWithScore.state.closed;

                // Only unprocessed neighbours are scored, so a tile keeps the cost and parent of
                // the first path that reached it.
                foreach(var n in getNeighborTiles(nowTile.tile))
                {
                    if (n.status == tileWithScore.state.unprocessed)
                    {
                        double addcost = GetCost(myMap.GetTile(n.tile.X, n.tile.Y).Type);
                        // Impassable tiles and tiles another agent stands on stay unprocessed, so
                        // they are skipped again whenever another tile reaches them.
                        if (0 == addcost) continue;
                        if (null != n.tile.Agent) continue;

                        // goals[0] can be read here because an empty goal list has already
                        // returned false.
                        var mindis = n.tile.GetDistance(goals[0]);
                        for (int i = 1; i < goals.Count; i++)
                            mindis = Math.Min(mindis, n.tile.GetDistance(goals[i]));

                        n.cost = nowTile.cost + addcost + n.penalty;
                        n.score = n.cost + mindis;

                        nowTiles.Add(n);
                        n.status = tileWithScore.state.opened;
                        n.parent = nowTile;
                    }
                }
                // An empty open list means every reachable tile was closed without meeting a goal.
                if (0 == nowTiles.Count)
                    break;
            }
            return false;
        }

        public bool FindRoute(AStarMap.ImmutableTile goal)
        {
            var dummyList = new List<AStarMap.ImmutableTile>();
            dummyList.Add(goal);
            return FindRoute(dummyList);
        }

        /// <summary>
        /// Hook for subclasses to fill tileWithScore.penalty; the base class adds none.
        /// </summary>
        protected virtual void SetPenalty()
        {

        }

        /// <summary>
        /// Returns this agent's records for the existing neighbours in the order Up, Down, LeftUp,
        /// LeftDown, RightUp, RightDown, which is also the order in which they join the open list.
        /// </summary>
        List<tileWithScore> getNeighborTiles(AStarMap.ImmutableTile tile)
        {
            var ret = new List<tileWithScore>();
            AStarMap.ImmutableTile tmp;
            if (null != (tmp = tile.UpTile)) ret.Add(tiles[tmp.X][tmp.Y]);
            if (null != (tmp = tile.DownTile)) ret.Add(tiles[tmp.X][tmp.Y]);
            if (null != (tmp = tile.LeftUpTile)) ret.Add(tiles[tmp.X][tmp.Y]);
            if (null != (tmp = tile.LeftDownTile)) ret.Add(tiles[tmp.X][tmp.Y]);
            if (null != (tmp = tile.RightUpTile)) ret.Add(tiles[tmp.X][tmp.Y]);
            if (null != (tmp = tile.RightDownTile)) ret.Add(tiles[tmp.X][tmp.Y]);
            return ret;
        }
    }
}
