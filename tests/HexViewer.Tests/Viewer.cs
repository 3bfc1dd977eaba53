using System;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace HexViewer.Tests
{
    /// <summary>
    /// Form1 shown in a temporary working folder, as the program starts it there.
    /// </summary>
    sealed class Viewer : IDisposable
    {
        public const int XTiles = 8, YTiles = 6;
        /// <summary>
        /// Walls round the edge with a door at (7, 3); inside, aisle (2) at row 1 and floor of
        /// types 1 and 3.
        /// </summary>
        public static readonly int[,] Map = new int[XTiles, YTiles];

        static Viewer()
        {
            for (int x = 0; x < XTiles; x++)
                for (int y = 0; y < YTiles; y++)
                    Map[x, y] = x == 0 || y == 0 || x == XTiles - 1 || y == YTiles - 1 ? 0 : y == 1 ? 2 : x < 4 ? 1 : 3;
            Map[7, 3] = 4;
        }

        readonly string oldDirectory = Environment.CurrentDirectory;
        public string Dir { get; } = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
        public Form1 Form { get; }
        public HexMapDrawer Drawer { get { return Get<HexMapDrawer>("hxDrawer"); } }

        public Viewer()
        {
            Directory.CreateDirectory(Dir);
            WriteGrid("map.csv", (x, y) => Map[x, y]);
            Environment.CurrentDirectory = Dir;
            Form = new Form1();
            Form.Show();
        }

        /// <summary>
        /// Writes a file of the map's size in the working folder as the programs read it: a
        /// header row, then per row y a label and the value of each column x.
        /// </summary>
        public void WriteGrid(string file, Func<int, int, object> cell)
        {
            using (var sw = new StreamWriter(Path.Combine(Dir, file)))
            {
                for (int x = 0; x < XTiles; x++) sw.Write("," + (x + 1));
                sw.WriteLine();
                for (int y = 0; y < YTiles; y++)
                {
                    sw.Write(y + 1);
                    for (int x = 0; x < XTiles; x++) sw.Write("," + cell(x, y));
                    sw.WriteLine();
                }
            }
        }

        public T Get<T>(string field)
        {
            return (T)typeof(Form1).GetField(field, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(Form);
        }

        /// <summary>
        /// Runs action, then closes the first message box shown within waitMs and returns its
        /// text; null when none was shown.
        /// </summary>
        public string MessageAfter(Action action, int waitMs)
        {
            string text = null;
            var timer = new System.Windows.Forms.Timer { Interval = 50 };
            timer.Tick += (s, e) =>
            {
                foreach (var f in Application.OpenForms.Cast<Form>().ToArray())
                {
                    if (text == null && f.GetType().Name == "MessageBoxForm")
                    {
                        text = (string)f.GetType().GetField("msgbox_text", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(f);
                        timer.Stop();
                        f.BeginInvoke((MethodInvoker)f.Close);
                    }
                }
            };
            timer.Start();
            action();
            var end = DateTime.Now.AddMilliseconds(waitMs);
            while (text == null && DateTime.Now < end)
            {
                Application.DoEvents();
                Thread.Sleep(20);
            }
            timer.Stop();
            for (int i = 0; i < 10; i++)
            {
                Application.DoEvents();
                Thread.Sleep(20);
            }
            return text;
        }

        public void Dispose()
        {
            Form.Close();
            Form.Dispose();
            Environment.CurrentDirectory = oldDirectory;
            Directory.Delete(Dir, true);
        }
    }

    static class Tiles
    {
        /// <summary>
        /// The map drawn with a colour of its own for each tile, which Decode reads back.
        /// </summary>
        public static Bitmap Coded(HexMapDrawer drawer)
        {
            var coded = new Bitmap(drawer.Width, drawer.Height);
            for (int x = 0; x < drawer.XNumber; x++)
                for (int y = 0; y < drawer.YNumber; y++)
                    drawer.SetBrush(x, y, new SolidBrush(Color.FromArgb(255, 20 + 2 * x, 20 + 2 * y, 200)));
            drawer.PathPen = Pens.White;
            using (var g = Graphics.FromImage(coded))
                drawer.DrawMap(g);
            return coded;
        }

        /// <summary>
        /// The centre of every tile: the mean of the pixels of its colour in the coded drawing.
        /// </summary>
        public static PointF[,] Centres(HexMapDrawer drawer)
        {
            var sum = new PointF[drawer.XNumber, drawer.YNumber];
            var count = new int[drawer.XNumber, drawer.YNumber];
            using (var coded = Coded(drawer))
            {
                for (int px = 0; px < coded.Width; px++)
                {
                    for (int py = 0; py < coded.Height; py++)
                    {
                        int x, y;
                        if (Decode(coded.GetPixel(px, py), out x, out y))
                        {
                            sum[x, y] = new PointF(sum[x, y].X + px, sum[x, y].Y + py);
                            count[x, y]++;
                        }
                    }
                }
            }
            for (int x = 0; x < drawer.XNumber; x++)
                for (int y = 0; y < drawer.YNumber; y++)
                    sum[x, y] = new PointF(sum[x, y].X / count[x, y], sum[x, y].Y / count[x, y]);
            return sum;
        }

        public static bool Decode(Color c, out int x, out int y)
        {
            x = (c.R - 20) / 2;
            y = (c.G - 20) / 2;
            return c.A == 255 && c.B == 200 && c.R >= 20 && c.G >= 20;
        }

        public static Point Round(PointF p)
        {
            return new Point((int)Math.Round(p.X), (int)Math.Round(p.Y));
        }
    }
}
