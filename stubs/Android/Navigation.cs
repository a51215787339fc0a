// Stands in for the support design library's NavigationView (the drawer's menu, read from Resources/menu, and its header layout).
using System;
using System.Collections.Generic;
using System.Linq;
using Android.Content;
using Android.Views;
using Android.Widget;

namespace Android.Support.Design.Widget
{
    public class NavigationView : FrameLayout
    {
        public NavigationView(Context context) : base(context)
        {
        }

        public event EventHandler<NavigationItemSelectedEventArgs> NavigationItemSelected;

        public IMenu Menu { get; } = new Views.Menu();

        public IMenuItem CheckedItem { get; private set; }

        public void InflateMenu(int resId) => new MenuInflater().Inflate(resId, Menu);

        public View InflateHeaderView(int res) => LayoutInflation.Inflate(Context, res, this);

        public void SetCheckedItem(int id) => CheckedItem = Menu.Items.FirstOrDefault(i => i.ItemId == id);

        /// <summary>A tap on the item with this title.</summary>
        internal bool Select(string title)
        {
            var item = Menu.Items.OfType<Views.Menu>().FirstOrDefault(i => i.Title == title);
            if (item == null) return false;
            // The event always reports Handled as true, and nothing here marks the item as
            // checked. On Android, the handler's Handled value decides whether the tapped item is
            // shown as checked.
            NavigationItemSelected?.Invoke(this, new NavigationItemSelectedEventArgs(true, item));
            return true;
        }

        /// <summary>The navigation views in this view and its children.</summary>
        internal static IEnumerable<NavigationView> In(View view)
        {
            if (view is NavigationView navigation) yield return navigation;
            if (view is ViewGroup group)
                for (int i = 0; i < group.ChildCount; i++)
                    foreach (var child in In(group.GetChildAt(i)))
                        yield return child;
        }

        public class NavigationItemSelectedEventArgs : EventArgs
        {
            public NavigationItemSelectedEventArgs(bool handled, IMenuItem menuItem)
            {
                Handled = handled;
                MenuItem = menuItem;
            }

            public bool Handled { get; set; }

            public IMenuItem MenuItem { get; }
        }
    }
}
