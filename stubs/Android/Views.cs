// Stands in for Android.Views (views keep their state; nothing is drawn), Android.Views.Animations/InputMethods and Android.Graphics.
using System;
using System.Collections.Generic;
using System.Linq;
using Android.Content;
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.Runtime;
using Android.Util;
using Android.Views.Animations;

namespace Android.Views
{
    public enum ViewStates { Visible = 0, Invisible = 4, Gone = 8 }

    public enum MeasureSpecMode { Unspecified = 0, Exactly = 1 << 30 }

    [Flags]
    public enum SoftInput { AdjustResize = 16 }

    public class View : Java.Lang.Object
    {
        /// <summary>
        /// Context stays null after this constructor. On Android, the view's context comes from its
        /// Java peer.
        /// </summary>
        public View(IntPtr javaReference, JniHandleOwnership transfer)
        {
        }

        public View(Context context) => Context = context;

        /// <summary>
        /// These constructors ignore the attribute set and styles. Android applies them to the
        /// view.
        /// </summary>
        public View(Context context, IAttributeSet attrs) : this(context)
        {
        }

        public View(Context context, IAttributeSet attrs, int defStyleAttr) : this(context)
        {
        }

        public View(Context context, IAttributeSet attrs, int defStyleAttr, int defStyleRes) : this(context)
        {
        }

        /// <summary>
        /// Nothing in View raises Click. On Android, a tap does.
        /// </summary>
        public event EventHandler Click;

        public Context Context { get; }

        public int Id { get; set; } = -1;

        public ViewStates Visibility { get; set; }

        public bool Enabled { get; set; } = true;

        public bool IsFocused { get; private set; }

        public ViewGroup Parent { get; internal set; }

        public float ScaleX { get; set; } = 1;

        public float ScaleY { get; set; } = 1;

        public int MeasuredWidth { get; private set; }

        public int MeasuredHeight { get; private set; }

        public Animation Animation { get; private set; }

        public T FindViewById<T>(int id) where T : View => (T)Find(id);

        /// <summary>
        /// Always returns true and takes focus from no other view. On Android, only one view holds
        /// focus and the call can return false.
        /// </summary>
        public bool RequestFocus() => IsFocused = true;

        /// <summary>
        /// SetPadding has no effect here.
        /// </summary>
        public void SetPadding(int left, int top, int right, int bottom)
        {
        }

        public void StartAnimation(Animation animation) => Animation = animation;

        public void Measure(int widthMeasureSpec, int heightMeasureSpec) => OnMeasure(widthMeasureSpec, heightMeasureSpec);

        protected virtual void OnMeasure(int widthMeasureSpec, int heightMeasureSpec) =>
            SetMeasuredDimension(MeasureSpec.GetSize(widthMeasureSpec), MeasureSpec.GetSize(heightMeasureSpec));

        protected void SetMeasuredDimension(int measuredWidth, int measuredHeight)
        {
            MeasuredWidth = measuredWidth;
            MeasuredHeight = measuredHeight;
        }

        internal virtual View Find(int id) => Id == id ? this : null;

        public static class MeasureSpec
        {
            public static int MakeMeasureSpec(int size, MeasureSpecMode mode) => (size & 0x3FFFFFFF) | (int)mode;

            public static int GetSize(int measureSpec) => measureSpec & 0x3FFFFFFF;
        }
    }

    public class ViewGroup : View
    {
        private readonly List<View> children = new List<View>();

        public ViewGroup(Context context) : base(context)
        {
        }

        public ViewGroup(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer)
        {
        }

        public ViewGroup(Context context, IAttributeSet attrs) : base(context)
        {
        }

        public int ChildCount => children.Count;

        public bool ClipToPadding { get; private set; } = true;

        /// <summary>
        /// An index out of range throws here. Android returns null.
        /// </summary>
        public View GetChildAt(int index) => children[index];

        public void SetClipToPadding(bool clipToPadding) => ClipToPadding = clipToPadding;

        /// <summary>
        /// A child that already has a parent is moved under this group without a check. Android
        /// throws IllegalStateException.
        /// </summary>
        public void AddView(View child)
        {
            children.Add(child);
            child.Parent = this;
        }

        public void RemoveView(View child)
        {
            if (children.Remove(child)) child.Parent = null;
        }

        internal override View Find(int id) => base.Find(id) ?? children.Select(c => c.Find(id)).FirstOrDefault(v => v != null);
    }

    public class LayoutInflater : Java.Lang.Object
    {
        internal static readonly LayoutInflater Instance = new LayoutInflater();
    }

    public interface IMenuItem
    {
        int ItemId { get; }
    }

    public interface IMenu
    {
        IList<IMenuItem> Items { get; }

        IMenuItem GetItem(int index);
    }

    internal class Menu : IMenu, IMenuItem
    {
        public int ItemId { get; set; }

        public string Title { get; set; }

        public IList<IMenuItem> Items { get; } = new List<IMenuItem>();

        public IMenuItem GetItem(int index) => Items[index];
    }

    public class MenuInflater : Java.Lang.Object
    {
        /// <summary>Adds the items of Resources/menu/&lt;name&gt;.xml to the menu.</summary>
        public void Inflate(int menuRes, IMenu menu)
        {
            // Items of submenus are added flat to the given menu, and an item with no id gets -1.
            // Android puts them in their submenu and uses 0.
            foreach (var item in Content.Res.Resources.Xml("menu", "menu", menuRes).Descendants().Where(e => e.Name.LocalName == "item"))
                menu.Items.Add(new Menu { ItemId = LayoutInflation.IdOf(LayoutInflation.Attr(item, "id")), Title = Content.Res.Resources.Text(LayoutInflation.Attr(item, "title")) });
        }
    }

    public interface IWindowManager
    {
        Display DefaultDisplay { get; }
    }

    public class Display : Java.Lang.Object
    {
        public void GetMetrics(DisplayMetrics outMetrics)
        {
            outMetrics.WidthPixels = App.Device.Metrics.WidthPixels;
            outMetrics.HeightPixels = App.Device.Metrics.HeightPixels;
        }
    }

    internal class WindowManager : IWindowManager
    {
        internal static readonly WindowManager Instance = new WindowManager();

        public Display DefaultDisplay { get; } = new Display();
    }
}

namespace Android.Views.InputMethods
{
    public enum ImeAction { Done = 6 }
}

namespace Android.Views.Animations
{
    public enum Dimension { RelativeToSelf = 1 }

    public interface IInterpolator
    {
    }

    public class DecelerateInterpolator : Java.Lang.Object, IInterpolator
    {
    }

    public class Animation : Java.Lang.Object
    {
        public const int Infinite = -1;

        public long Duration { get; set; }

        public int RepeatCount { get; set; }

        public IInterpolator Interpolator { get; set; }
    }

    public class AlphaAnimation : Animation
    {
        public AlphaAnimation(float fromAlpha, float toAlpha)
        {
        }
    }

    public class ScaleAnimation : Animation
    {
        public ScaleAnimation(float fromX, float toX, float fromY, float toY, Dimension pivotXType, float pivotXValue, Dimension pivotYType, float pivotYValue)
        {
        }
    }

    public class AnimationSet : Animation
    {
        public AnimationSet(bool shareInterpolator)
        {
        }

        public void AddAnimation(Animation a)
        {
        }
    }
}

namespace Android.Graphics
{
    public struct Color
    {
        internal readonly int Argb;

        public Color(int argb) => Argb = argb;

        public static Color White => new Color(unchecked((int)0xFFFFFFFF));

        public static Color Black => new Color(unchecked((int)0xFF000000));
    }

    public class PorterDuff : Java.Lang.Object
    {
        public enum Mode { Multiply = 13 }
    }

    public class Typeface : Java.Lang.Object
    {
        public static Typeface Default { get; } = new Typeface();

        /// <summary>A font file of the app's Assets folder; fails when it is not there.</summary>
        public static Typeface CreateFromAsset(Content.Res.AssetManager mgr, string path)
        {
            var file = mgr.PathOf(path);
            return System.IO.File.Exists(file) ? new Typeface() : throw new Java.Lang.IllegalStateException("native typeface cannot be made: " + path);
        }
    }

    public class Bitmap : Java.Lang.Object
    {
        public Bitmap(int width, int height, int[] pixels)
        {
            Width = width;
            Height = height;
            Pixels = pixels;
        }

        public int Width { get; }

        public int Height { get; }

        /// <summary>ARGB, row by row.</summary>
        public int[] Pixels { get; }
    }
}

namespace Android.Graphics.Drawables
{
    public class Drawable : Java.Lang.Object
    {
        public void SetColorFilter(Color color, PorterDuff.Mode mode)
        {
        }
    }
}
