// Stand-in for the .NET port of the Java class library (IKVM.Attributes, IKVM.Runtime,
// ikvm.internal, ikvm.lang, java.awt, javax.imageio): only the members the project calls,
// handing on to .NET and to StbImageSharp / StbImageWriteSharp for PNG. Not the real library.
using System.Reflection;
using System.Runtime.Serialization;
using S = System;

namespace IKVM.Attributes
{
    public enum Modifiers { Public = 1, Static = 8, Final = 16, Bridge = 64, Synthetic = 4096 }

    [S.AttributeUsage(S.AttributeTargets.All)]
    public sealed class EnclosingMethodAttribute : S.Attribute { public EnclosingMethodAttribute(string className, string methodName, string methodSignature) { } }
    [S.AttributeUsage(S.AttributeTargets.All)]
    public sealed class HideFromJavaAttribute : S.Attribute { }
    [S.AttributeUsage(S.AttributeTargets.All)]
    public sealed class ImplementsAttribute : S.Attribute { public ImplementsAttribute(string[] interfaces) { } }
    [S.AttributeUsage(S.AttributeTargets.All)]
    public sealed class LineNumberTableAttribute : S.Attribute
    {
        public LineNumberTableAttribute(ushort lineno) { }
        public LineNumberTableAttribute(byte[] table) { }
    }
    [S.AttributeUsage(S.AttributeTargets.All)]
    public sealed class ModifiersAttribute : S.Attribute { public ModifiersAttribute(Modifiers modifiers) { } }
    [S.AttributeUsage(S.AttributeTargets.All)]
    public sealed class SignatureAttribute : S.Attribute { public SignatureAttribute(string signature) { } }
    [S.AttributeUsage(S.AttributeTargets.All)]
    public sealed class ThrowsAttribute : S.Attribute { public ThrowsAttribute(params string[] classes) { } }
}

namespace IKVM.Runtime
{
    public static class ByteCodeHelper
    {
        public enum MapFlags { None = 0, NoRemapping = 1, Unused = 2 }

        /// <summary>Gives x as T (after mapping .NET's cast and null errors, unless NoRemapping), or null.</summary>
        public static T MapException<T>(S.Exception x, MapFlags mode) where T : S.Exception
        {
            if (mode != MapFlags.NoRemapping)
            {
                if (x is S.InvalidCastException) x = new java.lang.ClassCastException(x.Message);
                else if (x is S.NullReferenceException) x = new java.lang.NullPointerException(x.Message);
            }
            return x as T;
        }
    }
}

namespace ikvm.@internal
{
    public abstract class CallerID
    {
        protected CallerID() { }
    }

    public static class ClassLiteral<T>
    {
        public static java.lang.Class Value { get { return java.lang.Class.of(typeof(T)); } }
    }

    /// <summary>Copies an object's instance fields to and from a SerializationInfo.</summary>
    public static class Serialization
    {
        private static S.Collections.Generic.IEnumerable<FieldInfo> fields(object obj)
        {
            for (S.Type t = obj.GetType(); t != null && t != typeof(java.lang.Object); t = t.BaseType)
            {
                foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (!f.IsNotSerialized) yield return f;
                }
            }
        }

        public static void writeObject(object obj, SerializationInfo info)
        {
            foreach (FieldInfo f in fields(obj)) info.AddValue(f.Name, f.GetValue(obj));
        }

        public static void readObject(object obj, SerializationInfo info)
        {
            foreach (FieldInfo f in fields(obj)) f.SetValue(obj, info.GetValue(f.Name, typeof(object)));
        }
    }
}

namespace ikvm.lang
{
    public sealed class IterableEnumerator : S.Collections.IEnumerator
    {
        private readonly java.lang.Iterable src;
        private java.util.Iterator it;
        private object current;
        public IterableEnumerator(java.lang.Iterable src) { this.src = src; it = src.iterator(); }
        public bool MoveNext()
        {
            if (!it.hasNext()) return false;
            current = it.next();
            return true;
        }
        public void Reset() { it = src.iterator(); }
        public object Current { get { return current; } }
    }
}

namespace java.awt
{
    public class Point : java.lang.Object
    {
        public int x;
        public int y;
        public Point(int x, int y) { this.x = x; this.y = y; }
    }
}

namespace java.awt.image
{
    public interface ImageObserver { }
    public interface RenderedImage { }

    /// <summary>RGBA pixels, four bytes each.</summary>
    public class BufferedImage : java.lang.Object, RenderedImage
    {
        internal readonly int width, height;
        internal readonly byte[] rgba;
        public BufferedImage() { }
        internal BufferedImage(int width, int height, byte[] rgba) { this.width = width; this.height = height; this.rgba = rgba; }
        public virtual int getWidth(ImageObserver observer) { return width; }

        /// <summary>
        /// The pixels are copied, so later writes to the subimage never reach this image, whereas
        /// Java's getSubimage shares the parent's data array. An area outside the raster throws
        /// IllegalArgumentException here and RasterFormatException in Java.
        /// </summary>
        public virtual BufferedImage getSubimage(int x, int y, int w, int h)
        {
            if (x < 0 || y < 0 || x + w > width || y + h > height) throw new java.lang.IllegalArgumentException("subimage outside the raster");
            byte[] sub = new byte[w * h * 4];
            for (int row = 0; row < h; row++) S.Array.Copy(rgba, ((y + row) * width + x) * 4, sub, row * w * 4, w * 4);
            return new BufferedImage(w, h, sub);
        }
    }
}

namespace javax.imageio
{
    public sealed class ImageIO : java.lang.Object
    {
        /// <summary>
        /// The URL is read only as a local file path, whereas Java's ImageIO.read opens the stream
        /// of any URL.
        /// </summary>
        public static java.awt.image.BufferedImage read(java.net.URL input)
        {
            byte[] data = java.io.IOException.run(() => S.IO.File.ReadAllBytes(new S.Uri(input.toString()).LocalPath));
            StbImageSharp.ImageResult image = StbImageSharp.ImageResult.FromMemory(data, StbImageSharp.ColorComponents.RedGreenBlueAlpha);
            return new java.awt.image.BufferedImage(image.Width, image.Height, image.Data);
        }

        /// <summary>
        /// formatName is ignored: PNG is always written and true is returned, whereas Java returns
        /// false when no writer handles the format.
        /// </summary>
        public static bool write(java.awt.image.RenderedImage im, string formatName, java.io.OutputStream output)
        {
            java.awt.image.BufferedImage image = (java.awt.image.BufferedImage)im;
            S.IO.MemoryStream png = new S.IO.MemoryStream();
            new StbImageWriteSharp.ImageWriter().WritePng(image.rgba, image.width, image.height, StbImageWriteSharp.ColorComponents.RedGreenBlueAlpha, png);
            output.write(png.ToArray());
            return true;
        }
    }
}
