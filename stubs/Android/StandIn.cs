// Stand-in for the phone itself: its one UI thread, the app's packaged resources, and the hands and eyes
// (Driver) with which the device console and the tests work the app's screens.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Threading;
using System.Xml.Linq;
using Android.App;
using Android.Content;
using Android.Runtime;
using Android.Support.V4.View;
using Android.Support.V7.Widget;
using Android.Views;
using Android.Widget;

namespace Android.StandIn
{
    /// <summary>
    /// The UI thread: work posted from other threads (RunOnUiThread, await continuations) waits in a
    /// queue that the driver runs on its own thread; running async void handlers count as outstanding.
    /// </summary>
    internal sealed class UiLoop : SynchronizationContext
    {
        internal static readonly UiLoop Instance = new UiLoop();
        private readonly Queue<Action> queue = new Queue<Action>();
        private readonly AutoResetEvent signal = new AutoResetEvent(false);
        private int outstanding;
        private int threadId = -1;

        internal bool OnUiThread => Environment.CurrentManagedThreadId == threadId;

        public override void Post(SendOrPostCallback d, object state) => Enqueue(() => d(state));

        public override void OperationStarted() => Interlocked.Increment(ref outstanding);

        public override void OperationCompleted()
        {
            Interlocked.Decrement(ref outstanding);
            signal.Set();
        }

        public override SynchronizationContext CreateCopy() => this;

        internal void Enqueue(Action action)
        {
            lock (queue)
            {
                queue.Enqueue(action);
            }
            signal.Set();
        }

        internal void Run(Action action)
        {
            if (OnUiThread)
            {
                action();
            }
            else
            {
                Enqueue(action);
            }
        }

        internal void Clear()
        {
            lock (queue)
            {
                queue.Clear();
            }
            outstanding = 0;
        }

        /// <summary>
        /// Runs queued work on the calling thread, the UI thread meanwhile, until nothing is queued or
        /// outstanding and nothing has come for quietMs; a minute at most.
        /// </summary>
        internal void Pump(int quietMs)
        {
            SynchronizationContext previous = Current;
            SetSynchronizationContext(this);
            threadId = Environment.CurrentManagedThreadId;
            System.Diagnostics.Stopwatch quiet = System.Diagnostics.Stopwatch.StartNew(), total = System.Diagnostics.Stopwatch.StartNew();
            try
            {
                while (total.ElapsedMilliseconds < 60000)
                {
                    Action next = null;
                    lock (queue)
                    {
                        if (queue.Count > 0)
                        {
                            next = queue.Dequeue();
                        }
                    }
                    if (next != null)
                    {
                        next();
                        quiet.Restart();
                    }
                    else if (outstanding > 0 || quiet.ElapsedMilliseconds < quietMs)
                    {
                        signal.WaitOne(10);
                    }
                    else
                    {
                        return;
                    }
                }
            }
            finally
            {
                SetSynchronizationContext(previous);
            }
        }
    }

    /// <summary>
    /// The app's packaged resources: the names in the class its ResourceDesignerAttribute names, and
    /// its layout and menu XML, embedded in the app assembly as Resources/{folder}/{name}.xml. The app is
    /// the assembly of the first activity started, or else the loaded or referenced one with that attribute.
    /// </summary>
    internal static class Res
    {
        private static readonly Dictionary<string, XElement> Loaded = new Dictionary<string, XElement>();
        private static Assembly app;

        internal static Assembly App
        {
            get => app ??= AppDomain.CurrentDomain.GetAssemblies().Concat(Assembly.GetEntryAssembly().GetReferencedAssemblies().Select(Assembly.Load))
                .First(a => a.GetCustomAttribute<ResourceDesignerAttribute>() != null);
            set => app = value.GetCustomAttribute<ResourceDesignerAttribute>() != null ? value : app;
        }

        private static FieldInfo[] Fields(string kind) => App.GetType(App.GetCustomAttribute<ResourceDesignerAttribute>().FullName).GetNestedType(kind).GetFields();

        internal static string Name(string kind, int value) => Fields(kind).FirstOrDefault(f => (int)f.GetRawConstantValue() == value)?.Name;

        /// <summary>
        /// The value of a name, given bare or as a reference ("@+id/name").
        /// </summary>
        internal static int Value(string kind, string name)
        {
            name = name.Substring(name.IndexOf('/') + 1);
            return (int)(Fields(kind).FirstOrDefault(f => f.Name == name) ?? throw new ArgumentException("no " + kind + " named " + name)).GetRawConstantValue();
        }

        internal static int Id(string name) => Value("Id", name);

        internal static string Attr(XElement element, string name) => (string)element.Attributes().FirstOrDefault(a => a.Name.LocalName == name);

        internal static XElement Xml(string folder, int value)
        {
            string suffix = "." + folder + "." + Name(char.ToUpper(folder[0]) + folder.Substring(1), value) + ".xml";
            string resource = App.GetManifestResourceNames().First(r => r.EndsWith(suffix, StringComparison.Ordinal));
            lock (Loaded)
            {
                if (!Loaded.TryGetValue(resource, out XElement element))
                {
                    Loaded[resource] = element = XElement.Load(App.GetManifestResourceStream(resource));
                }
                return element;
            }
        }

        /// <summary>
        /// A view of the class a layout tag names: "TextView" (Android.Widget or Android.Views) or
        /// "android.support.v7.widget.Toolbar"; other tags give a plain view group or view.
        /// </summary>
        internal static View NewView(Context context, string tag, bool group)
        {
            string name = string.Join(".", tag.Split('.').Select(s => char.ToUpper(s[0]) + s.Substring(1)));
            System.Type type = new[] { name, "Android.Widget." + name, "Android.Views." + name }.Select(n => typeof(View).Assembly.GetType(n)).FirstOrDefault(t => t != null);
            var view = (View)Activator.CreateInstance(type ?? (group ? typeof(ViewGroup) : typeof(View)));
            view.Context = context;
            return view;
        }

        internal static View Inflate(Context context, XElement element)
        {
            View view = NewView(context, element.Name.LocalName, element.HasElements);
            string id = Attr(element, "id"), text = Attr(element, "text"), visibility = Attr(element, "visibility");
            view.Id = id == null ? 0 : Id(id);
            view.Visibility = visibility == null ? ViewStates.Visible : Enum.Parse<ViewStates>(visibility, true);
            if (view is TextView textView && text != null)
            {
                textView.Text = text;
            }
            foreach (XElement child in element.Elements())
            {
                ((ViewGroup)view).AddView(Inflate(context, child));
            }
            return view;
        }
    }

    /// <summary>
    /// Works the app as a user would. Each command runs on the caller's thread, which is the UI thread
    /// meanwhile, then runs the queued work until it is quiet. IDs are the names in the app's
    /// Resource.Id (its Resource class is the one its ResourceDesignerAttribute names).
    /// </summary>
    public static class Driver
    {
        private static readonly List<Activity> Stack = new List<Activity>();
        private static readonly List<string> Toasts = new List<string>();
        private static readonly List<string> Shown = new List<string>();
        internal static readonly List<(BroadcastReceiver Receiver, IntentFilter Filter)> Receivers = new List<(BroadcastReceiver, IntentFilter)>();
        internal static readonly List<Android.Gms.Location.LocationCallback> LocationCallbacks = new List<Android.Gms.Location.LocationCallback>();

        /// <summary>
        /// Further device commands (location, battery, ...) by name; they get the command's words.
        /// `location LAT LON` hands that fix to each callback that asked for updates, on the UI thread.
        /// </summary>
        public static Dictionary<string, Action<string[]>> Commands { get; } = new Dictionary<string, Action<string[]>>(StringComparer.OrdinalIgnoreCase)
        {
            ["location"] = w => Do(() => LocationCallbacks.ToList().ForEach(c => c.OnLocationResult(new Android.Gms.Location.LocationResult(
                new Android.Locations.Location { Latitude = double.Parse(w[0], CultureInfo.InvariantCulture), Longitude = double.Parse(w[1], CultureInfo.InvariantCulture) })))),
        };

        /// <summary>
        /// How long, in milliseconds, nothing must happen before a command counts as done.
        /// </summary>
        public static int QuietMs { get; set; } = 200;

        /// <summary>
        /// The activity on screen, or null when the app is closed.
        /// </summary>
        public static Activity Top => Stack.LastOrDefault();

        private static Activity Current => Top ?? throw new InvalidOperationException("the app is closed");

        /// <summary>
        /// Closes every screen and forgets queued work, receivers, location callbacks and toasts (a fresh device).
        /// </summary>
        public static void Reset()
        {
            UiLoop.Instance.Clear();
            Stack.Clear();
            Receivers.Clear();
            LocationCallbacks.Clear();
            Toasts.Clear();
            Shown.Clear();
        }

        /// <summary>
        /// Queued as on Android: creates the class the intent names, or shows another app's intent.
        /// </summary>
        internal static void Launch(Intent intent, Activity caller, int requestCode) => UiLoop.Instance.Enqueue(() =>
        {
            if (intent.Component == null)
            {
                Shown.Add(intent.Action + " " + intent.Data);
                return;
            }
            var activity = (Activity)Activator.CreateInstance(intent.Component);
            activity.Intent = intent;
            activity.Caller = caller;
            activity.RequestCode = requestCode;
            foreach (Activity left in Stack.Where(a => a.GetType().GetCustomAttribute<ActivityAttribute>()?.NoHistory == true).ToList())
            {
                left.Finishing = true;
                Stack.Remove(left);
            }
            Stack.Add(activity);
            activity.Create();
        });

        /// <summary>
        /// Queued: closes the activity, hands its result to the activity that started it for one,
        /// and resumes the activity that comes back on screen.
        /// </summary>
        internal static void Finish(Activity activity)
        {
            if (activity.Finishing)
            {
                return;
            }
            activity.Finishing = true;
            UiLoop.Instance.Enqueue(() =>
            {
                bool top = Top == activity;
                Stack.Remove(activity);
                if (activity.RequestCode >= 0 && Stack.Contains(activity.Caller))
                {
                    activity.Caller.DeliverResult(activity.RequestCode, activity.ResultCode, activity.ResultData);
                }
                if (top && Top != null && !Top.Finishing)
                {
                    Top.Resume();
                }
            });
        }

        internal static void Toast(string text)
        {
            lock (Toasts)
            {
                Toasts.Add(text);
            }
        }

        private static void Do(Action action, int quietMs = 0)
        {
            lock (Toasts)
            {
                Toasts.Clear();
                Shown.Clear();
            }
            UiLoop.Instance.Enqueue(action);
            UiLoop.Instance.Pump(Math.Max(quietMs, QuietMs));
        }

        /// <summary>
        /// Runs queued work until it is quiet, without doing anything.
        /// </summary>
        public static void Settle() => UiLoop.Instance.Pump(QuietMs);

        /// <summary>
        /// Starts the activity as `adb am start` would, with string extras "KEY=VALUE".
        /// </summary>
        public static void Start(System.Type activity, params string[] extras)
        {
            Res.App = activity.Assembly;
            var intent = new Intent(Application.Context, activity);
            foreach (string extra in extras)
            {
                intent.PutExtra(extra.Substring(0, extra.IndexOf('=')), extra.Substring(extra.IndexOf('=') + 1));
            }
            Do(() => Launch(intent, null, -1));
        }

        /// <summary>
        /// Starts the app's activity of that class name, or with no name its MainLauncher activity.
        /// </summary>
        public static void Start(string activity, params string[] extras) =>
            Start(Res.App.GetTypes().First(t => typeof(Activity).IsAssignableFrom(t) && (activity == null ? t.GetCustomAttribute<ActivityAttribute>()?.MainLauncher == true : t.Name == activity || t.FullName == activity)), extras);

        /// <summary>
        /// Touches and clicks a view; with a row, the view of that name in that row of a list.
        /// </summary>
        public static void Tap(string id, int row = -1) => Do(() =>
        {
            View view = Find(id, row);
            view.PerformTouch();
            view.PerformClick();
        });

        public static void Type(string id, string text) => Do(() => ((TextView)Find(id)).Text = text);

        /// <summary>
        /// Moves the focus to the view: the focused one hears it lose focus, then this one gain it.
        /// </summary>
        public static void Focus(string id) => Do(() =>
        {
            View view = Find(id), old = Current.CurrentFocus;
            Current.CurrentFocus = view;
            old?.SetFocus(false);
            view.SetFocus(true);
        });

        public static void Item(string id, int row) => Do(() =>
        {
            var list = (AdapterView)Find(id);
            if (row < 0 || row >= list.Adapter.Count)
            {
                throw new ArgumentException(id + " has no row " + row);
            }
            list.PerformItemClick(row);
        });

        /// <summary>
        /// Picks an item of the options menu, or of a toolbar's menu.
        /// </summary>
        public static void Menu(string id) => Do(() =>
        {
            int value = Res.Id(id);
            IMenuItem item = Current.OptionsMenu?.FindItem(value);
            if (item != null)
            {
                Current.OnOptionsItemSelected(item);
                return;
            }
            Toolbar toolbar = AllViews(Current.Content).OfType<Toolbar>().FirstOrDefault(t => t.Menu.FindItem(value) != null) ?? throw new ArgumentException("no menu item " + id);
            toolbar.PerformMenuItemClick(toolbar.Menu.FindItem(value));
        });

        /// <summary>
        /// Types into the screen's search box; waits out a search that starts a second after typing, and
        /// the progress dialog it shows while it loads (twenty seconds at most).
        /// </summary>
        public static void Search(string text)
        {
            Do(() => (MenuItems(Current).Select(i => i.ActionView).OfType<SearchView>().FirstOrDefault() ?? throw new ArgumentException("no search box")).SetQuery(text), 1500);
            for (int i = 0; i < 100 && Top != null && Top.Dialogs.OfType<ProgressDialog>().Any(); i++)
            {
                Settle();
            }
        }

        /// <summary>
        /// Presses a button of the open dialog: positive, negative, neutral, or the button's text.
        /// </summary>
        public static void Dialog(string button) => Do(() =>
        {
            AlertDialog dialog = Current.Dialogs.OfType<AlertDialog>().LastOrDefault(d => d.Buttons.Count > 0) ?? throw new ArgumentException("no dialog with buttons");
            var pressed = dialog.Buttons.FirstOrDefault(b => string.Equals(b.Value.Text, button, StringComparison.OrdinalIgnoreCase)
                || string.Equals(new[] { "neutral", "negative", "positive" }[b.Key + 3], button, StringComparison.OrdinalIgnoreCase));
            if (pressed.Value.Text == null)
            {
                throw new ArgumentException("no button " + button);
            }
            dialog.Dismiss();
            pressed.Value.Handler?.Invoke(dialog, new DialogClickEventArgs(pressed.Key));
        });

        /// <summary>
        /// Answers the open date picker with a date written YYYY-MM-DD.
        /// </summary>
        public static void Date(string date) => Do(() =>
        {
            DateTime day = DateTime.ParseExact(date, "yyyy-MM-dd", CultureInfo.InvariantCulture);
            DatePickerDialog picker = Current.Dialogs.OfType<DatePickerDialog>().LastOrDefault() ?? throw new ArgumentException("no date picker");
            picker.Dismiss();
            picker.Listener.OnDateSet(new DatePicker(), day.Year, day.Month - 1, day.Day);
        });

        /// <summary>
        /// Answers the open time picker with a time written HH:MM.
        /// </summary>
        public static void Time(string time) => Do(() =>
        {
            DateTime clock = DateTime.ParseExact(time, "H:mm", CultureInfo.InvariantCulture);
            TimePickerDialog picker = Current.Dialogs.OfType<TimePickerDialog>().LastOrDefault() ?? throw new ArgumentException("no time picker");
            picker.Dismiss();
            picker.Listener.OnTimeSet(new TimePicker(), clock.Hour, clock.Minute);
        });

        public static void Page(int page) => Do(() => (AllViews(Current.Content).OfType<ViewPager>().FirstOrDefault() ?? throw new ArgumentException("no pager")).SetCurrentItem(page, false));

        /// <summary>
        /// Closes the open dialog if it can be cancelled, otherwise presses the activity's back.
        /// </summary>
        public static void Back() => Do(() =>
        {
            Android.App.Dialog dialog = Current.Dialogs.LastOrDefault();
            if (dialog == null)
            {
                Current.OnBackPressed();
            }
            else if (dialog.Cancelable)
            {
                dialog.Dismiss();
            }
        });

        /// <summary>
        /// Sends a broadcast to the receivers registered for its action.
        /// </summary>
        public static void Broadcast(Intent intent) => Do(() =>
        {
            foreach (var registered in Receivers.Where(r => r.Filter.Action == intent.Action).ToList())
            {
                registered.Receiver.OnReceive(Application.Context, intent);
            }
        });

        /// <summary>
        /// Runs one device command line and returns the screen after it.
        /// </summary>
        public static string Run(string line)
        {
            string[] words = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
            string rest(int skip) => string.Join(" ", words.Skip(skip));
            switch (words[0].ToLowerInvariant())
            {
                case "screen": Settle(); break;
                case "start": Start(words.Length > 1 ? words[1] : null, words.Skip(2).ToArray()); break;
                case "tap": Tap(words[1], words.Length > 2 ? int.Parse(words[2]) : -1); break;
                case "type": Type(words[1], rest(2)); break;
                case "focus": Focus(words[1]); break;
                case "item": Item(words[1], int.Parse(words[2])); break;
                case "menu": Menu(words[1]); break;
                case "search": Search(rest(1)); break;
                case "dialog": Dialog(rest(1)); break;
                case "date": Date(words[1]); break;
                case "time": Time(words[1]); break;
                case "page": Page(int.Parse(words[1])); break;
                case "back": Back(); break;
                case "network":
                    Xamarin.Essentials.Connectivity.Offline = words[1] == "off";
                    break;
                case "battery":
                    Broadcast(new Intent(Intent.ActionBatteryChanged).PutExtra("level", int.Parse(words[1])).PutExtra("scale", int.Parse(words[2])));
                    break;
                default:
                    (Commands.TryGetValue(words[0], out Action<string[]> command) ? command : throw new ArgumentException("unknown command " + words[0]))(words.Skip(1).ToArray());
                    Settle();
                    break;
            }
            return Screen();
        }

        /// <summary>
        /// The screen as text: the activity and its title, the menu, each visible view by id with its
        /// text or image, list rows, open dialogs and pickers, and the toasts and intents for other
        /// apps since the last command.
        /// </summary>
        public static string Screen()
        {
            var screen = new StringBuilder();
            Activity top = Top;
            if (top == null)
            {
                screen.AppendLine("(the app is closed)");
            }
            else
            {
                screen.AppendLine("# " + top.GetType().Name + ": " + (top.Title ?? top.GetType().GetCustomAttribute<ActivityAttribute>()?.Label));
                if (((Android.Views.Menu)top.OptionsMenu)?.Items.Count > 0)
                {
                    screen.AppendLine("menu: " + MenuText(top.OptionsMenu));
                }
                foreach (string line in Lines(top.Content))
                {
                    screen.AppendLine(line);
                }
                foreach (Android.App.Dialog dialog in top.Dialogs)
                {
                    screen.AppendLine(dialog is DatePickerDialog ? "date picker (date YYYY-MM-DD)" : dialog is TimePickerDialog ? "time picker (time HH:MM)"
                        : dialog is AlertDialog alert ? "dialog: " + string.Join(" - ", new[] { alert.Title, alert.Message }.Where(t => t != null)) + string.Concat(alert.Buttons.Values.Select(b => " [" + b.Text + "]")) : "dialog");
                }
            }
            lock (Toasts)
            {
                Toasts.ForEach(t => screen.AppendLine("toast: " + t));
                Shown.ForEach(s => screen.AppendLine("shown to another app: " + s));
            }
            return screen.ToString();
        }

        private static IEnumerable<string> Lines(View view)
        {
            if (view == null || view.Visibility != ViewStates.Visible)
            {
                yield break;
            }
            string name = (view.Id == 0 ? "" : Res.Name("Id", view.Id) + " ") + "(" + view.GetType().Name + ")";
            if (view is TextView text && (view.Id != 0 || text.Text != ""))
            {
                yield return name + ": " + text.Text;
            }
            else if (view is ImageView image && (view.Id != 0 || image.ImageResource != 0))
            {
                yield return name + (image.ImageResource == 0 ? "" : ": @" + Res.Name("Drawable", image.ImageResource));
            }
            else if (view is Toolbar toolbar)
            {
                yield return name + " menu: " + MenuText(toolbar.Menu);
            }
            else if (view is ViewPager pager && pager.Adapter != null)
            {
                yield return name + ": page " + pager.CurrentItem + " of " + pager.Adapter.Count + " " + pager.Adapter.GetPageTitleFormatted(pager.CurrentItem);
            }
            else if (view is AdapterView list)
            {
                List<View> rows = list.Rows();
                yield return name + ": " + rows.Count + " rows";
                for (int i = 0; i < rows.Count; i++)
                {
                    yield return "  [" + i + "] " + string.Join(" | ", Lines(rows[i]));
                }
            }
            foreach (string line in view.Children.SelectMany(Lines))
            {
                yield return line;
            }
        }

        private static string MenuText(IMenu menu) =>
            string.Join(", ", ((Android.Views.Menu)menu).Items.Select(i => Res.Name("Id", i.ItemId) + (i.Title == null ? "" : " (" + i.Title + ")") + (i.ActionView is SearchView s ? " search: " + s.Query : "")));

        private static IEnumerable<IMenuItem> MenuItems(Activity activity) =>
            (activity.OptionsMenu == null ? Enumerable.Empty<IMenuItem>() : ((Android.Views.Menu)activity.OptionsMenu).Items).Concat(AllViews(activity.Content).OfType<Toolbar>().SelectMany(t => ((Android.Views.Menu)t.Menu).Items));

        private static IEnumerable<View> AllViews(View view) => view == null ? Enumerable.Empty<View>() : new[] { view }.Concat(view.Children.SelectMany(AllViews));

        /// <summary>
        /// The visible view of that id on screen, or in that row of a list on screen.
        /// </summary>
        private static View Find(string id, int row = -1)
        {
            int value = Res.Id(id);
            View view = row < 0 ? Current.FindViewById(value)
                : AllViews(Current.Content).OfType<AdapterView>().Select(l => l.Rows()).Where(r => row < r.Count).Select(r => r[row].FindViewById(value)).FirstOrDefault(v => v != null);
            return view?.Visibility == ViewStates.Visible ? view : throw new ArgumentException("no visible view " + id + (row < 0 ? "" : " in row " + row));
        }
    }
}
