// Stand-in for Android.Views and Android.Widget (Mono.Android): views built from the app's layout XML
// that keep their text, visibility, image and focus; menus from menu XML; adapters, filters, toasts.
using System;
using System.Collections.Generic;
using System.Linq;
using Android.Content;
using Android.StandIn;

namespace Android.Views
{
    public enum ViewStates
    {
        Visible = 0,
        Invisible = 4,
        Gone = 8,
    }

    public class View : Java.Lang.Object
    {
        public int Id { get; set; }
        public Context Context { get; internal set; }
        public ViewStates Visibility { get; set; }
        public bool HasFocus { get; internal set; }
        public bool HasOnClickListeners => Click != null;
        public object WindowToken => this;

        public event EventHandler Click;
        public event EventHandler<FocusChangeEventArgs> FocusChange;
        public event EventHandler<TouchEventArgs> Touch;

        /// <summary>
        /// The views under this one that FindViewById searches (list rows are not among them).
        /// </summary>
        internal virtual IEnumerable<View> Children => Enumerable.Empty<View>();

        internal void PerformClick() => Click?.Invoke(this, EventArgs.Empty);

        internal void PerformTouch() => Touch?.Invoke(this, new TouchEventArgs());

        internal void SetFocus(bool focus)
        {
            HasFocus = focus;
            FocusChange?.Invoke(this, new FocusChangeEventArgs(focus));
        }

        public View FindViewById(int id) => Id == id ? this : Children.Select(c => c.FindViewById(id)).FirstOrDefault(v => v != null);

        public T FindViewById<T>(int id) where T : View => (T)FindViewById(id);

        public class FocusChangeEventArgs : EventArgs
        {
            public FocusChangeEventArgs(bool hasFocus)
            {
                HasFocus = hasFocus;
            }

            public bool HasFocus { get; }
        }

        public class TouchEventArgs : EventArgs
        {
            public bool Handled { get; set; }
        }
    }

    public class ViewGroup : View
    {
        private readonly List<View> views = new List<View>();

        internal override IEnumerable<View> Children => views;

        public void AddView(View child) => views.Add(child);
    }

    public class LayoutInflater
    {
        private readonly Context context;

        internal LayoutInflater(Context context)
        {
            this.context = context;
        }

        public View Inflate(int resource, ViewGroup root) => Inflate(resource, root, root != null);

        public View Inflate(int resource, ViewGroup root, bool attachToRoot)
        {
            View view = Res.Inflate(context, Res.Xml("layout", resource));
            if (attachToRoot)
            {
                root.AddView(view);
            }
            return view;
        }
    }

    public interface IMenuItem
    {
        int ItemId { get; }
        string Title { get; }
        View ActionView { get; }
    }

    public interface IMenu
    {
        IMenuItem FindItem(int id);
    }

    internal class MenuItem : IMenuItem
    {
        public int ItemId { get; set; }
        public string Title { get; set; }
        public View ActionView { get; set; }
    }

    internal class Menu : IMenu
    {
        internal readonly List<IMenuItem> Items = new List<IMenuItem>();
        internal readonly Context Context;

        internal Menu(Context context)
        {
            Context = context;
        }

        public IMenuItem FindItem(int id) => Items.FirstOrDefault(i => i.ItemId == id);
    }

    public class MenuInflater
    {
        private readonly Context context;

        internal MenuInflater(Context context)
        {
            this.context = context;
        }

        /// <summary>
        /// Adds the menu XML's items; an item's actionViewClass becomes its action view.
        /// </summary>
        public void Inflate(int menuRes, IMenu menu)
        {
            foreach (var item in Res.Xml("menu", menuRes).Elements("item"))
            {
                string actionView = Res.Attr(item, "actionViewClass");
                ((Menu)menu).Items.Add(new MenuItem
                {
                    ItemId = Res.Id(Res.Attr(item, "id")),
                    Title = Res.Attr(item, "title"),
                    ActionView = actionView == null ? null : Res.NewView(context, actionView, false),
                });
            }
        }
    }
}

namespace Android.Views.InputMethods
{
    public enum HideSoftInputFlags
    {
        None = 0,
    }

    public class InputMethodManager : Java.Lang.Object
    {
        public bool HideSoftInputFromWindow(object windowToken, HideSoftInputFlags flags) => true;
    }
}

namespace Android.Widget
{
    using Android.Views;

    public class TextView : View
    {
        public string Text { get; set; } = "";
    }

    public class EditText : TextView
    {
    }

    public class Button : TextView
    {
    }

    public class ImageView : View
    {
        internal int ImageResource;

        public void SetImageResource(int resId) => ImageResource = resId;
    }

    public class ImageButton : ImageView
    {
    }

    public class RelativeLayout : ViewGroup
    {
    }

    public class LinearLayout : ViewGroup
    {
    }

    public class TimePicker : View
    {
    }

    public class DatePicker : View
    {
    }

    /// <summary>
    /// A list that draws its rows through its adapter's GetView whenever the device looks at it.
    /// </summary>
    public class AdapterView : ViewGroup
    {
        public BaseAdapter Adapter { get; set; }

        public event EventHandler<ItemClickEventArgs> ItemClick;

        public Java.Lang.Object GetItemAtPosition(int position) => Adapter.GetItem(position);

        internal List<View> Rows() => Enumerable.Range(0, Adapter?.Count ?? 0).Select(i => Adapter.GetView(i, null, this)).ToList();

        internal void PerformItemClick(int position) => ItemClick?.Invoke(this, new ItemClickEventArgs(position));

        public class ItemClickEventArgs : EventArgs
        {
            public ItemClickEventArgs(int position)
            {
                Position = position;
            }

            public int Position { get; }
        }
    }

    public class ListView : AdapterView
    {
    }

    public class GridView : AdapterView
    {
    }

    public abstract class BaseAdapter : Java.Lang.Object
    {
        public abstract int Count { get; }
        public virtual int ViewTypeCount => 1;

        public abstract Java.Lang.Object GetItem(int position);

        public abstract long GetItemId(int position);

        public abstract View GetView(int position, View convertView, ViewGroup parent);

        public virtual int GetItemViewType(int position) => 0;

        public virtual bool AreAllItemsEnabled() => true;

        public virtual void NotifyDataSetChanged()
        {
        }
    }

    /// <summary>
    /// GetItem wraps the item so the app's Cast&lt;T&gt; can unwrap it.
    /// </summary>
    public abstract class BaseAdapter<T> : BaseAdapter
    {
        public abstract T this[int position] { get; }

        public override Java.Lang.Object GetItem(int position) => new Runtime.JavaObject(this[position]);
    }

    /// <summary>
    /// Rows of the layout resource (a TextView) showing each item's text.
    /// </summary>
    public class ArrayAdapter<T> : BaseAdapter
    {
        private readonly Context context;
        private readonly int resource;
        private readonly List<T> items = new List<T>();

        public ArrayAdapter(Context context, int resource)
        {
            this.context = context;
            this.resource = resource;
        }

        public override int Count => items.Count;

        public void Add(T item) => items.Add(item);

        public override Java.Lang.Object GetItem(int position) => new Runtime.JavaObject(items[position]);

        public override long GetItemId(int position) => position;

        public override View GetView(int position, View convertView, ViewGroup parent)
        {
            var view = (TextView)(convertView ?? new LayoutInflater(context).Inflate(resource, null));
            view.Text = items[position].ToString();
            return view;
        }
    }

    public interface IFilterable
    {
        Filter Filter { get; }
    }

    public class FilterResults : Java.Lang.Object
    {
        public Java.Lang.Object Values { get; set; }
        public int Count { get; set; }
    }

    /// <summary>
    /// InvokeFilter runs PerformFiltering, then PublishResults on the UI thread.
    /// </summary>
    public abstract class Filter : Java.Lang.Object
    {
        protected abstract FilterResults PerformFiltering(Java.Lang.ICharSequence constraint);

        protected abstract void PublishResults(Java.Lang.ICharSequence constraint, FilterResults results);

        public void InvokeFilter(string constraint)
        {
            var text = constraint == null ? null : new Java.Lang.String(constraint);
            FilterResults results = PerformFiltering(text);
            UiLoop.Instance.Run(() => PublishResults(text, results));
        }
    }

    public enum ToastLength
    {
        Short = 0,
        Long = 1,
    }

    public class Toast
    {
        private string text;

        public static Toast MakeText(Context context, string text, ToastLength duration) => new Toast { text = text };

        public void Show() => Driver.Toast(text);
    }
}
