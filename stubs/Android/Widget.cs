// Stands in for Android.Widget, the support widgets (Toolbar, CardView, ViewPager, Snackbar), MvvmCross's Android widgets, and layout inflation from Resources/layout/*.axml.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Windows.Input;
using System.Xml.Linq;
using Android.App;
using Android.Content;
using Android.Content.Res;
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.Runtime;
using Android.Text;
using Android.Util;
using Android.Views;
using Android.Views.InputMethods;
using Android.Widget;

namespace Android.Views
{
    /// <summary>Makes the views of a layout file: element name → view class (stand-in or app class, unknown → View/ViewGroup), android:id → Resource.Id.</summary>
    internal static class LayoutInflation
    {
        private const string AndroidNs = "http://schemas.android.com/apk/res/android";
        private static Dictionary<string, Type> types;

        internal static View Inflate(Context context, int layoutId, ViewGroup root)
        {
            var view = Create(context, Resources.Xml("layout", "layout", layoutId));
            root?.AddView(view);
            return view;
        }

        internal static string Attr(XElement e, string name) => (string)e.Attribute(XName.Get(name, AndroidNs));

        internal static int IdOf(string reference)
        {
            if (reference == null) return -1;
            var id = Resources.Constant("id", reference.Substring(reference.IndexOf('/') + 1));
            return id == 0 ? -1 : id;
        }

        private static View Create(Context context, XElement e)
        {
            if (e.Name.LocalName == "include")
            {
                var included = Create(context, Resources.Xml("layout", "layout", Resources.Constant("layout", ((string)e.Attribute("layout")).Substring(8))));
                if (Attr(e, "id") != null) included.Id = IdOf(Attr(e, "id"));
                return included;
            }
            var view = (View)Activator.CreateInstance(TypeOf(e.Name.LocalName, e.HasElements), context);
            // Only the id, visibility, enabled, text and checked attributes and the child elements
            // are read. All other attributes, such as sizes and styles, are ignored.
            view.Id = IdOf(Attr(e, "id"));
            view.Visibility = Attr(e, "visibility") == "gone" ? ViewStates.Gone : Attr(e, "visibility") == "invisible" ? ViewStates.Invisible : ViewStates.Visible;
            view.Enabled = Attr(e, "enabled") != "false";
            if (view is TextView text && Attr(e, "text") != null) text.Text = Resources.Text(Attr(e, "text"));
            if (view is CompoundButton button) button.Checked = Attr(e, "checked") == "true";
            if (view is ViewGroup group)
                foreach (var child in e.Elements()) group.AddView(Create(context, child));
            return view;
        }

        private static Type TypeOf(string name, bool hasChildren)
        {
            if (types == null)
            {
                types = new Dictionary<string, Type>();
                foreach (var t in new[] { typeof(View).Assembly, Device.AppAssembly }.Where(a => a != null).SelectMany(Device.SafeTypes)
                             .Where(t => typeof(View).IsAssignableFrom(t) && !t.IsAbstract && t.GetConstructor(new[] { typeof(Context) }) != null))
                {
                    types[t.FullName.ToLowerInvariant()] = t;
                    types.TryAdd(t.Name.ToLowerInvariant(), t);
                }
            }
            var key = name.ToLowerInvariant();
            // An unknown element becomes a plain View or ViewGroup here, where Android's inflater
            // throws.
            return types.TryGetValue(key, out var type) || types.TryGetValue(key.Substring(key.LastIndexOf('.') + 1), out type) ? type
                : hasChildren || key.EndsWith("layout") ? typeof(ViewGroup) : typeof(View);
        }
    }
}

namespace Android.Widget
{
    public enum ToastLength { Short = 0, Long = 1 }

    public class TextView : View
    {
        private string text;
        private IInputFilter[] filters = new IInputFilter[0];

        public TextView(Context context) : base(context)
        {
        }

        /// <summary>
        /// Nothing in TextView raises EditorAction. On Android, the keyboard's action key does.
        /// </summary>
        public event EventHandler<EditorActionEventArgs> EditorAction;

        public string Text
        {
            get => text;
            set => text = filters.Aggregate(value, (t, f) => f.Filter(t));
        }

        public string Error { get; private set; }

        public void SetFilters(IInputFilter[] filters) => this.filters = filters;

        /// <summary>Shows the error next to the field (printed as one line).</summary>
        public void SetError(string error, Drawable icon)
        {
            Error = error;
            if (error != null) Console.WriteLine($"[error] {error}");
        }

        public class EditorActionEventArgs : EventArgs
        {
            public EditorActionEventArgs(ImeAction actionId) => ActionId = actionId;

            public ImeAction ActionId { get; }

            public bool Handled { get; set; }
        }
    }

    public class EditText : TextView
    {
        public EditText(Context context) : base(context)
        {
        }
    }

    public class Button : TextView
    {
        public Button(Context context) : base(context)
        {
        }
    }

    public class CompoundButton : Button
    {
        private bool isChecked;

        public CompoundButton(Context context) : base(context)
        {
        }

        public bool Checked
        {
            get => isChecked;
            set
            {
                isChecked = value;
                if (value && this is RadioButton && Parent is RadioGroup group)
                    for (int i = 0; i < group.ChildCount; i++)
                        if (group.GetChildAt(i) is RadioButton other && other != this) other.isChecked = false;
            }
        }

        /// <summary>
        /// Toggle unchecks a checked RadioButton here, while Android's RadioButton stays checked.
        /// </summary>
        public void Toggle() => Checked = !Checked;
    }

    public class RadioButton : CompoundButton
    {
        public RadioButton(Context context) : base(context)
        {
        }
    }

    public class LinearLayout : ViewGroup
    {
        public LinearLayout(Context context) : base(context)
        {
        }
    }

    public class RadioGroup : LinearLayout
    {
        public RadioGroup(Context context) : base(context)
        {
        }
    }

    public class RelativeLayout : ViewGroup
    {
        public RelativeLayout(Context context) : base(context)
        {
        }
    }

    public class FrameLayout : ViewGroup
    {
        public FrameLayout(Context context) : base(context)
        {
        }
    }

    public class ImageView : View
    {
        public ImageView(Context context) : base(context)
        {
        }

        public Bitmap Bitmap { get; private set; }

        public void SetImageBitmap(Bitmap bm) => Bitmap = bm;
    }

    public class ProgressBar : View
    {
        public ProgressBar(Context context) : base(context)
        {
        }

        public Drawable IndeterminateDrawable { get; } = new Drawable();
    }

    public class Toast : Java.Lang.Object
    {
        private readonly string text;

        private Toast(string text) => this.text = text;

        /// <summary>
        /// The duration is ignored here.
        /// </summary>
        public static Toast MakeText(Context context, string text, ToastLength duration) => new Toast(text);

        public static Toast MakeText(Context context, int resId, ToastLength duration) => new Toast(context.GetString(resId));

        public void Show() => Console.WriteLine($"[toast] {text}");
    }
}

namespace Android.Support.V7.Widget
{
    public class Toolbar : ViewGroup
    {
        public Toolbar(Context context) : base(context)
        {
        }

        /// <summary>
        /// The icon is ignored here.
        /// </summary>
        public void SetNavigationIcon(int resId)
        {
        }
    }

    public class CardView : ViewGroup
    {
        public CardView(Context context) : base(context)
        {
        }
    }
}

namespace Android.Support.Design.Widget
{
    public class Snackbar : Java.Lang.Object
    {
        public const int LengthLong = 0;
        private readonly string text;

        private Snackbar(string text) => this.text = text;

        public static Snackbar Make(View view, int resId, int duration) => new Snackbar(view.Context.GetString(resId));

        public static Snackbar Make(View view, string text, int duration) => new Snackbar(text);

        public void Show() => Console.WriteLine($"[snackbar] {text}");
    }
}

namespace Android.Support.V4.View
{
    /// <summary>Shows every page of its adapter at once (nothing is drawn).</summary>
    public class ViewPager : ViewGroup
    {
        private PagerAdapter adapter;
        private readonly List<Java.Lang.Object> pages = new List<Java.Lang.Object>();
        private IPageTransformer transformer;

        public ViewPager(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer)
        {
        }

        public ViewPager(Context context) : base(context)
        {
        }

        public ViewPager(Context context, IAttributeSet attrs) : base(context)
        {
        }

        /// <summary>
        /// The limit is stored but never read by this class.
        /// </summary>
        public int OffscreenPageLimit { get; set; }

        public PagerAdapter Adapter
        {
            get => adapter;
            set
            {
                for (int i = pages.Count - 1; i >= 0; i--) adapter.DestroyItem(this, i, pages[i]);
                pages.Clear();
                adapter = value;
                for (int i = 0; i < (adapter?.Count ?? 0); i++) pages.Add(adapter.InstantiateItem(this, i));
                // Pages are transformed only once, when the adapter is set, with their child index
                // as position. A transformer set afterwards is never applied, while Android calls
                // it again on every scroll.
                for (int i = 0; i < ChildCount; i++) transformer?.TransformPage(GetChildAt(i), i);
            }
        }

        public void SetPageTransformer(bool reverseDrawingOrder, IPageTransformer transformer) => this.transformer = transformer;

        public interface IPageTransformer
        {
            void TransformPage(Views.View page, float position);
        }
    }

    public abstract class PagerAdapter : Java.Lang.Object
    {
        protected PagerAdapter()
        {
        }

        protected PagerAdapter(IntPtr javaReference, JniHandleOwnership transfer)
        {
        }

        /// <summary>
        /// Only these three members are abstract here. Android's PagerAdapter also requires
        /// IsViewFromObject to be overridden.
        /// </summary>
        public abstract int Count { get; }

        public abstract Java.Lang.Object InstantiateItem(ViewGroup container, int position);

        public abstract void DestroyItem(ViewGroup container, int position, Java.Lang.Object objectValue);
    }
}

namespace MvvmCross.Binding.Droid.Views
{
    public class MvxListView : ViewGroup
    {
        public MvxListView(Context context) : base(context)
        {
        }

        /// <summary>
        /// Nothing here executes ItemClick. MvvmCross runs it when a list item is tapped.
        /// </summary>
        public ICommand ItemClick { get; set; }
    }
}

namespace MvvmCross.Droid.Support.V7.AppCompat.Widget
{
    public class MvxAppCompatSpinner : View
    {
        public MvxAppCompatSpinner(Context context) : base(context)
        {
        }

        public int SelectedItemPosition { get; private set; }

        public void SetSelection(int position) => SelectedItemPosition = position;
    }
}
