using System;
using System.Drawing;

namespace HexViewer
{
    /// <summary>
    /// Draws a map of flat-topped hexagons laid out as WorkingDead's AStarMap: columns x, rows y
    /// going down, odd columns half a tile lower, so that the six tiles drawn round a tile are its
    /// AStarMap neighbours.
    /// </summary>
    public class HexMapDrawer
    {
        public int XNumber { get; private set; }
        public int YNumber { get; private set; }
        /// <summary>
        /// Pixel size that holds the whole map.
        /// </summary>
        public int Width { get; private set; }
        public int Height { get; private set; }
        public Pen PathPen { get; set; } = Pens.Black;

        /// <summary>
        /// Distance between the centres of two neighbouring tiles.
        /// </summary>
        int tileSize;
        Brush[,] brushes;
        /// <summary>
        /// Distance from a tile's centre to its corners, which is also the length of a side.
        /// </summary>
        float radius;

        public HexMapDrawer(int xNumber, int yNumber, int tileSize)
        {
            XNumber = xNumber;
            YNumber = yNumber;
            this.tileSize = tileSize;
            brushes = new Brush[xNumber, yNumber];
            radius = (float)(tileSize / Math.Sqrt(3));
            Width = (int)Math.Ceiling(radius * (1.5 * (xNumber - 1) + 2));
            Height = (int)Math.Ceiling(tileSize * (yNumber + (xNumber > 1 ? 0.5 : 0)));
        }

        public void SetBrush(int x, int y, Brush brush)
        {
            brushes[x, y] = brush;
        }

        PointF getCenter(int x, int y)
        {
            return new PointF(radius * (1 + 1.5f * x), tileSize * (y + (x % 2 == 0 ? 0.5f : 1f)));
        }

        PointF[] getCorners(int x, int y)
        {
            var c = getCenter(x, y);
            float h = tileSize / 2f;
            return new[] {
                new PointF(c.X - radius, c.Y), new PointF(c.X - radius / 2, c.Y - h), new PointF(c.X + radius / 2, c.Y - h),
                new PointF(c.X + radius, c.Y), new PointF(c.X + radius / 2, c.Y + h), new PointF(c.X - radius / 2, c.Y + h) };
        }

        public void DrawMap(Graphics g)
        {
            for (int x = 0; x < XNumber; x++)
            {
                for (int y = 0; y < YNumber; y++)
                {
                    var corners = getCorners(x, y);
                    g.FillPolygon(brushes[x, y], corners);
                    g.DrawPolygon(PathPen, corners);
                }
            }
        }

        /// <summary>
        /// Draws an occupant as a circle in the middle of tile (x, y).
        /// </summary>
        public void DrawCircle(Graphics g, int x, int y, Brush brush, Pen pen)
        {
            var c = getCenter(x, y);
            float r = tileSize * 0.4f;
            g.FillEllipse(brush, c.X - r, c.Y - r, 2 * r, 2 * r);
            g.DrawEllipse(pen, c.X - r, c.Y - r, 2 * r, 2 * r);
        }

        /// <summary>
        /// Finds the tile under a pixel. The nearest centre names the tile, and the pixel must lie
        /// inside that tile's hexagon; false where it lies on no tile.
        /// </summary>
        public bool GetHexPosition(Point point, out int x, out int y)
        {
            x = -1;
            y = -1;
            double best = double.MaxValue;
            int col = (int)Math.Floor(point.X / (1.5 * radius));
            int row = (int)Math.Floor((double)point.Y / tileSize);
            for (int i = col - 1; i <= col + 1; i++)
            {
                for (int j = row - 1; j <= row + 1; j++)
                {
                    if (i < 0 || j < 0 || i >= XNumber || j >= YNumber)
                        continue;
                    var c = getCenter(i, j);
                    double d = Math.Pow(point.X - c.X, 2) + Math.Pow(point.Y - c.Y, 2);
                    if (d < best)
                    {
                        best = d;
                        x = i;
                        y = j;
                    }
                }
            }
            if (x < 0)
                return false;
            var center = getCenter(x, y);
            double dx = Math.Abs(point.X - center.X), dy = Math.Abs(point.Y - center.Y);
            return dy <= tileSize / 2.0 && Math.Sqrt(3) * dx + dy <= Math.Sqrt(3) * radius;
        }
    }
}
