/*
 * Checks HexMapDrawer's geometry on a 6 by 5 map with centres 15 pixels apart, against a drawing
 * that gives each tile a colour Tiles.Decode reads back. One test maps centres and off-map pixels
 * through GetHexPosition; the other steps from each centre in six directions and compares the tile
 * found with AStarMap's neighbour.
 */
using System;
using System.Drawing;
using WorkingDead;
using Xunit;

namespace HexViewer.Tests
{
    public class HexMapDrawerTests
    {
        [Fact]
        public void GetHexPositionFindsEveryTileFromItsCentreAndNothingOffTheMap()
        {
            // Radius is 15 / √3 ≈ 8.66, so Width is ceil(8.66 × 9.5) = 83 and Height is ceil(15 ×
            // 5.5) = 83.
            var drawer = new HexMapDrawer(6, 5, 15);
            var centres = Tiles.Centres(drawer);
            for (int x = 0; x < 6; x++)
            {
                for (int y = 0; y < 5; y++)
                {
                    int hx, hy;
                    Assert.True(drawer.GetHexPosition(Tiles.Round(centres[x, y]), out hx, out hy));
                    Assert.Equal(new Point(x, y), new Point(hx, hy));
                }
            }
            // Outside the picture, its empty top-left corner, and the gap above odd column 1.
            foreach (var p in new[] { new Point(-5, -5), new Point(drawer.Width + 5, 5), new Point(0, 0),
                new Point((int)Math.Round(centres[1, 0].X), 1) })
            {
                int hx, hy;
                // For (0, 0), column 0's centre is (8.66, 7.5), and √3 × 8.66 + 7.5 = 22.5 exceeds
                // √3 × 8.66 = 15, so the pixel lies beyond the slanted side.
                Assert.False(drawer.GetHexPosition(p, out hx, out hy), p.ToString());
            }
        }

        [Fact]
        public void EachTileIsDrawnBesideItsAStarMapNeighbours()
        {
            var drawer = new HexMapDrawer(6, 5, 15);
            var map = new AStarMap(6, 5);
            var centres = Tiles.Centres(drawer);
            var coded = Tiles.Coded(drawer);
            // s = 15√3 / 2 ≈ 12.99 is 1.5 × radius, the horizontal gap between adjacent columns,
            // whose centres differ in height by 7.5.
            double s = 15 * Math.Sqrt(3) / 2;
            var steps = new[] {
                Tuple.Create(AStarMap.Direction.Up, 0.0, -15.0), Tuple.Create(AStarMap.Direction.RightUp, s, -7.5),
                Tuple.Create(AStarMap.Direction.RightDown, s, 7.5), Tuple.Create(AStarMap.Direction.Down, 0.0, 15.0),
                Tuple.Create(AStarMap.Direction.LeftDown, -s, 7.5), Tuple.Create(AStarMap.Direction.LeftUp, -s, -7.5) };
            for (int x = 0; x < 6; x++)
            {
                for (int y = 0; y < 5; y++)
                {
                    foreach (var step in steps)
                    {
                        var neighbour = map.GetTile(x, y).GetTile(step.Item1);
                        var p = Tiles.Round(new PointF((float)(centres[x, y].X + step.Item2), (float)(centres[x, y].Y + step.Item3)));
                        int nx = -1, ny = -1;
                        // A step off the picture, or onto the white outline or transparent ground,
                        // decodes to no tile and must match a missing neighbour at the edge.
                        bool drawn = p.X >= 0 && p.Y >= 0 && p.X < coded.Width && p.Y < coded.Height
                            && Tiles.Decode(coded.GetPixel(p.X, p.Y), out nx, out ny);
                        Assert.Equal(neighbour != null, drawn);
                        if (drawn)
                            Assert.Equal(new Point(neighbour.X, neighbour.Y), new Point(nx, ny));
                    }
                }
            }
        }
    }
}
