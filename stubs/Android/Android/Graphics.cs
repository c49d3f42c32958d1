// Stand-in for Android.Graphics (Mono.Android): colours, bitmaps (decoded as placeholders of
// the drawable's size), typefaces and canvas.
using System;
using System.Threading.Tasks;

namespace Android.Graphics
{
    public struct Color
    {
        readonly int argb;

        Color(int argb) { this.argb = argb; }
        public Color(int r, int g, int b) : this(r, g, b, 255) { }
        public Color(int r, int g, int b, int a) { argb = (a & 255) << 24 | (r & 255) << 16 | (g & 255) << 8 | (b & 255); }

        public static explicit operator int(Color c) => c.argb;

        public override string ToString() => "#" + argb.ToString("X8");

        public static Color Black => new Color(0, 0, 0);
        public static Color White => new Color(255, 255, 255);
        public static Color Transparent => new Color(0);
        public static Color Silver => new Color(192, 192, 192);
        public static Color DarkRed => new Color(139, 0, 0);
        public static Color DarkBlue => new Color(0, 0, 139);
        public static Color Navy => new Color(0, 0, 128);
        public static Color Wheat => new Color(245, 222, 179);
    }

    public enum TypefaceStyle
    {
        Bold = 1,
    }

    public class Typeface : Java.Lang.Object
    {
        public static Typeface DefaultBold { get; } = new Typeface();
    }

    public class Bitmap : Java.Lang.Object
    {
        public Bitmap(int width, int height) { Width = width; Height = height; }
        public int Width { get; }
        public int Height { get; }
    }

    /// <summary>Decodes a drawable resource: the app's Resource.Drawable field with that id names the file
    /// Resources/drawable/NAME.png beside the program; the bitmap has that image's size (read from its
    /// PNG header), or 100x100 when the file is missing.</summary>
    public static class BitmapFactory
    {
        public class Options : Java.Lang.Object
        {
            public bool InJustDecodeBounds { get; set; }
            public int OutHeight { get; set; }
            public int OutWidth { get; set; }
            public int InSampleSize { get; set; }
        }

        static string DrawableName(int id)
        {
            foreach (var asm in AppDomain.CurrentDomain.GetAssemblies()) {
                if (asm.IsDynamic) continue;
                Type[] types;
                try { types = asm.GetTypes(); } catch (System.Reflection.ReflectionTypeLoadException e) { types = Array.FindAll(e.Types, t => t != null); }
                foreach (var t in types) {
                    if (t.Name != "Drawable" || t.DeclaringType == null || t.DeclaringType.Name != "Resource") continue;
                    foreach (var f in t.GetFields(System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.Static))
                        if (f.FieldType == typeof(int) && (int)f.GetValue(null) == id) return f.Name;
                }
            }
            return null;
        }

        static (int w, int h) ImageSize(int id)
        {
            var name = DrawableName(id);
            if (name != null) {
                var path = System.IO.Path.Combine(AppContext.BaseDirectory, "Resources", "drawable", name + ".png");
                if (System.IO.File.Exists(path)) {
                    var b = new byte[24];
                    using (var f = System.IO.File.OpenRead(path)) f.ReadExactly(b, 0, 24);
                    int w = b[16] << 24 | b[17] << 16 | b[18] << 8 | b[19];
                    int h = b[20] << 24 | b[21] << 16 | b[22] << 8 | b[23];
                    return (w, h);
                }
            }
            // A resource id with no matching field or file gives a 100 by 100 bitmap here. Android
            // throws Resources.NotFoundException for an id it does not have.
            return (100, 100);
        }

        static Bitmap DecodeResource(Android.Content.Res.Resources res, int id, Options opts)
        {
            var (w, h) = ImageSize(id);
            // In this stub any sample size above 1 divides the size as given: InSampleSize 3 on a
            // 300 by 300 image gives 100 by 100. Android rounds the sample size down to a power of
            // two, so it would use 2 and give 150 by 150.
            int sample = opts != null && opts.InSampleSize > 1 ? opts.InSampleSize : 1;
            if (opts != null) {
                opts.OutWidth = w / sample;
                opts.OutHeight = h / sample;
                if (opts.InJustDecodeBounds) return null;
            }
            return new Bitmap(w / sample, h / sample);
        }

        public static Task<Bitmap> DecodeResourceAsync(Android.Content.Res.Resources res, int id, Options opts)
            => Task.Run(() => DecodeResource(res, id, opts));

    }

    public class Canvas : Java.Lang.Object { }

    /// <summary>Only named by the app (a static import).</summary>
    public sealed class ImageDecoder : Java.Lang.Object { }
}
