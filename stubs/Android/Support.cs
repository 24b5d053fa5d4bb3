// Stand-in for the Android support libraries (v4, v7): AppCompat activities and alert dialogs, the
// toolbar and search view, fragments and the view pager that builds fragment pages.
using System;
using System.Collections.Generic;
using System.Linq;
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.OS;
using Android.StandIn;
using Android.Views;

namespace Android.Support.V4.App
{
    public class FragmentActivity : Activity
    {
        public FragmentManager SupportFragmentManager => new FragmentManager { Activity = this };
    }

    public class FragmentManager
    {
        internal FragmentActivity Activity;
    }

    public class Fragment
    {
        public Bundle Arguments { get; set; }
        public FragmentActivity Activity { get; internal set; }

        public virtual Android.Views.View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState) => null;
    }

    public abstract class FragmentPagerAdapter
    {
        internal readonly FragmentManager Manager;

        protected FragmentPagerAdapter(FragmentManager fm)
        {
            Manager = fm;
        }

        public abstract int Count { get; }

        public abstract Fragment GetItem(int position);

        public virtual Java.Lang.ICharSequence GetPageTitleFormatted(int position) => null;
    }

    public static class ActivityCompat
    {
        /// <summary>
        /// The device grants every permission; the answer comes back on the UI thread.
        /// </summary>
        public static void RequestPermissions(Activity activity, string[] permissions, int requestCode) =>
            UiLoop.Instance.Enqueue(() => activity.OnRequestPermissionsResult(requestCode, permissions, permissions.Select(p => Permission.Granted).ToArray()));
    }
}

namespace Android.Support.V4.View
{
    using Android.Support.V4.App;

    /// <summary>
    /// Shows one page at a time; a page's fragment view is built when the page is first shown.
    /// </summary>
    public class ViewPager : ViewGroup
    {
        private readonly Dictionary<int, Android.Views.View> pages = new Dictionary<int, Android.Views.View>();
        private FragmentPagerAdapter adapter;

        public FragmentPagerAdapter Adapter
        {
            get => adapter;
            set
            {
                adapter = value;
                pages.Clear();
                CurrentItem = 0;
            }
        }

        public int CurrentItem { get; private set; }

        public void SetCurrentItem(int item, bool smoothScroll) => CurrentItem = item;

        internal override IEnumerable<Android.Views.View> Children => adapter == null || adapter.Count == 0 ? Enumerable.Empty<Android.Views.View>() : new[] { Page(CurrentItem) };

        private Android.Views.View Page(int position)
        {
            if (!pages.TryGetValue(position, out Android.Views.View page))
            {
                Fragment fragment = adapter.GetItem(position);
                fragment.Activity = adapter.Manager.Activity;
                pages[position] = page = fragment.OnCreateView(fragment.Activity.LayoutInflater, this, null);
            }
            return page;
        }
    }
}

namespace Android.Support.V7.App
{
    public class AppCompatActivity : Android.Support.V4.App.FragmentActivity
    {
    }

    public class AlertDialog : Android.App.AlertDialog
    {
        public AlertDialog(Context context) : base(context)
        {
        }

        public new class Builder : Android.App.AlertDialog.Builder
        {
            public Builder(Context context) : base(context)
            {
            }
        }
    }
}

namespace Android.Support.V7.Widget
{
    using Android.Views;

    /// <summary>
    /// A toolbar with its own menu; the device's menu command raises MenuItemClick for its items.
    /// </summary>
    public class Toolbar : ViewGroup
    {
        private IMenu menu;

        public IMenu Menu => menu ??= new Menu(Context);

        public event EventHandler<MenuItemClickEventArgs> MenuItemClick;

        public void InflateMenu(int resId) => new MenuInflater(Context).Inflate(resId, Menu);

        internal void PerformMenuItemClick(IMenuItem item) => MenuItemClick?.Invoke(this, new MenuItemClickEventArgs(item));

        public class MenuItemClickEventArgs : EventArgs
        {
            public MenuItemClickEventArgs(IMenuItem item)
            {
                Item = item;
            }

            public IMenuItem Item { get; }
        }
    }

    public class SearchView : View
    {
        internal string Query = "";

        public event EventHandler<QueryTextChangeEventArgs> QueryTextChange;

        internal void SetQuery(string text)
        {
            Query = text;
            QueryTextChange?.Invoke(this, new QueryTextChangeEventArgs(text));
        }

        public class QueryTextChangeEventArgs : EventArgs
        {
            public QueryTextChangeEventArgs(string newText)
            {
                NewText = newText;
            }

            public string NewText { get; }
            public bool Handled { get; set; }
        }
    }
}
