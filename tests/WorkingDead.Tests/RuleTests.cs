/*
 * Exercises WorkingDead's A* routing, hex rings and distances, zone lighting and an occupant's
 * outing, each on a small map built in the test. Time is advanced by Move or MoveAgents, and
 * expected values come from counting those calls.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Xunit;

namespace WorkingDead.Tests
{
    public class RouteTests
    {
        /// <summary>
        /// A 7 by 7 map of type 1 with a wall (type 0) down column 3 from row 0 to lastWallRow.
        /// The base AStarAgent costs a tile by its type, so type 0 cannot be walked.
        /// </summary>
        static AStarMap wallMap(int lastWallRow)
        {
            var map = new AStarMap(7, 7);
            for (int x = 0; x < 7; x++)
                for (int y = 0; y < 7; y++)
                    map.SetTileType(x, y, x == 3 && y <= lastWallRow ? 0 : 1);
            return map;
        }

        [Fact]
        public void FindRouteGoesRoundWallsAndKnowsWhenItCannot()
        {
            var map = wallMap(5);
            var agent = new AStarAgent(map);
            agent.SetPosition(1, 1);
            // The wall leaves only (3, 6) open in column 3, so any route from (1, 1) to (5, 1)
            // must pass it.
            Assert.True(agent.FindRoute(map.GetTile(5, 1)));
            Assert.False(agent.Reached);
            var visited = new List<AStarMap.ImmutableTile>();
            // Move returns true once the goal is reached; the 100-step cap ends the loop if it
            // never is.
            for (int i = 0; i < 100 && !agent.Move(map.TileSize); i++)
                visited.Add(agent.CurrentTile);
            visited.Add(agent.CurrentTile);
            Assert.Equal(map.GetTile(5, 1), agent.CurrentTile);
            Assert.All(visited, t => Assert.NotEqual(0, t.Type));
            Assert.Contains(map.GetTile(3, 6), visited);

            // Standing on the goal: true, with nothing left to walk.
            Assert.True(agent.FindRoute(map.GetTile(5, 1)));
            Assert.True(agent.Reached);

            // With the wall down to row 6 column 3 is shut; FindRoute fails, and Move then reports
            // true without leaving (1, 1).
            var closed = wallMap(6);
            var shut = new AStarAgent(closed);
            shut.SetPosition(1, 1);
            Assert.False(shut.FindRoute(closed.GetTile(5, 1)));
            Assert.True(shut.Move(1));
            Assert.Equal(closed.GetTile(1, 1), shut.CurrentTile);
        }

        [Fact]
        public void MoveWalksOneTilePerTileSizeAndWaitsForAnOccupiedTile()
        {
            var map = wallMap(-1);
            var agent = new AStarAgent(map);
            // wallMap(-1) sets no wall, so the route runs straight down column 0 from row 3 to row
            // 6.
            agent.SetPosition(0, 3);
            Assert.True(agent.FindRoute(map.GetTile(0, 6)));

            // Distance adds up: after the first 0.2 the agent is still on row 3, after the second
            // on row 4.
            Assert.False(agent.Move(0.2));
            Assert.Equal(3, agent.CurrentTile.Y);
            Assert.False(agent.Move(0.2));
            Assert.Equal(4, agent.CurrentTile.Y);

            // The blocker holds (0, 5), so the agent waits on row 4 instead of stepping onto it.
            var blocker = new AStarAgent(map);
            blocker.SetPosition(0, 5);
            Assert.False(agent.Move(0.4));
            Assert.Equal(4, agent.CurrentTile.Y);

            map.RemoveAgent(blocker);
            // With the blocker removed, 0.8 covers the last two tiles and Move reports arrival.
            Assert.True(agent.Move(0.8));
            Assert.Equal(6, agent.CurrentTile.Y);
        }

        [Fact]
        public void SurroundingTilesAreARingOfSixTimesLengthPlusOne()
        {
            var map = new AStarMap(15, 15);
            // Centres in columns of both parities, which are offset by half a tile; rings reach at
            // most 4 tiles out, inside the 15 by 15 map.
            foreach (var centre in new[] { map.GetTile(7, 7), map.GetTile(6, 7) })
            {
                for (int length = 0; length < 4; length++)
                {
                    var ring = centre.GetSurroundingTiles(length);
                    Assert.Equal(6 * (length + 1), ring.Distinct().Count());
                    Assert.All(ring, t => Assert.Equal(length + 1, centre.GetDistance(t)));
                }
            }
        }
    }

    public class LightingTests
    {
        [Fact]
        public void EmptiedZoneWaitsThenFadesThenHoldsTheMinimum()
        {
            var map = new AStarMap(105, 36);
            map.Now = new DateTime(1999, 1, 1);
            var agent = new AStarAgent(map);
            agent.SetPosition(5, 5);
            var lighting = new LightingController(map, LightingController.Grid.grd64, 0)
            {
                WaitingTime = 100,
                FadeoutTime = 200,
                MinimumLightingRate = 0.2,
            };
            lighting.Update();
            Assert.Equal(1, lighting.GetPower(0, 0));
            Assert.Equal(0.2, lighting.GetPower(1, 0));

            // Into zone (1, 0): zone (0, 0) is empty from this step on.
            agent.SetPosition(25, 5);
            var powers = new List<double>();
            // Each pass is one unit of time: power holds at 1 through WaitingTime, then fades; at
            // step 200, halfway through FadeoutTime, it is 1 − 0.8 × 0.5 = 0.6, and from 300 it
            // holds 0.2.
            for (int step = 0; step <= 400; step++)
            {
                lighting.Update();
                powers.Add(lighting.GetPower(0, 0));
                map.MoveAgents(1);
            }
            Assert.Equal(1, powers[99]);
            Assert.Equal(0.6, powers[200], 6);
            Assert.Equal(0.2, powers[300], 6);
            Assert.Equal(0.2, powers[400]);
            Assert.Equal(1, lighting.GetPower(1, 0));
        }
    }

    public class OccupantTests
    {
        [Fact]
        public void DueOutingWalksToADoorLeavesAndComesBack()
        {
            var map = new AStarMap(8, 8);
            for (int x = 0; x < 8; x++)
                for (int y = 0; y < 8; y++)
                    map.SetTileType(x, y, x == 0 || y == 0 || x == 7 || y == 7 ? 0 : 1);
            map.SetTileType(7, 4, 4);
            map.Now = new DateTime(1999, 1, 1);
            var occupant = new OfficeOccupant(map, map.GetTile(2, 2), AStarMap.Direction.Up, 1);
            occupant.SetPosition(2, 2);
            occupant.Doors.Add(map.GetTile(7, 4));
            // An outing time one second before Now makes the outing due at the first Update.
            occupant.OutgoingList.Add(map.Now.AddSeconds(-1));

            for (int i = 0; i < 100 && occupant.Status != OfficeOccupant.State.Outgoing; i++)
            {
                map.MoveAgents(0.4);
                occupant.Update();
            }
            Assert.Equal(OfficeOccupant.State.Outgoing, occupant.Status);
            Assert.Equal(map.GetTile(7, 4), occupant.CurrentTile);
            // While out, the occupant is off the map: not in Agents and not on the door tile.
            Assert.Empty(map.Agents);
            Assert.Null(map.GetTile(7, 4).Agent);

            var back = map.Now.AddMinutes(5);
            // Five simulated minutes later it is back on the map at the door, with no status.
            while (map.Now <= back)
            {
                map.MoveAgents(0.4);
                occupant.Update();
            }
            Assert.Equal(OfficeOccupant.State.None, occupant.Status);
            Assert.Single(map.Agents);
            Assert.Equal(map.GetTile(7, 4), occupant.CurrentTile);
        }
    }
}
