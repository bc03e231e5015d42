// Stand-in for Mono.Android's Android.Views, Android.Graphics and Android.Widget namespaces: native views,
// keys, colours, drawables, list adapters, and the layout inflater, which reads a layout packed into the
// app's assembly (Resources/layout/NAME.xml) and creates the fragments it declares.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Xml.Linq;
using Android.App;

namespace Android.Views
{
    public class View
    {
        public string ContentDescription { get; set; }
    }

    public enum Keycode
    {
        Back = 4,
    }

    public enum KeyEventActions
    {
        Down = 0,
        Up = 1,
    }

    public class KeyEvent
    {
        public KeyEvent(KeyEventActions action, Keycode code)
        {
            Action = action;
            KeyCode = code;
        }

        public KeyEventActions Action { get; }
        public Keycode KeyCode { get; }
    }

    public static class LayoutInflater
    {
        static readonly XNamespace android = "http://schemas.android.com/apk/res/android";

        internal static void Inflate(Activity activity, int layoutResID)
        {
            var app = activity.GetType().Assembly;
            var name = ResourceName(app, "Layout", layoutResID);
            using (var xml = app.GetManifestResourceStream("Resources/layout/" + name + ".xml")
                ?? throw new InvalidOperationException("Resource ID #0x" + layoutResID.ToString("x") + " not found"))
            {
                // Only fragment elements are read and every other view in the layout is skipped,
                // while Android's inflater builds each element.
                foreach (var element in XDocument.Load(xml).Descendants("fragment"))
                {
                    var className = (string)element.Attribute("class") ?? (string)element.Attribute(android + "name");
                    var type = app.GetTypes().First(t => string.Equals(t.FullName, className, StringComparison.OrdinalIgnoreCase));
                    var idName = ((string)element.Attribute(android + "id")).Split('/').Last();
                    var id = (int)ResourceField(app, "Id", f => f.Name == idName).GetRawConstantValue();
                    ((Android.Support.V4.App.FragmentActivity)activity).SupportFragmentManager.Attach(type, id);
                }
            }
        }

        static string ResourceName(Assembly app, string kind, int id) =>
            ResourceField(app, kind, f => (int)f.GetRawConstantValue() == id).Name;

        static FieldInfo ResourceField(Assembly app, string kind, Func<FieldInfo, bool> match) =>
            app.GetTypes().Where(t => t.Name == kind && t.DeclaringType?.Name == "Resource")
                .SelectMany(t => t.GetFields(BindingFlags.Public | BindingFlags.Static)).First(f => f.IsLiteral && match(f));
    }
}

namespace Android.Graphics
{
    public struct Color
    {
        public Color(int r, int g, int b, int a = 255)
        {
            R = (byte)r;
            G = (byte)g;
            B = (byte)b;
            A = (byte)a;
        }

        public byte A { get; }
        public byte R { get; }
        public byte G { get; }
        public byte B { get; }

        public static Color Blue => new Color(0, 0, 255);

        /// <summary>Parses #RRGGBB or #AARRGGBB.</summary>
        public static Color ParseColor(string colorString)
        {
            // Colour names, which Android's parseColor accepts (red, blue and others), throw here,
            // and an empty string fails on indexing rather than with ArgumentException.
            if (colorString == null || colorString[0] != '#' || (colorString.Length != 7 && colorString.Length != 9))
                throw new ArgumentException("Unknown color");
            var v = uint.Parse(colorString.Substring(1), NumberStyles.HexNumber);
            return new Color((int)(v >> 16) & 0xff, (int)(v >> 8) & 0xff, (int)v & 0xff, colorString.Length == 7 ? 255 : (int)(v >> 24));
        }

        public int ToArgb() => A << 24 | R << 16 | G << 8 | B;

        public static implicit operator int(Color c) => c.ToArgb();
    }
}

namespace Android.Graphics.Drawables
{
    public class Drawable
    {
    }

    public class ColorDrawable : Drawable
    {
        public ColorDrawable(Android.Graphics.Color color)
        {
            Color = color;
        }

        public Android.Graphics.Color Color { get; }
    }
}

namespace Android.Widget
{
    public interface IListAdapter
    {
        int Count { get; }
        object GetItem(int position);
    }

    public class ListView : Android.Views.View
    {
    }

    public class ArrayAdapter<T> : IListAdapter
    {
        readonly IList<T> objects;

        /// <summary>
        /// The context and layout id are ignored and no row views are ever made, while Android's
        /// ArrayAdapter uses the id to build each row.
        /// </summary>
        public ArrayAdapter(Android.Content.Context context, int textViewResourceId, IList<T> objects)
        {
            this.objects = objects;
        }

        public int Count => objects.Count;

        public object GetItem(int position) => objects[position];
    }
}
