// Stands in for Android.OS, Android.Runtime, Android.Util, Android.Net, Android.Text, Android.Telephony, Android.Manifest and Java.Lang/Java.IO.
using System;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;

namespace Android.OS
{
    public class Bundle : Java.Lang.Object
    {
    }

    public enum BuildVersionCodes { M = 23, N = 24 }

    public static class Build
    {
        public static class VERSION
        {
            /// <summary>
            /// Always API 24 (N) in this stub, whereas on a device SdkInt reports the device's own
            /// API level, so any check against M or N sees N here.
            /// </summary>
            public static BuildVersionCodes SdkInt => BuildVersionCodes.N;
        }
    }

    /// <summary>External storage lives in $HOME/sdcard.</summary>
    public static class Environment
    {
        public const string DirectoryDownloads = "Download";

        /// <summary>
        /// Builds the path from the user's Personal folder plus sdcard and the type, whereas on
        /// Android the directory lies on the device's shared external storage.
        /// </summary>
        public static Java.IO.File GetExternalStoragePublicDirectory(string type) =>
            new Java.IO.File(Path.Combine(System.Environment.GetFolderPath(System.Environment.SpecialFolder.Personal), "sdcard", type));
    }
}

namespace Android.Runtime
{
    public enum JniHandleOwnership { DoNotTransfer }

    [AttributeUsage(AttributeTargets.Class | AttributeTargets.Interface | AttributeTargets.Method)]
    public class RegisterAttribute : Attribute
    {
        public RegisterAttribute(string name)
        {
        }
    }

    public static class ResourceIdManager
    {
        public static void UpdateIdValues()
        {
        }
    }
}

namespace Android.Annotation
{
    public class TargetApiAttribute : Attribute
    {
        public int Value { get; set; }
    }
}

namespace Android
{
    public static class Manifest
    {
        public static class Permission
        {
            public const string WriteExternalStorage = "android.permission.WRITE_EXTERNAL_STORAGE";
        }
    }
}

namespace Android.Util
{
    public interface IAttributeSet
    {
    }

    public class DisplayMetrics : Java.Lang.Object
    {
        public int WidthPixels { get; set; }

        public int HeightPixels { get; set; }
    }
}

namespace Android.Net
{
    public class Uri : Java.Lang.Object
    {
        private readonly string text;

        private Uri(string text) => this.text = text;

        public static Uri Parse(string uriString) => new Uri(uriString);

        public string LastPathSegment
        {
            get
            {
                var path = System.Uri.TryCreate(text, UriKind.Absolute, out var uri) ? uri.AbsolutePath : text.Split('?', '#')[0];
                var last = path.Split(new[] { '/' }, StringSplitOptions.RemoveEmptyEntries).LastOrDefault();
                return last == null ? null : System.Uri.UnescapeDataString(last);
            }
        }

        public override string ToString() => text;
    }
}

namespace Android.Text
{
    public interface IInputFilter
    {
        string Filter(string text);
    }

    public class InputFilterLengthFilter : Java.Lang.Object, IInputFilter
    {
        private readonly int max;

        public InputFilterLengthFilter(int max) => this.max = max;

        public string Filter(string text) => text != null && text.Length > max ? text.Substring(0, max) : text;
    }
}

namespace Android.Telephony
{
    public static class PhoneNumberUtils
    {
        /// <summary>Groups a national number's digits in pairs (French style) for FR; other countries keep the number as typed.</summary>
        public static string FormatNumber(string number, string defaultCountryIso)
        {
            // Only FR numbers are regrouped here, whereas Android's FormatNumber formats numbers
            // for many countries, so for any other ISO code this stub returns the input unchanged.
            if (number == null || !string.Equals(defaultCountryIso, "FR", StringComparison.OrdinalIgnoreCase)) return number;
            var digits = Regex.Replace(number, @"\D", "");
            if (digits.Length == 9) digits = "0" + digits;
            return digits.Length == 10 ? Regex.Replace(digits, @"(\d\d)(?!$)", "$1 ") : number;
        }
    }
}

namespace Java.Lang
{
    public class Object
    {
        internal object Value;

        public static implicit operator Object(int value) => new Object { Value = value };

        public override string ToString() => Value?.ToString() ?? base.ToString();
    }

    public class IllegalStateException : System.Exception
    {
        public IllegalStateException(string message) : base(message)
        {
        }
    }

    public static class Math
    {
        public static float Abs(float a) => System.Math.Abs(a);
    }
}

namespace Java.IO
{
    public class File : Java.Lang.Object
    {
        public File(string path) => AbsolutePath = path;

        public string AbsolutePath { get; }

        public string Name => Path.GetFileName(AbsolutePath);
    }
}
