// Stand-in for Mono.Android's picture surface: bitmaps (keeping the picture file's bytes and
// size), colours and filters, MediaStore and ExifInterface (which answers "no rotation").
using System;
using System.Buffers.Binary;
using System.IO;
using Android.Content;
using Android.Graphics.Drawables;

namespace Android.Graphics
{
    public class Bitmap : Java.Lang.Object
    {
        private readonly byte[] bytes;

        public Bitmap(byte[] bytes, int width, int height)
        {
            this.bytes = bytes;
            Width = width;
            Height = height;
        }

        public enum CompressFormat
        {
            Jpeg
        }

        public int Width { get; }
        public int Height { get; }

        public static Bitmap CreateBitmap(Bitmap source, int x, int y, int width, int height, Matrix m, bool filter)
        {
            // Android crops the source to the given rectangle and applies the matrix; this stub
            // keeps the source's bytes unchanged and only takes the new width and height.
            return new Bitmap(source.bytes, width, height);
        }

        /// <summary>
        /// Writes the picture's bytes as they are.
        /// </summary>
        public bool Compress(CompressFormat format, int quality, Stream stream)
        {
            // Format and quality are ignored here, whereas Android re-encodes the pixels in the
            // given format.
            stream.Write(bytes, 0, bytes.Length);
            return true;
        }

        public void Recycle()
        {
        }
    }

    public static class BitmapFactory
    {
        public static Bitmap DecodeResource(Android.Content.Res.Resources res, int id)
        {
            // Android decodes the resource's image; here every resource gives an empty 0 by 0
            // bitmap.
            return new Bitmap(Array.Empty<byte>(), 0, 0);
        }

        /// <summary>
        /// Keeps the bytes; width and height come from a PNG or JPEG header, else 0.
        /// </summary>
        public static Bitmap DecodeStream(Stream stream)
        {
            var memory = new MemoryStream();
            stream.CopyTo(memory);
            byte[] b = memory.ToArray();

            if (b.Length > 24 && b[0] == 0x89 && b[1] == 'P')
            {
                return new Bitmap(b, BinaryPrimitives.ReadInt32BigEndian(b.AsSpan(16)), BinaryPrimitives.ReadInt32BigEndian(b.AsSpan(20)));
            }

            for (int i = 2; i + 8 < b.Length && b[i] == 0xFF; i += 2 + (b[i + 2] << 8 | b[i + 3]))
            {
                if (b[i + 1] == 0xC0 || b[i + 1] == 0xC2)
                {
                    return new Bitmap(b, b[i + 7] << 8 | b[i + 8], b[i + 5] << 8 | b[i + 6]);
                }
            }

            return new Bitmap(b, 0, 0);
        }
    }

    public class Matrix : Java.Lang.Object
    {
        public bool PreRotate(float degrees)
        {
            // Android adds the rotation to the matrix; this one keeps nothing.
            return true;
        }
    }

    public struct Color
    {
        public Color(int r, int g, int b) : this(r, g, b, 255)
        {
        }

        public Color(int r, int g, int b, int a)
        {
            R = (byte)r;
            G = (byte)g;
            B = (byte)b;
            A = (byte)a;
        }

        public byte R { get; }
        public byte G { get; }
        public byte B { get; }
        public byte A { get; }
    }

    public class ColorFilter : Java.Lang.Object
    {
    }

    public class PorterDuffColorFilter : ColorFilter
    {
        public PorterDuffColorFilter(Color color, PorterDuff.Mode mode)
        {
            Color = color;
            Mode = mode;
        }

        public Color Color { get; }
        public PorterDuff.Mode Mode { get; }
    }

    public static class PorterDuff
    {
        public enum Mode
        {
            Multiply,
            DstAtop
        }
    }
}

namespace Android.Graphics.Drawables
{
    public class Drawable : Java.Lang.Object
    {
        public ColorFilter ColorFilter { get; private set; }

        public void SetColorFilter(ColorFilter colorFilter)
        {
            ColorFilter = colorFilter;
        }

        public void SetColorFilter(Color color, PorterDuff.Mode mode)
        {
            ColorFilter = new PorterDuffColorFilter(color, mode);
        }
    }
}

namespace Android.Media
{
    public enum Orientation
    {
        Normal = 1,
        Rotate180 = 3,
        Rotate90 = 6,
        Rotate270 = 8
    }

    public class ExifInterface : Java.Lang.Object
    {
        public const string TagOrientation = "Orientation";

        public ExifInterface(string filename)
        {
        }

        public int GetAttributeInt(string tag, int defaultValue)
        {
            // Android reads the tag from the file; this always gives the default.
            return defaultValue;
        }
    }

    public enum RingtoneType
    {
        Notification = 2
    }

    public static class RingtoneManager
    {
        public static Android.Net.Uri GetDefaultUri(RingtoneType type)
        {
            return Android.Net.Uri.Parse("content://settings/system/notification_sound");
        }
    }
}

namespace Android.Provider
{
    public static class MediaStore
    {
        public const string ActionImageCapture = "android.media.action.IMAGE_CAPTURE";
        public const string ExtraOutput = "output";

        public static class Images
        {
            public static class Media
            {
                public static Android.Net.Uri InternalContentUri { get; } = Android.Net.Uri.Parse("content://media/internal/images/media");

                public static Android.Graphics.Bitmap GetBitmap(ContentResolver cr, Android.Net.Uri url)
                {
                    using (Stream stream = cr.OpenInputStream(url))
                    {
                        return Android.Graphics.BitmapFactory.DecodeStream(stream);
                    }
                }
            }

            public static class ImageColumns
            {
                public const string Orientation = "orientation";
            }
        }
    }
}
