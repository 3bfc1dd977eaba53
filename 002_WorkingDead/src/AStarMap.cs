/*
 * Holds a grid of hexagonal tiles laid out in columns, the agents placed on it and a simulated
 * clock. Each Tile knows only its coordinates and works out its six neighbours on demand from the
 * map's array, with odd columns sitting half a tile lower than even ones. GetDistance and
 * GetSurroundingTiles build on those neighbour properties. Each tile's Agent property is the
 * occupancy marker that agents read when planning routes, and AddAgent, SetAgent, ResetAgent and
 * MoveAgents keep it in step with agent positions. MoveAgents advances every agent and then the
 * clock Now by the same number of seconds.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace WorkingDead
{
    public class AStarMap
    {
        /// <summary>
        /// The six hex directions, listed clockwise from Up.
        /// </summary>
        public enum Direction
        {
            Up = 0,
            RightUp,
            RightDown,
            Down,
            LeftDown,
            LeftUp
        }

        /// <summary>
        /// Indexed [x][y]: x selects the column and y the tile within it.
        /// </summary>
        Tile[][] tiles;
        public uint XTiles { get; private set; }
        public uint YTiles { get; private set; }
        /// <summary>
        /// Distance covered by one step; AStarAgent.Move divides speed times time by it to count
        /// steps.
        /// </summary>
        public double TileSize { get; set; } = 0.4;
        List<AStarAgent> agents = new List<AStarAgent>();
        /// <summary>
        /// Builds a new array on each read, so callers get a snapshot and cannot change the agent
        /// list.
        /// </summary>
        public ImmutableAStarAgent[] Agents
        {
            get
            {
                return agents.ToArray();
            }
        }
        /// <summary>
        /// Advanced by MoveAgents; callers can also set it directly.
        /// </summary>
        public DateTime Now { get; set; }

        public AStarMap(uint xTiles, uint yTiles)
        {
            XTiles = xTiles;
            YTiles = yTiles;
            tiles = new Tile[XTiles][];
            for (int i = 0; i < tiles.Length; i++)
            {
                tiles[i] = new Tile[yTiles];
                //タイルの生成と接続２重リストをつくる
                for (int j = 0; j < tiles[i].Length; j++)
                    tiles[i][j] = new Tile(this, i, j);
            }
        }

        /// <summary>
        /// Copies a type into every tile. types is indexed [x, y] and must be at least XTiles by
        /// YTiles.
        /// </summary>
        public void SetTileType(int[,] types)
        {
            for (int i = 0; i < tiles.Length; i++)
            {
                for (int j = 0; j < tiles[i].Length; j++)
                    tiles[i][j].Type = types[i, j];
            }
        }

        public void SetTileType(int x, int y, int tType)
        {
            tiles[x][y].Type = tType;
        }

        public ImmutableTile GetTile(int x, int y)
        {
            return tiles[x][y];
        }

        /// <summary>
        /// Registers the agent and marks the tile. SetPosition then also clears the marker on the
        /// agent's CurrentTile before marking (x, y).
        /// </summary>
        public void AddAgent(AStarAgent agent, int x, int y)
        {
            agents.Add(agent);
            tiles[x][y].Agent = agent;
            agent.SetPosition(x, y);
        }

        /// <summary>
        /// Clears the marker and drops the agent from the list; the agent keeps its CurrentTile.
        /// </summary>
        public void RemoveAgent(AStarAgent agent)
        {
            var ct = agent.CurrentTile;
            tiles[ct.X][ct.Y].Agent = null;
            agents.Remove(agent);
        }

        /// <summary>
        /// Moves the agents in list order, so later agents plan around the markers left by earlier
        /// ones. After each move the marker is rewritten from the tile held before the move to the
        /// current one, which also covers an agent that did not move.
        /// </summary>
        public void MoveAgents(double sec)
        {
            for (int i = 0; i < agents.Count; i++)
            {
                var a = agents[i];
                var bef = tiles[a.CurrentTile.X][a.CurrentTile.Y];
                a.Move(sec);
                bef.Agent = null;
                tiles[a.CurrentTile.X][a.CurrentTile.Y].Agent = a;
            }
            // The clock advances once per call, after every agent has moved.
            Now = Now.AddSeconds(sec);
        }

        public void SetAgent(ImmutableAStarAgent agent, int x, int y)
        {
            tiles[x][y].Agent = agent;
        }
        public void ResetAgent(int x, int y)
        {
            tiles[x][y].Agent = null;
        }

        /// <summary>
        /// Rotates the six directions so that up equals baseDirection and the others keep their
        /// clockwise order around it. For baseDirection RightUp, rUp is RightDown, down is LeftDown
        /// and lUp is Up. Callers use it to read neighbours relative to where an agent faces.
        /// </summary>
        public static void GetRelativeDirection(Direction baseDirection, out Direction up, out Direction down,
            out Direction rUp, out Direction rDown, out Direction lUp, out Direction lDown)
        {
            switch (baseDirection)
            {
                case Direction.Up:
                    up = Direction.Up;
                    rUp = Direction.RightUp;
                    rDown = Direction.RightDown;
                    down = Direction.Down;
                    lDown = Direction.LeftDown;
                    lUp = Direction.LeftUp;
                    break;
                case Direction.RightUp:
                    up = Direction.RightUp;
                    rUp = Direction.RightDown;
                    rDown = Direction.Down;
                    down = Direction.LeftDown;
                    lDown = Direction.LeftUp;
                    lUp = Direction.Up;
                    break;
                case Direction.RightDown:
                    up = Direction.RightDown;
                    rUp = Direction.Down;
                    rDown = Direction.LeftDown;
                    down = Direction.LeftUp;
                    lDown = Direction.Up;
                    lUp = Direction.RightUp;
                    break;
                case Direction.Down:
                    up = Direction.Down;
                    rUp = Direction.LeftDown;
                    rDown = Direction.LeftUp;
                    down = Direction.Up;
                    lDown = Direction.RightUp;
                    lUp = Direction.RightDown;
                    break;
                case Direction.LeftDown:
                    up = Direction.LeftDown;
                    rUp = Direction.LeftUp;
                    rDown = Direction.Up;
                    down = Direction.RightUp;
                    lDown = Direction.RightDown;
                    lUp = Direction.Down;
                    break;
                // The default branch covers LeftUp.
                default:
                    up = Direction.LeftUp;
                    rUp = Direction.Up;
                    rDown = Direction.RightUp;
                    down = Direction.RightDown;
                    lDown = Direction.Down;
                    lUp = Direction.LeftDown;
                    break;
            }
        }

        /// <summary>
        /// Returns the opposite direction; the default branch covers RightDown and gives LeftUp.
        /// </summary>
        public static Direction GetReverseDirection(Direction direction)
        {
            switch (direction)
            {
                case Direction.Down:
                    return Direction.Up;
                case Direction.Up:
                    return Direction.Down;
                case Direction.LeftDown:
                    return Direction.RightUp;
                case Direction.LeftUp:
                    return Direction.RightDown;
                case Direction.RightUp:
                    return Direction.LeftDown;
                default:
                    return Direction.LeftUp;
            }
        }

        /// <summary>
        /// Read-only view of a tile handed to agents; Type and Agent are changed through Tile or
        /// AStarMap.
        /// </summary>
        public interface ImmutableTile
        {
            ImmutableTile UpTile { get; }
            ImmutableTile DownTile { get; }
            ImmutableTile LeftUpTile { get; }
            ImmutableTile LeftDownTile { get; }
            ImmutableTile RightUpTile { get; }
            ImmutableTile RightDownTile { get; }

            int X { get; }
            int Y { get; }
            int Type { get; }
            ImmutableAStarAgent Agent { get; }

            int GetDistance(ImmutableTile targetTile);
            List<ImmutableTile> GetNeighborTiles();
            List<ImmutableTile> GetSurroundingTiles(int length);
            ImmutableTile GetTile(Direction dir);

        }

        /// <summary>
        /// Neighbours are not stored. Each property computes them from X, Y and the column parity
        /// and returns null at the edge of the grid.
        /// </summary>
        public class Tile : ImmutableTile
        {
            AStarMap map;

            /// <summary>
            /// Up and Down stay in the same column and stop only at the first and last rows.
            /// </summary>
            public ImmutableTile UpTile
            {
                get
                {
                    if (Y != 0)
                        return map.tiles[X][Y - 1];
                    else
                        return null;
                }
            }

            public ImmutableTile DownTile
            {
                get
                {
                    if (Y != map.YTiles - 1)
                        return map.tiles[X][Y + 1];
                    else
                        return null;
                }
            }

            /// <summary>
            /// Even columns sit half a tile higher than odd ones, so the diagonal neighbours of an
            /// even tile lie in rows y - 1 and y, and those of an odd tile in rows y and y + 1. For
            /// example, (2, 3) has LeftUp (1, 2), while (1, 3) has LeftUp (0, 3).
            /// </summary>
            public ImmutableTile LeftUpTile
            {
                get
                {
                    if (X == 0 || (evenTile && Y == 0))
                        return null;
                    else
                        return map.tiles[X - 1][evenTile ? Y - 1 : Y];
                }
            }

            public ImmutableTile LeftDownTile
            {
                get
                {
                    if (X == 0 || (!evenTile && Y == map.YTiles - 1))
                        return null;
                    else
                        return map.tiles[X - 1][evenTile ? Y : Y + 1];
                }
            }

            public ImmutableTile RightUpTile
            {
                get
                {
                    if (X == map.XTiles - 1 || (evenTile && Y == 0))
                        return null;
                    else
                        return map.tiles[X + 1][evenTile ? Y - 1 : Y];
                }
            }

            public ImmutableTile RightDownTile
            {
                get
                {
                    if (X == map.XTiles - 1 || (!evenTile && Y == map.YTiles - 1))
                        return null;
                    else
                        return map.tiles[X + 1][evenTile ? Y : Y + 1];
                }
            }

            /// <summary>
            /// True for columns with even X; it decides which pair of rows the diagonal neighbours
            /// use.
            /// </summary>
            bool evenTile;
            /// <summary>
            /// Vertical position in half-tile units: 2y in even columns and 2y + 1 in odd ones, so
            /// tiles of different columns can be compared on one scale.
            /// </summary>
            int halfRowY;

            public int X { get; private set; }
            public int Y { get; private set; }
            public int Type { get; set; }
            public ImmutableAStarAgent Agent { get; set; }

            public Tile(AStarMap map, int x, int y)
            {
                this.map = map;
                X = x;
                Y = y;
                evenTile = x % 2 == 0;
                halfRowY = evenTile ? 2 * y : 1 + 2 * y;
            }

            /// <summary>
            /// Counts hex steps between tiles. Each column change also moves one half row, so when
            /// dy is at most dx the column distance is enough; otherwise the remaining half rows
            /// are covered two per Up or Down step. From (0, 0) to (2, 3), dx is 2 and dy is 6,
            /// giving (2 + 6) / 2 = 4 steps: RightDown twice, then Down twice.
            /// </summary>
            public int GetDistance(ImmutableTile targetTile)
            {
                int dx = Math.Abs(X - targetTile.X);
                // The cast requires targetTile to be a Tile, because halfRowY is not part of
                // ImmutableTile.
                int dy = Math.Abs(halfRowY - ((Tile)targetTile).halfRowY);
                return (dy <= dx ? dx : (dx + dy) / 2);
            }

            /// <summary>
            /// Length 0 gives the ring at distance 1: the six neighbours in the order RightUp,
            /// RightDown, Down, LeftDown, LeftUp, Up, minus any that fall off the grid.
            /// </summary>
            public List<ImmutableTile> GetNeighborTiles()
            {
                return GetSurroundingTiles(0);
            }

            /// <summary>
            /// Returns the ring of tiles exactly length + 1 steps away, without the centre. Each of
            /// six passes walks length + 1 steps out in one direction, then length steps along that
            /// side of the ring, so away from edges the ring has 6 × (length + 1) tiles; length 1
            /// yields 12. A pass whose outward walk leaves the grid adds nothing, and a side walk
            /// stops at the first missing tile, so rings near edges are partial.
            /// </summary>
            public List<ImmutableTile> GetSurroundingTiles(int length)
            {
                var res = new List<ImmutableTile>();
                ImmutableTile ringTile = this;
                for (int i = 0; i <= length; i++)
                {
                    if (ringTile.RightUpTile == null)
                        break;
                    ringTile = ringTile.RightUpTile;
                    if (i == length)
                    {
                        res.Add(ringTile);
                        for (int j = 0; j < length; j++)
                        {
                            ringTile = ringTile.DownTile;
                            if (ringTile == null)
                                break;
                            res.Add(ringTile);
                        }
                    }
                }
                ringTile = this;
                for (int i = 0; i <= length; i++)
                {
                    if (ringTile.RightDownTile == null)
                        break;
                    ringTile = ringTile.RightDownTile;
                    if (i == length)
                    {
                        res.Add(ringTile);
                        for (int j = 0; j < length; j++)
                        {
                            ringTile = ringTile.LeftDownTile;
                            if (ringTile == null)
                                break;
                            res.Add(ringTile);
                        }
                    }
                }
                ringTile = this;
                for (int i = 0; i <= length; i++)
                {
                    if (ringTile.DownTile == null)
                        break;
                    ringTile = ringTile.DownTile;
                    if (i == length)
                    {
                        res.Add(ringTile);
                        for (int j = 0; j < length; j++)
                        {
                            ringTile = ringTile.LeftUpTile;
                            if (ringTile == null)
                                break;
                            res.Add(ringTile);
                        }
                    }
                }
                ringTile = this;
                for (int i = 0; i <= length; i++)
                {
                    if (ringTile.LeftDownTile == null)
                        break;
                    ringTile = ringTile.LeftDownTile;
                    if (i == length)
                    {
                        res.Add(ringTile);
                        for (int j = 0; j < length; j++)
                        {
                            ringTile = ringTile.UpTile;
                            if (ringTile == null)
                                break;
                            res.Add(ringTile);
                        }
                    }
                }
                ringTile = this;
                for (int i = 0; i <= length; i++)
                {
                    if (ringTile.LeftUpTile == null)
                        break;
                    ringTile = ringTile.LeftUpTile;
                    if (i == length)
                    {
                        res.Add(ringTile);
                        for (int j = 0; j < length; j++)
                        {
                            ringTile = ringTile.RightUpTile;
                            if (ringTile == null)
                                break;
                            res.Add(ringTile);
                        }
                    }
                }
                ringTile = this;
                for (int i = 0; i <= length; i++)
                {
                    if (ringTile.UpTile == null)
                        break;
                    ringTile = ringTile.UpTile;
                    if (i == length)
                    {
                        res.Add(ringTile);
                        for (int j = 0; j < length; j++)
                        {
                            ringTile = ringTile.RightDownTile;
                            if (ringTile == null)
                                break;
                            res.Add(ringTile);
                        }
                    }
                }
                return res;
            }

            /// <summary>
            /// The default branch covers LeftUp.
            /// </summary>
            public ImmutableTile GetTile(Direction dir)
            {
                switch (dir)
                {
                    case Direction.Up:
                        return UpTile;
                    case Direction.RightUp:
                        return RightUpTile;
                    case Direction.RightDown:
                        return RightDownTile;
                    case Direction.Down:
                        return DownTile;
                    case Direction.LeftDown:
                        return LeftDownTile;
                    default:
                        return LeftUpTile;
                }
            }

            /// <summary>
            /// Delegates to the typed overload; anything that is not an ImmutableTile compares
            /// unequal.
            /// </summary>
            public override bool Equals(object obj)
            {
                return Equals(obj as ImmutableTile);
            }

            /// <summary>
            /// List.Contains and the neighbour matching in AStarAgent go through this, so tiles of
            /// the same map compare by position.
            /// </summary>
            public bool Equals(ImmutableTile p)
            {
                // このオブジェクトが null かどうか
                if (p == null)
                    return false;

                // 参照比較
                if ((object)this == (object)p)
                    return true;

                // 型比較
                if (this.GetType() != p.GetType())
                    return false;

                // フィールドの値の比較
                return (this.X == p.X) && (this.Y == p.Y);
            }

            /// <summary>
            /// Packs X above Y: (2, 3) gives 131075. Tiles that are equal share X and Y and so
            /// share a hash.
            /// </summary>
            public override int GetHashCode()
            {
                return (X * 65536 + Y);
            }
        }
    }
}
