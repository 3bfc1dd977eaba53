/*
 * Drives Form1 through its buttons and mouse handler inside a fresh Viewer folder, then reads the
 * images and GIF it writes. Pixels are checked at tile centres that Tiles.Centres measures from
 * the form's own HexMapDrawer, so the checks follow its tile size. Viewer.MessageAfter closes
 * message boxes and returns their text, so a click that ends in a message can be awaited.
 */
using System;
using System.Drawing;
using System.IO;
using System.Reflection;
using System.Windows.Forms;
using SixLabors.ImageSharp;
using SixLabors.ImageSharp.PixelFormats;
using Xunit;
using Color = System.Drawing.Color;
using Point = System.Drawing.Point;
using PointF = System.Drawing.PointF;
using Size = System.Drawing.Size;

namespace HexViewer.Tests
{
    public class Form1Tests
    {
        /// <summary>
        /// Opens the file anew on each call, so it sees the latest drawing, and disposes the Bitmap
        /// before the next click writes the same file.
        /// </summary>
        static Color pixel(string file, PointF at)
        {
            using (var bmp = new Bitmap(file))
                return bmp.GetPixel((int)Math.Round(at.X), (int)Math.Round(at.Y));
        }

        /// <summary>
        /// True where some pixel in the 9 by 9 square round the point is opaque black, as the
        /// hatching of a wall is.
        /// </summary>
        static bool hatched(string file, PointF at)
        {
            using (var bmp = new Bitmap(file))
            {
                // Reaching 4 pixels each way finds hatch lines that miss the centre itself; the
                // point is truncated, not rounded, which shifts the square by under a pixel.
                for (int dx = -4; dx <= 4; dx++)
                    for (int dy = -4; dy <= 4; dy++)
                        if (bmp.GetPixel((int)at.X + dx, (int)at.Y + dy).ToArgb() == Color.Black.ToArgb())
                            return true;
            }
            return false;
        }

        [Fact]
        public void DrawMapShadesEachTileTypeAndDrawsOverTheBackground()
        {
            using (var v = new Viewer())
            {
                var centres = Tiles.Centres(v.Drawer);
                var file = Path.Combine(v.Dir, "backGroundWithHex.png");
                v.Get<Button>("btnDrawMap").PerformClick();

                using (var bmp = new Bitmap(file))
                    Assert.Equal(new Size(v.Drawer.Width, v.Drawer.Height), bmp.Size);
                // Expected by Viewer.Map: floor type 1 at (2, 3) transparent, aisle at (2, 1) and
                // door at (7, 3) black at alpha 50, floor type 3 at (5, 3) black at alpha 20, and
                // the wall at (3, 0) hatched.
                Assert.Equal(0, pixel(file, centres[2, 3]).A);
                Assert.Equal(Color.FromArgb(50, 0, 0, 0), pixel(file, centres[2, 1]));
                Assert.Equal(Color.FromArgb(20, 0, 0, 0), pixel(file, centres[5, 3]));
                Assert.Equal(Color.FromArgb(50, 0, 0, 0), pixel(file, centres[7, 3]));
                Assert.True(hatched(file, centres[3, 0]));
                Assert.False(hatched(file, centres[2, 3]));
                Assert.Equal(v.Drawer.Width, v.Get<PictureBox>("pictureBox1").Image.Width);

                // With a background picture the floor turns opaque, and the wall hatching must
                // still lie over it.
                File.Copy(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "backGround.gif"), Path.Combine(v.Dir, "backGround.gif"));
                v.Get<CheckBox>("cbxBackGround").Checked = true;
                v.Get<Button>("btnDrawMap").PerformClick();
                Assert.Equal(255, pixel(file, centres[2, 3]).A);
                Assert.True(hatched(file, centres[3, 0]));
            }
        }

        [Fact]
        public void AnimateWritesOneFramePerRouteRowWithTheOccupantsCircles()
        {
            using (var v = new Viewer())
            {
                var centres = Tiles.Centres(v.Drawer);
                v.Get<Button>("btnDrawMap").PerformClick();
                var gif = Path.Combine(v.Dir, "test.gif");

                // With no route.csv in the folder the click still ends in the End Animation
                // message, but no GIF is written.
                Assert.Equal("End Animation", v.MessageAfter(() => v.Get<Button>("btnAnimate").PerformClick(), 30000));
                Assert.False(File.Exists(gif));

                // Three rows 0.4 s apart; each gives a status, x and y per occupant, read at the
                // same zero-based indices the centres use.
                File.WriteAllLines(Path.Combine(v.Dir, "route.csv"), new[] {
                    "DateTime, Occupant-1 Status, Occupant-1 X, Occupant-1 Y, Occupant-2 Status, Occupant-2 X, Occupant-2 Y",
                    "01/01/1999 00:00:00, 1, 2, 2, 2, 5, 3",
                    "01/01/1999 00:00:00.4, 3, 2, 3, 4, 5, 3",
                    "01/01/1999 00:00:00.8, 0, 2, 3, 2, 5, 2" });
                Assert.Equal("End Animation", v.MessageAfter(() => v.Get<Button>("btnAnimate").PerformClick(), 60000));

                using (var image = SixLabors.ImageSharp.Image.Load<Rgba32>(gif))
                {
                    // One frame per row, looping forever (RepeatCount 0), each shown for 10
                    // hundredths of a second.
                    Assert.Equal(3, image.Frames.Count);
                    Assert.Equal(0, image.Metadata.GetGifMetadata().RepeatCount);
                    for (int i = 0; i < 3; i++)
                        Assert.Equal(10, image.Frames[i].Metadata.GetGifMetadata().FrameDelay);
                    Func<int, int, int, Rgba32> at = (frame, x, y) =>
                    {
                        var p = Tiles.Round(centres[x, y]);
                        return image.Frames[frame][p.X, p.Y];
                    };
                    // Colours by status as expected here: 1 blue, 2 red, 3 pink, 4 green; status 0
                    // draws nothing, so (2, 3) is transparent in frame 2.
                    Assert.Equal(new Rgba32(0, 0, 255), at(0, 2, 2));
                    Assert.Equal(new Rgba32(255, 0, 0), at(0, 5, 3));
                    Assert.Equal(new Rgba32(255, 192, 203), at(1, 2, 3));
                    Assert.Equal(new Rgba32(0, 128, 0), at(1, 5, 3));
                    // No circle carries over from the frame before: (2, 2), left by occupant 1, is
                    // transparent in frame 1.
                    Assert.Equal(0, at(1, 2, 2).A);
                    Assert.Equal(0, at(2, 2, 3).A);
                    Assert.Equal(new Rgba32(255, 0, 0), at(2, 5, 2));
                }
            }
        }

        [Fact]
        public void OccupiedShadesTilesByTheLogOfTheirRate()
        {
            using (var v = new Viewer())
            {
                var centres = Tiles.Centres(v.Drawer);
                var rates = new double[Viewer.XTiles, Viewer.YTiles];
                // Shade follows log10 of the rate between the smallest and largest non-zero rates:
                // -3 lies halfway from -4 to -2, so (3, 2) gets about 255 / 2 = 127.5 alpha, and
                // 126 to 128 allows for rounding.
                rates[2, 2] = 0.0001;
                rates[3, 2] = 0.001;
                rates[4, 2] = 0.01;
                v.WriteGrid("occupiedRate.csv", (x, y) => rates[x, y]);
                v.Get<Button>("btnOccupied").PerformClick();

                var file = Path.Combine(v.Dir, "occupantRate.png");
                Assert.Equal(0, pixel(file, centres[2, 2]).A);
                Assert.InRange(pixel(file, centres[3, 2]).A, 126, 128);
                Assert.Equal(Color.Black.ToArgb(), pixel(file, centres[4, 2]).ToArgb());
                // A zero rate stays transparent, and the wall at (0, 2) is hatched.
                Assert.Equal(0, pixel(file, centres[5, 2]).A);
                Assert.True(hatched(file, centres[0, 2]));

                // Where every rate is the same there is no range, and those tiles are drawn as the
                // largest.
                v.WriteGrid("occupiedRate.csv", (x, y) => x == 2 && y == 2 || x == 4 && y == 3 ? 0.01 : 0);
                v.Get<Button>("btnOccupied").PerformClick();
                Assert.InRange(pixel(file, centres[2, 2]).A, 254, 255);
                Assert.InRange(pixel(file, centres[4, 3]).A, 254, 255);
                Assert.Equal(0, pixel(file, centres[3, 2]).A);
            }
        }

        [Fact]
        public void ClickOnATileShowsItsCoordinatesFromOne()
        {
            using (var v = new Viewer())
            {
                var centres = Tiles.Centres(v.Drawer);
                var box = v.Get<PictureBox>("pictureBox1");
                // OnMouseClick is protected, so reflection calls it to raise the picture box's
                // MouseClick as a left click would.
                var onMouseClick = typeof(Control).GetMethod("OnMouseClick", BindingFlags.NonPublic | BindingFlags.Instance);
                Func<Point, string> click = p => v.MessageAfter(
                    () => onMouseClick.Invoke(box, new object[] { new MouseEventArgs(MouseButtons.Left, 1, p.X, p.Y, 0) }), 1000);

                // The message numbers columns and rows from one; a point beyond the map shows no
                // message within the second waited, so the text is null.
                Assert.Equal("4,3", click(Tiles.Round(centres[3, 2])));
                Assert.Equal("6,1", click(Tiles.Round(centres[5, 0])));
                Assert.Null(click(new Point(v.Drawer.Width + 20, v.Drawer.Height + 20)));
            }
        }
    }
}
