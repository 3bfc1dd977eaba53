// Stand-in for the members of ImageMagick (Magick.NET) that HexViewer's Form1 calls. The real
// Magick.NET cannot run inside a Mono Windows Forms process on Linux: its native library brings
// its own GLib, which clashes with the one libgdiplus has loaded and aborts the process. This
// small library writes the animated GIF with SixLabors.ImageSharp 2.1 instead, in managed code.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using System.Runtime.InteropServices;
using SixLabors.ImageSharp;
using SixLabors.ImageSharp.Formats.Gif;
using SixLabors.ImageSharp.PixelFormats;

namespace ImageMagick
{
    /// <summary>
    /// One frame, copied from the Bitmap when it is made.
    /// </summary>
    public class MagickImage
    {
        internal Image<Rgba32> Frame { get; private set; }

        /// <summary>
        /// How long the frame is shown, in hundredths of a second.
        /// </summary>
        public int AnimationDelay { get; set; }

        public MagickImage(Bitmap bitmap)
        {
            var data = bitmap.LockBits(new System.Drawing.Rectangle(0, 0, bitmap.Width, bitmap.Height),
                ImageLockMode.ReadOnly, System.Drawing.Imaging.PixelFormat.Format32bppArgb);
            try
            {
                // Format32bppArgb lies in memory as B, G, R, A; each row is Stride bytes long.
                var bytes = new byte[bitmap.Width * 4 * bitmap.Height];
                for (int y = 0; y < bitmap.Height; y++)
                    Marshal.Copy(data.Scan0 + y * data.Stride, bytes, y * bitmap.Width * 4, bitmap.Width * 4);
                using (var bgra = SixLabors.ImageSharp.Image.LoadPixelData<Bgra32>(bytes, bitmap.Width, bitmap.Height))
                    Frame = bgra.CloneAs<Rgba32>();
            }
            finally
            {
                bitmap.UnlockBits(data);
            }
        }
    }

    /// <summary>
    /// The frames of an animation, written out as one looping GIF.
    /// </summary>
    public class MagickImageCollection : IDisposable
    {
        List<MagickImage> images = new List<MagickImage>();

        public void Add(MagickImage image)
        {
            images.Add(image);
        }

        /// <summary>
        /// ImageSharp 2.1 writes each frame whole, so there is nothing to optimize here.
        /// </summary>
        public void Optimize()
        {
        }

        public void Write(string fileName)
        {
            using (var gif = images[0].Frame.Clone())
            {
                gif.Metadata.GetGifMetadata().RepeatCount = 0;
                for (int i = 1; i < images.Count; i++)
                    gif.Frames.AddFrame(images[i].Frame.Frames.RootFrame);
                for (int i = 0; i < images.Count; i++)
                {
                    // Each frame is cleared before the next, so transparent parts of a frame do
                    // not show the one before.
                    var meta = gif.Frames[i].Metadata.GetGifMetadata();
                    meta.FrameDelay = images[i].AnimationDelay;
                    meta.DisposalMethod = GifDisposalMethod.RestoreToBackground;
                }
                gif.Save(fileName, new GifEncoder { ColorTableMode = GifColorTableMode.Local });
            }
        }

        public void Dispose()
        {
            foreach (var image in images)
                image.Frame.Dispose();
            images.Clear();
        }
    }
}
