using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using System.Drawing.Drawing2D;
using System.IO;
using System.Threading;
using System.Drawing.Imaging;
using ImageMagick;

namespace HexViewer
{
    public partial class Form1 : Form
    {
        const Boolean MAKE_ANIMATION = true;

        HexMapDrawer hxDrawer;

        static int[,] mapData;


        public Form1()
        {
            InitializeComponent();

            //read map data
            using ( StreamReader sr = new StreamReader("map.csv") ) {
                // The header row is skipped; every later row is read as data.
                sr.ReadLine();
                List<string[]> lines = new List<string[]>();
                string line;
                while ( ( line = sr.ReadLine() ) != null ) {
                    lines.Add(line.Split(','));
                }

                // Column 0 of each row is a label, so the width is one less than the field count:
                // "a,1,2,3" gives 3 tiles. Every row is assumed to be as wide as the first, and
                // mapData is indexed [x, y].
                mapData = new int[lines[0].Length -1, lines.Count];
                for (int y = 0; y< lines.Count; y ++) {
                    for ( int x = 0; x < lines[0].Length - 1; x++) {
                        mapData[x, y] = int.Parse( lines[y][x+1] );
                    }
                }
                    
            }
            hxDrawer = new HexMapDrawer(mapData.GetLength(0), mapData.GetLength(1), 15);
        }

        private void btnDrawMap_Click(object sender, EventArgs e)
        {
            Bitmap drawTo = new Bitmap(hxDrawer.Width, hxDrawer.Height);
            Graphics g = Graphics.FromImage(drawTo);
            g.SmoothingMode = SmoothingMode.AntiAlias;
            if (cbxBackGround.Checked) {
                using (var bg = Image.FromFile("backGround.gif"))
                    g.DrawImage(bg, 0, 0, hxDrawer.Width, hxDrawer.Height);
            }

            hxDrawer.PathPen = Pens.Gray;
            //タイル色を指定する。
            for (int i = 0; i < mapData.GetLength(0); i ++) {
                for (int j = 0; j < mapData.GetLength(1); j ++) {
                    Brush br;
                    // Values 1 to 4 set a dark tint by alpha, with 1 left fully clear; any other
                    // value is drawn hatched.
                    switch ( mapData[i,j] ) {
                        case 1:
                            br = new SolidBrush(Color.FromArgb(0, 0, 0, 0));
                            break;
                        case 2:
                            br = new SolidBrush(Color.FromArgb(50, 0, 0, 0));
                            break;
                        case 3:
                            br = new SolidBrush(Color.FromArgb(20, 0, 0, 0));
                            break;
                        case 4:
                            br = new SolidBrush(Color.FromArgb(50, 0, 0, 0));
                            break;
                        default:
                            br = new HatchBrush(HatchStyle.WideUpwardDiagonal, Color.Black, Color.FromArgb(50, 255, 255, 255));
                            break;
                    }
                    hxDrawer.SetBrush(i, j, br);
                }
            }
            hxDrawer.DrawMap(g);

            g.Dispose();

            // The saved PNG is the base image that animate loads, so Draw Map must have run before
            // Animate.
            pictureBox1.Image = drawTo;
            // Write the image.
            drawTo.Save("backGroundWithHex.png", ImageFormat.Png);
        }

        private void btnAnimate_Click(object sender, EventArgs e)
        {
            // Runs off the UI thread so the form stays responsive; animate touches the picture box
            // only through Invoke.
            Thread th = new Thread(animate);
            th.Start();
        }

        private void animate() { 


            Image hexcode = Image.FromFile("backGroundWithHex.png");


            //gif アニメーションを作る
            if ( File.Exists("route.csv") ) { 
                using ( var imageCollection = new MagickImageCollection() )
                using ( StreamReader sr = new StreamReader("route.csv") ) {
                    String line;
                    String lastLine = "";
                    sr.ReadLine();

                    while ( ( line = sr.ReadLine() ) != null ) {
                        // A row identical to the previous one is skipped, so a frame is added only
                        // when positions change.
                        if (lastLine == line) continue;
                        else lastLine = line;
                        Bitmap canvas = new Bitmap(hxDrawer.Width, hxDrawer.Height);
                        Graphics g = Graphics.FromImage(canvas);
                        g.DrawImage(hexcode, 0, 0, hxDrawer.Width, hxDrawer.Height);

                        var xy = line.Split(',');

                        // After the label column, fields come in (kind, x, y) triples: 7 fields
                        // give 2 units, and a trailing partial triple is ignored.
                        int num = (xy.Length - 1)/3;
                        for (int i = 0; i < num; i ++) {
                            int j = 1 + 3 * i;
                            int firstparam = int.Parse(xy[j]); 
                            // Kinds 1 to 4 pick the circle colour; any other kind is not drawn.
                            if (firstparam == 1) 
                                hxDrawer.DrawCircle(g, int.Parse(xy[j + 1] ), int.Parse(xy[j + 2] ), Brushes.Blue, Pens.Black);
                            else if (firstparam == 2)
                                hxDrawer.DrawCircle(g, int.Parse(xy[j + 1]), int.Parse(xy[j + 2]), Brushes.Red, Pens.Black);
                            else if (firstparam == 3)
                                hxDrawer.DrawCircle(g, int.Parse(xy[j + 1]), int.Parse(xy[j + 2]), Brushes.Pink, Pens.Black);
                            else if (firstparam == 4)
                                hxDrawer.DrawCircle(g, int.Parse(xy[j + 1]), int.Parse(xy[j + 2]), Brushes.Green, Pens.Black);
                        }

                        g.Dispose();
                        var frame = new MagickImage(canvas);
                        // GIF delays are in hundredths of a second, so each frame lasts 0.1 s.
                        frame.AnimationDelay = 10;
                        imageCollection.Add(frame);

                        pictureBox1.Invoke((MethodInvoker)(() => {
                            var shown = pictureBox1.Image;
                            pictureBox1.Image = canvas;
                            if (shown != null) shown.Dispose();
                        }));
                        // This only paces the on-screen preview; it does not change the saved GIF
                        // timing.
                        System.Threading.Thread.Sleep(50);
                    }
                            
                    imageCollection.Optimize();
                    imageCollection.Write("test.gif");
                }
            }
            hexcode.Dispose();
            // Shown even when route.csv is absent and no GIF was written.
            MessageBox.Show("End Animation");
        }

        private void btnOccupied_Click(object sender, EventArgs e)
        {
            Bitmap drawTo = new Bitmap(hxDrawer.Width, hxDrawer.Height);
            Graphics g = Graphics.FromImage(drawTo);
            g.SmoothingMode = SmoothingMode.AntiAlias;
            if (cbxBackGround.Checked) {
                using (var bg = Image.FromFile("backGround.gif"))
                    g.DrawImage(bg, 0, 0, hxDrawer.Width, hxDrawer.Height);
            }
            bool[,] HaveData = new bool[hxDrawer.XNumber, hxDrawer.YNumber];
            double[,] OccupyRates = new double[hxDrawer.XNumber, hxDrawer.YNumber];
            double Maxrate = double.MinValue;
            double Minrate = double.MaxValue;
            using (var sr = new StreamReader("occupiedRate.csv") ) {
                sr.ReadLine();
                // Reads exactly YNumber rows after the header and skips the label column, as
                // map.csv does.
                for (int i = 0; i < hxDrawer.YNumber; i ++ ){
                    var values = sr.ReadLine().Split(',');
                    for (int j = 0; j < hxDrawer.XNumber; j ++) {
                        double v = double.Parse(values[j + 1]);
                        // Zero marks a tile with no data; only nonzero values go through the log.
                        HaveData[j, i] = !(v == 0);
                        if (HaveData[j, i] ) { 
                            OccupyRates[j, i] = Math.Log(v);
                            Maxrate = Math.Max(Maxrate, OccupyRates[j, i]);
                            Minrate = Math.Min(Minrate, OccupyRates[j, i]);
                        }
                    }
                }
            }


            // Maps the log range onto 0..255 alpha: logs of 0 and 2 give magRate 127.5, so the
            // largest rate becomes fully opaque. When every rate is the same, the range is taken
            // as 1 below it, so those tiles are drawn as the largest.
            if (Maxrate == Minrate) Minrate = Maxrate - 1;
            double magRate = 255 / (Maxrate - Minrate);
            // No-data cells are rescaled too, but their values are never used.
            for (int i = 0; i < OccupyRates.GetLength(0); i ++) {
                for (int j = 0; j < OccupyRates.GetLength(1); j ++)
                    OccupyRates[i,j] = (OccupyRates[i,j] - (Minrate) ) * (magRate );
            }

            hxDrawer.PathPen = Pens.Gray;
            //タイル色を指定する。
            for (int i = 0; i < mapData.GetLength(0); i++) {
                for (int j = 0; j < mapData.GetLength(1); j++) {
                    Brush br;

                    int rate = (int)OccupyRates[i,j];
                    switch (mapData[i, j]) {
                        case 1:
                        case 2:
                        case 3:
                        case 4:
                            // This check keeps no-data cells clear, since their rescaled value may
                            // fall outside 0..255.
                            if ( !HaveData[i,j] ) br = new SolidBrush(Color.FromArgb(0, 0, 0, 0));
                            else br = new SolidBrush(Color.FromArgb(rate, 0, 0, 0));
                            break;
                        default:
                            br = new HatchBrush(HatchStyle.WideUpwardDiagonal, Color.Black, Color.FromArgb(50, 255, 255, 255));
                            break;
                    }
                    hxDrawer.SetBrush(i, j, br);
                }
            }
            hxDrawer.DrawMap(g);

            g.Dispose();
            pictureBox1.Image = drawTo;
            drawTo.Save("occupantRate.png", ImageFormat.Png);
        }
    

        private void pictureBox1_MouseClick(object sender, MouseEventArgs e)
        {
            int x, y;
            if ( hxDrawer.GetHexPosition( e.Location, out x, out y)  ) {
                // Adds 1 to each index so the coordinates read 1-based.
                MessageBox.Show( (x + 1) + "," + (y + 1));                
            }
        }
    }
}
