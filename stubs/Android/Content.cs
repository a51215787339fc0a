// Stands in for Android.Content, Android.Content.PM and Android.Content.Res: contexts, the app's resources (Resource constants, Resources/values/*.xml, Resources/layout, AndroidManifest.xml).
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text.RegularExpressions;
using System.Xml.Linq;
using Android.App;
using Android.Content.PM;
using Android.Content.Res;
using Android.Util;

namespace Android.Content
{
    public abstract class Context : Java.Lang.Object
    {
        public const string DownloadService = "download";

        public Resources Resources => Resources.Instance;

        public AssetManager Assets => AssetManager.Instance;

        public PackageManager PackageManager => PackageManager.Instance;

        public string PackageName => PackageManager.Manifest?.Attribute("package")?.Value ?? Device.AppAssembly?.GetName().Name.ToLowerInvariant();

        public string GetString(int resId) => Resources.GetString(resId);

        /// <summary>
        /// Any name other than "download" gives null in this stub, while Android returns the system
        /// service that each defined name stands for.
        /// </summary>
        public Java.Lang.Object GetSystemService(string name) => name == DownloadService ? new DownloadManager() : null;
    }

    public class DialogClickEventArgs : EventArgs
    {
        public DialogClickEventArgs(int which) => Which = which;

        public int Which { get; }
    }
}

namespace Android.Content.PM
{
    public enum LaunchMode { SingleTop = 1 }

    public enum ScreenOrientation { Portrait = 1 }

    public enum Permission { Granted = 0 }

    [Flags]
    public enum PackageInfoFlags { None = 0 }

    public class PackageInfo
    {
        public string VersionName { get; internal set; }
    }

    public class PackageManager
    {
        internal static readonly PackageManager Instance = new PackageManager();
        private static XElement manifest;

        internal static XElement Manifest => manifest ?? (manifest = new[] { "Properties/AndroidManifest.xml", "AndroidManifest.xml" }
            .Select(p => Path.Combine(AppContext.BaseDirectory, p)).Where(File.Exists).Select(p => XElement.Load(p)).FirstOrDefault());

        public PackageInfo GetPackageInfo(string packageName, PackageInfoFlags flags)
        {
            var version = Manifest?.Attributes().FirstOrDefault(a => a.Name.LocalName == "versionName")?.Value;
            // The package name and flags are ignored here, so any name gets this app's version,
            // while Android looks up the named package and throws NameNotFoundException if it is
            // not installed.
            return new PackageInfo { VersionName = version ?? Device.AppAssembly?.GetName().Version?.ToString(3) };
        }
    }
}

namespace Android.Content.Res
{
    public class AssetManager
    {
        internal static readonly AssetManager Instance = new AssetManager();

        internal string PathOf(string name) => Path.Combine(AppContext.BaseDirectory, "Assets", name);
    }

    /// <summary>The app's resources: constants of its Resource class, texts of Resources/values/*.xml.</summary>
    public class Resources
    {
        internal static readonly Resources Instance = new Resources();
        private static readonly Dictionary<string, Dictionary<int, string>> Names = new Dictionary<string, Dictionary<int, string>>();
        private static readonly Dictionary<string, Type> Kinds = new Dictionary<string, Type>();
        private static Dictionary<string, XElement> values;

        public DisplayMetrics DisplayMetrics => Device.Metrics;

        public string GetString(int id) => Unescape(Value("string", id).Value);

        public string GetQuantityString(int id, int quantity, params Java.Lang.Object[] formatArgs)
        {
            var items = Value("plurals", id).Elements("item").ToList();
            // Only a quantity of 1 picks "one" and every other count picks "other", while Android
            // chooses by the locale's plural rules, which may also use zero, two, few or many.
            var item = items.FirstOrDefault(i => (string)i.Attribute("quantity") == (quantity == 1 ? "one" : "other"))
                ?? items.FirstOrDefault(i => (string)i.Attribute("quantity") == "other") ?? items.First();
            return Format(Unescape(item.Value), formatArgs.Select(a => a?.Value ?? a).ToArray());
        }

        /// <summary>
        /// The defPackage argument is ignored and name is taken as a bare field name, while Android
        /// also accepts a "package:type/entry" name.
        /// </summary>
        public int GetIdentifier(string name, string defType, string defPackage) => Constant(defType, name);

        /// <summary>The value of Resource.&lt;kind&gt;.&lt;name&gt; in the app assembly, 0 when there is none.</summary>
        internal static int Constant(string kind, string name)
        {
            var field = Kind(kind)?.GetField(name, BindingFlags.Public | BindingFlags.Static);
            return field == null ? 0 : Convert.ToInt32(field.GetValue(null));
        }

        /// <summary>The name of the Resource.&lt;kind&gt; constant holding this id.</summary>
        internal static string Name(string kind, int id)
        {
            lock (Names)
            {
                if (!Names.TryGetValue(kind, out var map))
                {
                    map = new Dictionary<int, string>();
                    foreach (var f in Kind(kind)?.GetFields(BindingFlags.Public | BindingFlags.Static).Where(f => f.FieldType == typeof(int)) ?? Enumerable.Empty<FieldInfo>())
                        map[(int)f.GetValue(null)] = f.Name;
                    Names[kind] = map;
                }
                return map.TryGetValue(id, out var name) ? name : throw new NotFoundException($"Resource ID #0x{id:x} ({kind})");
            }
        }

        /// <summary>Resolves "@string/name" to its text; other text is returned as it is.</summary>
        internal static string Text(string text)
        {
            if (text == null || !text.StartsWith("@string/")) return text;
            try { return Instance.GetString(Constant("string", text.Substring(8))); }
            catch (NotFoundException) { return null; }
        }

        /// <summary>Reads Resources/&lt;folder&gt;/&lt;name&gt;.* from the app's output folder.</summary>
        internal static XElement Xml(string folder, string kind, int id)
        {
            var name = Name(kind, id);
            var dir = Path.Combine(AppContext.BaseDirectory, "Resources", folder);
            var path = Directory.Exists(dir) ? Directory.GetFiles(dir).FirstOrDefault(p => string.Equals(Path.GetFileNameWithoutExtension(p), name, StringComparison.OrdinalIgnoreCase)) : null;
            return path != null ? XElement.Load(path) : throw new NotFoundException($"Resources/{folder}/{name}");
        }

        /// <summary>Java format (%d, %s, %1$s, %.2f) applied to these arguments.</summary>
        internal static string Format(string format, object[] args)
        {
            int next = 0;
            // Flags and width are dropped, and every conversion but f, n and % prints invariant
            // text, so padding, %x or %e differ from what Java's formatter gives.
            return Regex.Replace(format, @"%(?:(\d+)\$)?[-#+ 0,(]*\d*(?:\.(\d+))?([a-zA-Z%])", m =>
            {
                var conversion = m.Groups[3].Value;
                if (conversion == "%") return "%";
                if (conversion == "n") return "\n";
                var arg = args[m.Groups[1].Success ? int.Parse(m.Groups[1].Value) - 1 : next++];
                return conversion == "f" ? Convert.ToDouble(arg).ToString("F" + (m.Groups[2].Success ? m.Groups[2].Value : "6"), CultureInfo.InvariantCulture)
                    : Convert.ToString(arg, CultureInfo.InvariantCulture);
            });
        }

        private static Type Kind(string kind)
        {
            lock (Kinds)
            {
                if (Kinds.TryGetValue(kind, out var type) || Device.AppAssembly == null) return type;
                var nested = char.ToUpperInvariant(kind[0]) + kind.Substring(1);
                return Kinds[kind] = Device.SafeTypes(Device.AppAssembly).Where(t => t.Name == "Resource" && !t.IsNested).Select(t => t.GetNestedType(nested)).FirstOrDefault(t => t != null);
            }
        }

        private static XElement Value(string kind, int id)
        {
            var name = Name(kind, id);
            if (values == null)
            {
                var dir = Path.Combine(AppContext.BaseDirectory, "Resources", "values");
                values = (Directory.Exists(dir) ? Directory.GetFiles(dir, "*.xml") : new string[0]).SelectMany(p => XElement.Load(p).Elements())
                    .GroupBy(e => e.Name.LocalName + "/" + (string)e.Attribute("name")).ToDictionary(g => g.Key, g => g.First());
            }
            return values.TryGetValue(kind + "/" + name, out var element) ? element : throw new NotFoundException($"{kind}/{name}");
        }

        private static string Unescape(string text)
        {
            text = text.Trim();
            if (text.Length > 1 && text[0] == '"' && text[text.Length - 1] == '"') text = text.Substring(1, text.Length - 2);
            return Regex.Replace(text, @"\\(?:u([0-9a-fA-F]{4})|(.))", m => m.Groups[1].Success ? ((char)Convert.ToInt32(m.Groups[1].Value, 16)).ToString()
                : m.Groups[2].Value == "n" ? "\n" : m.Groups[2].Value == "t" ? "\t" : m.Groups[2].Value);
        }

        public class NotFoundException : Exception
        {
            public NotFoundException(string message) : base(message) { }
        }
    }
}
