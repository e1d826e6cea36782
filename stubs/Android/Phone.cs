// Stand-in for the phone itself: its main thread, its screen (text on the console) and the touches that commands make.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Runtime.ExceptionServices;
using System.Text;
using System.Threading;
using Android.App;
using Android.Content;
using Xamarin.Forms;
using Xamarin.Forms.Internals;
using Xamarin.Forms.Platform.Android;
using ZXing.Mobile;
using AView = Android.Views.View;
using AViewGroup = Android.Views.ViewGroup;
using Application = Xamarin.Forms.Application;

namespace Android.Runtime;

/// <summary>
/// The phone. API for tests and the launcher (call it from one thread at a time, never from the main loop):
/// string Start(Activity, Intent): sets the Intent, runs OnCreate(null) on the main loop until idle, returns the screen.
/// string Execute(command): runs one command until idle, returns what the console shows after it. string Screen; Page CurrentPage;
/// bool HasEnded (quit, or back on the first page); int Width, Height (dp, 360 x 640 until rotated);
/// void Reset(): drops the app, alerts, dialog, renderers and main loop, for a fresh start;
/// int RunConsole(TextReader, TextWriter): echoes each command as "> command", writes the screen after it, until quit or the end of input (then quits).
/// Commands: tap N, type N TEXT, pick N YYYY-MM-DD, scan TEXT, rotate, back, ok, cancel, quit.
/// Idle: the main loop's queue is empty and no async void operation (nor timer, nor scan) is outstanding, but for one that
/// waits for an answer to an open alert or dialog.
/// </summary>
public static class Phone
{
    private static MainLoop loop;
    private static Activity activity;
    private static ConditionalWeakTable<object, object> renderers = new ConditionalWeakTable<object, object>();
    private static readonly List<AlertArguments> alerts = new List<AlertArguments>();
    private static readonly List<Exception> errors = new List<Exception>();
    private static readonly List<(Action Tap, Entry Entry)> touch = new List<(Action, Entry)>();
    private static readonly object subscriber = new object();
    private static Page shown, shownRoot;
    private static ZXingSurfaceView cameraOnScreen;
    private static bool leaving;
    internal static DatePickerDialog dialog;

    public static int Width { get; private set; } = 360;
    public static int Height { get; private set; } = 640;
    internal static readonly TimeSpan IdleTimeout = TimeSpan.FromSeconds(60);
    public static bool HasEnded { get; private set; }
    public static string Screen => OnMain(Render);
    public static Page CurrentPage => OnMain(() => Leaf(Application.Current?.MainPage));

    private static MainLoop Loop => loop ??= new MainLoop();
    internal static bool WaitingForUser => alerts.Count > 0 || dialog != null;
    internal static bool OnMainThread => loop != null && Thread.CurrentThread == loop.Thread;

    public static string Start(Activity activity, Intent intent)
    {
        Phone.activity = activity;
        HasEnded = leaving = false;
        Post(() =>
        {
            activity.Intent = intent;
            activity.PerformCreate(null);
        });
        return Finish(null);
    }

    public static string Execute(string command) => HasEnded ? "(the app was left)\n" : Finish(OnMain(() =>
    {
        try { return Command(command?.Trim() ?? ""); }
        catch (Exception e) { Crash(e); return null; }
    }));

    private static object RendererOf(object elementOrCell) =>
        elementOrCell != null && renderers.TryGetValue(elementOrCell, out var r) ? (r is CellHolder h ? h.Renderer : r) : null;

    public static void Reset()
    {
        loop?.Stop();
        loop = null;
        activity = null;
        MessagingCenter.Unsubscribe<Page, AlertArguments>(subscriber, "Xamarin.SendAlert");
        Application.Current = null;
        alerts.Clear();
        errors.Clear();
        touch.Clear();
        renderers = new ConditionalWeakTable<object, object>();
        shown = shownRoot = null;
        cameraOnScreen = null;
        dialog = null;
        HasEnded = leaving = false;
        (Width, Height) = (360, 640);
    }

    public static int RunConsole(TextReader input, TextWriter output)
    {
        string line;
        while (!HasEnded && (line = input.ReadLine()) != null)
            if (line.Trim().Length > 0)
            {
                output.WriteLine("> " + line.Trim());
                output.Write(Execute(line));
                output.Flush();
            }
        if (!HasEnded)
            output.Write("> quit\n" + Execute("quit"));
        output.Flush();
        return 0;
    }

    internal static void Post(Action action) => Loop.Post(_ => action(), null);

    /// <summary>Device.StartTimer: the callback runs on the main loop; a running timer keeps the phone busy.</summary>
    internal static void StartTimer(TimeSpan interval, Func<bool> callback)
    {
        var context = Loop;
        context.OperationStarted();
        Timer timer = null;
        timer = new Timer(_ => context.Post(__ =>
        {
            var again = false;
            // An exception from the callback stops the timer, since again stays false, and the
            // loop's Guard records it as an app error. On Android, an unhandled exception on the
            // main thread ends the app.
            try { again = callback(); }
            finally
            {
                if (again)
                    timer.Change(interval, Timeout.InfiniteTimeSpan);
                else
                {
                    timer.Dispose();
                    context.OperationCompleted();
                }
            }
        }, null), null, interval, Timeout.InfiniteTimeSpan);
    }

    /// <summary>
    /// On Android an unhandled exception ends the process, but here the error is only kept and
    /// printed. Finish lists it as an app error under the next command's output, and the app runs
    /// on.
    /// </summary>
    internal static void Crash(Exception e)
    {
        lock (errors)
            errors.Add(e);
        Console.Error.WriteLine("[phone] unhandled exception: " + e);
    }

    /// <summary>FormsApplicationActivity.LoadApplication: alerts come to the screen, and the app starts.</summary>
    internal static void Load(Application application)
    {
        MessagingCenter.Unsubscribe<Page, AlertArguments>(subscriber, "Xamarin.SendAlert");
        MessagingCenter.Subscribe<Page, AlertArguments>(subscriber, "Xamarin.SendAlert", (page, args) => alerts.Add(args));
        Post(application.SendStart);
    }

    /// <summary>Makes the renderers that an element's tree lacks; returns the element's renderer.</summary>
    internal static IVisualElementRenderer EnsureRenderers(VisualElement element)
    {
        EnsureAll(element, null);
        return RendererOf(element) as IVisualElementRenderer;
    }

    private static T OnMain<T>(Func<T> func)
    {
        T result = default;
        Loop.Send(_ => result = func(), null);
        return result;
    }

    private static string Finish(string note)
    {
        var idle = Loop.WaitIdle(IdleTimeout);
        HasEnded |= leaving;
        return OnMain(() =>
        {
            var sb = new StringBuilder();
            if (note != null)
                sb.AppendLine(note);
            if (!idle)
                sb.AppendLine($"?? still busy after {IdleTimeout.TotalSeconds:0} s");
            lock (errors)
            {
                errors.ForEach(e => sb.AppendLine($"!! app error: {e.GetType().Name}: {e.Message}"));
                errors.Clear();
            }
            return sb.Append(HasEnded ? "(the app was left)\n" : Render()).ToString();
        });
    }

    // ---- showing pages: the main loop calls Sync whenever its queue runs empty ----

    internal static void Sync()
    {
        var root = Application.Current?.MainPage;
        if (root == null || HasEnded)
            return;
        var leaf = Leaf(root);
        var newPage = leaf != shown || root != shownRoot;
        if (newPage)
        {
            foreach (var element in Tree(root).OfType<VisualElement>())
                element.IsPlatformEnabled = true;
            Lay(root);
            Lay(leaf);
        }
        if ((EnsureAll(root, null) | EnsureAll(leaf, null)) && !newPage)
            leaf.ForceLayout();
        if (newPage)
        {
            var (oldPage, oldRoot) = (shown, shownRoot);
            (shown, shownRoot) = (leaf, root);
            if (oldPage != null && oldPage != leaf)
                oldPage.SendDisappearing();
            if (oldRoot != root)
            {
                oldRoot?.SendDisappearing();
                root.SendAppearing();
            }
            leaf.SendAppearing();
        }
        foreach (var camera in Tree(leaf).Select(Camera).Where(c => c != null && !c.Started))
            camera.StartPreview();
    }

    private static Page Leaf(Page page)
    {
        if (page?.Navigation.ModalStack.Count > 0)
            page = page.Navigation.ModalStack.Last();
        while (page is IPageContainer<Page> container && container.CurrentPage != null && container.CurrentPage != page)
            page = container.CurrentPage;
        return page;
    }

    private static void Lay(Page page) => page.Layout(new Rectangle(0, 0, Width, Height));

    private static IEnumerable<Element> Tree(Element element) => new[] { element }.Concat(Children(element).SelectMany(Tree));

    private static List<Element> Children(Element element) => element switch
    {
        ListView lv => Rows(lv).Where(r => r.Cell != null).Select(r => (Element)r.Cell).ToList(),
        ViewCell vc => vc.View != null ? new List<Element> { vc.View } : new List<Element>(),
        Cell _ => new List<Element>(),
        _ => ((IElementController)element).LogicalChildren.ToList(),
    };

    /// <summary>The list's rows in order (ListView.TemplatedItems); group headers come with no tap.</summary>
    private static List<(Cell Cell, Action Tap)> Rows(ListView lv)
    {
        var rows = new List<(Cell, Action)>();
        var items = lv.TemplatedItems;
        for (var i = 0; i < items.Count; i++)
        {
            var (group, cell) = (i, items[i]);
            if (!lv.IsGroupingEnabled)
            {
                rows.Add((cell, () => lv.NotifyRowTapped(group, cell)));
                continue;
            }
            var groupItems = ((ITemplatedItemsList<Cell>)items).GetGroup(i);
            rows.Add((groupItems.HeaderContent, null));
            var cells = (IReadOnlyList<Cell>)groupItems;
            for (var j = 0; j < cells.Count; j++)
            {
                var (inGroup, groupCell) = (j, cells[j]);
                rows.Add((groupCell, () => lv.NotifyRowTapped(group, inGroup, groupCell)));
            }
        }
        return rows;
    }

    private sealed class CellHolder
    {
        public CellRenderer Renderer;
        public AView View;
    }

    /// <summary>Each element gets its registered renderer (a default one where none is) once; list rows go through GetCell.</summary>
    private static bool EnsureAll(Element element, AViewGroup parent)
    {
        var created = false;
        var native = parent;
        if (element is VisualElement ve)
        {
            if (!renderers.TryGetValue(ve, out var r))
            {
                ve.IsPlatformEnabled = true;
                var type = Registrar.Registered.GetHandlerType(ve.GetType());
                if (type == null || !typeof(IVisualElementRenderer).IsAssignableFrom(type))
                    type = ve is Label ? typeof(LabelRenderer) : ve is Entry ? typeof(EntryRenderer) : ve is ListView ? typeof(ListViewRenderer) : typeof(DefaultRenderer);
                var renderer = (IVisualElementRenderer)Activator.CreateInstance(type, true);
                renderers.Add(ve, r = renderer);
                renderer.SetElement(ve);
                parent?.AddView(renderer.View);
                created = true;
            }
            native = (r as ListViewRenderer)?.Control ?? ((IVisualElementRenderer)r).View as AViewGroup;
        }
        else if (element is Cell cell && !renderers.TryGetValue(cell, out _))
        {
            var type = Registrar.Registered.GetHandlerType(cell.GetType());
            if (type == null || !typeof(CellRenderer).IsAssignableFrom(type))
                type = cell is ViewCell ? typeof(ViewCellRenderer) : typeof(CellRenderer);
            var holder = new CellHolder { Renderer = (CellRenderer)Activator.CreateInstance(type, true) };
            renderers.Add(cell, holder);
            holder.View = holder.Renderer.GetCell(cell, null, parent, Forms.Context ?? Android.App.Application.Context);
            parent?.AddView(holder.View);
            created = true;
        }
        foreach (var child in Children(element))
            created |= EnsureAll(child, native);
        return created;
    }

    private static IEnumerable<AView> NativeViews(Element element)
    {
        var view = (RendererOf(element) as IVisualElementRenderer)?.View;
        if (view != null)
            yield return view;
        for (var i = 0; i < (view as AViewGroup)?.ChildCount; i++)
            yield return ((AViewGroup)view).GetChildAt(i);
    }

    private static ZXingSurfaceView Camera(Element element) => NativeViews(element).OfType<ZXingSurfaceView>().FirstOrDefault();

    /// <summary>A native click listener set by the renderer, or else a TapGestureRecognizer.</summary>
    private static Action Tapper(Xamarin.Forms.View view)
    {
        var clickable = NativeViews(view).FirstOrDefault(v => v.ClickListener != null);
        var tap = view.GestureRecognizers.OfType<TapGestureRecognizer>().FirstOrDefault();
        return clickable != null ? () => clickable.PerformClick() : tap != null ? () => tap.SendTapped(view) : null;
    }

    // ---- the screen ----

    private static string Render()
    {
        touch.Clear();
        cameraOnScreen = null;
        var page = Leaf(Application.Current?.MainPage);
        if (page == null)
            return "(no page)\n";
        var sb = new StringBuilder($"== {page.Title} ==\n");
        foreach (var item in page.ToolbarItems)
            sb.AppendLine($"{Number(((IMenuItemController)item).Activate)} toolbar: {item.Text}");
        Children(page).ForEach(child => Show(sb, child, 0));
        foreach (var a in alerts)
            sb.AppendLine($"!! alert: {a.Title}: {a.Message}" + (a.Accept != null ? $"  [ok: {a.Accept}]" : "") + (a.Cancel != null ? $"  [{(a.Accept != null ? "cancel" : "ok")}: {a.Cancel}]" : ""));
        if (dialog != null)
            sb.AppendLine($"!! date dialog: {dialog.Date:yyyy-MM-dd}  [ok] [cancel]");
        return sb.ToString();
    }

    private static string Number(Action tap, Entry entry = null)
    {
        touch.Add((tap, entry));
        return $"[{touch.Count}]";
    }

    private static void Show(StringBuilder sb, Element element, int depth)
    {
        if (element is VisualElement visual && !visual.IsVisible)
            return;
        void Line(string number, string text) => sb.Append(' ', depth * 2).Append(number ?? "-").Append(' ').AppendLine(text);
        switch (element)
        {
            case ActivityIndicator ai:
                if (ai.IsRunning)
                    Line(null, "(busy)");
                return;
            case Button b:
                Line(Number(() => { if (b.IsEnabled) b.SendClicked(); }), "button: " + b.Text);
                return;
            case Entry e:
                Line(Number(() => { }, e), "entry: " + (!string.IsNullOrEmpty(e.Text) ? $"\"{(e.IsPassword ? new string('*', e.Text.Length) : e.Text)}\""
                    : string.IsNullOrEmpty(e.Placeholder) ? "\"\"" : $"({e.Placeholder})"));
                return;
            case Switch s:
                Line(Number(() => s.IsToggled = !s.IsToggled), "switch: " + (s.IsToggled ? "on" : "off"));
                return;
            case Label l:
                var text = l.Text ?? l.FormattedText?.ToString();
                if (Tapper(l) is Action tapLabel)
                    Line(Number(tapLabel), string.IsNullOrEmpty(text) ? "(tap)" : text);
                else if (!string.IsNullOrEmpty(text))
                    Line(null, text);
                return;
            case ListView lv:
                foreach (var (cell, tap) in Rows(lv))
                    ShowRow(sb, cell, tap, depth);
                return;
        }
        if (Camera(element) is ZXingSurfaceView camera && element is VisualElement v)
        {
            cameraOnScreen = camera;
            Line(null, $"camera {(v.WidthRequest > 0 ? v.WidthRequest : v.Width):0}x{(v.HeightRequest > 0 ? v.HeightRequest : v.Height):0}, preview {camera.PreviewResolution}");
        }
        else if (element is Xamarin.Forms.View view && Tapper(view) is Action tapView)
            Line(Number(tapView), "(tap area)");
        Children(element).ForEach(child => Show(sb, child, depth));
    }

    private static void ShowRow(StringBuilder sb, Cell cell, Action tap, int depth)
    {
        if (cell == null)
            return;
        var text = cell switch
        {
            TextCell t => t.Text + (string.IsNullOrEmpty(t.Detail) ? "" : " | " + t.Detail),
            SwitchCell s => $"{s.Text}: {(s.On ? "on" : "off")}",
            EntryCell e => $"{e.Label}: {e.Text}",
            _ => "row",
        };
        if (renderers.TryGetValue(cell, out var h) && ((CellHolder)h).View?.BackgroundResource is int id && id != 0)
            text += " {" + (ResourceIdManager.NameOf("Drawable", id) ?? id.ToString()) + "}";
        sb.Append(' ', depth * 2);
        if (tap == null)
        {
            sb.AppendLine($"-- {text} --");
            return;
        }
        sb.Append(Number(tap)).Append(' ').Append(text);
        foreach (var action in cell.ContextActions)
            sb.Append("  ").Append(Number(((IMenuItemController)action).Activate)).Append(' ').Append(action.Text);
        sb.AppendLine();
        if (cell is ViewCell vc && vc.View != null)
            Show(sb, vc.View, depth + 1);
    }

    // ---- commands ----

    private static string Command(string line)
    {
        var verb = line.Split(' ')[0].ToLowerInvariant();
        var rest = line.Substring(verb.Length).Trim();
        var number = rest.Split(' ')[0];
        var argument = rest.Substring(number.Length).Trim();
        Render();
        var modal = alerts.Count > 0 ? "?? an alert is open: ok or cancel" : dialog != null ? "?? the date dialog is open: ok or cancel" : null;
        switch (verb)
        {
            case "":
                return null;
            case "tap":
            case "type":
            case "pick":
                if (modal != null)
                    return modal;
                if (!int.TryParse(number, out var n) || n < 1 || n > touch.Count)
                    return $"?? no element {number} on the screen";
                var (tap, entry) = touch[n - 1];
                if (verb == "type")
                {
                    if (entry == null)
                        return $"?? element {n} is not an entry";
                    if (RendererOf(entry) is EntryRenderer er && er.Control != null)
                        er.Control.Text = argument;
                    else
                        entry.Text = argument;
                    entry.SendCompleted();
                    return null;
                }
                var date = DateTime.MinValue;
                if (verb == "pick" && !DateTime.TryParseExact(argument, "yyyy-MM-dd", CultureInfo.InvariantCulture, DateTimeStyles.None, out date))
                    return "?? pick N YYYY-MM-DD";
                tap();
                if (verb == "pick")
                {
                    if (dialog == null)
                        return $"?? element {n} opened no date dialog";
                    dialog.Answer(date);
                }
                return null;
            case "scan":
                return modal ?? cameraOnScreen?.Scan(rest) ?? (cameraOnScreen == null ? "?? no camera view on the screen" : null);
            case "rotate":
                (Width, Height) = (Height, Width);
                // Here only OnConfigurationChanged is called after width and height swap. Android
                // by default destroys and recreates the activity on rotation, unless the activity
                // declares that it handles the change itself.
                activity?.OnConfigurationChanged(new Content.Res.Configuration { ScreenWidthDp = Width, ScreenHeightDp = Height });
                if (Application.Current?.MainPage is Page root)
                {
                    Lay(root);
                    Lay(Leaf(root));
                }
                return null;
            case "ok":
            case "cancel":
            case "back":
                if (alerts.Count > 0)
                {
                    var alert = alerts.Last();
                    alerts.Remove(alert);
                    alert.SetResult(verb == "ok" && alert.Accept != null);
                }
                else if (dialog != null)
                {
                    if (verb == "ok")
                        dialog.Answer(dialog.Date);
                    else
                        dialog.Dismiss();
                }
                else if (verb != "back")
                    return "?? nothing to answer";
                else if (Application.Current?.MainPage?.SendBackButtonPressed() != true)
                    Leave();
                return null;
            case "quit":
                Leave();
                return null;
            default:
                return $"?? unknown command: {verb} (tap N, type N TEXT, pick N YYYY-MM-DD, scan TEXT, rotate, back, ok, cancel, quit)";
        }
    }

    /// <summary>The app is left: its Application sleeps (the main loop then runs until idle, and the phone ends).</summary>
    private static void Leave()
    {
        leaving = true;
        Application.Current?.SendSleep();
    }
}

/// <summary>The main thread: one loop with its SynchronizationContext, so awaits and async void handlers come back to it.</summary>
internal sealed class MainLoop : SynchronizationContext
{
    private readonly object gate = new object();
    private readonly Queue<(SendOrPostCallback Callback, object State)> queue = new Queue<(SendOrPostCallback, object)>();
    private int outstanding;
    private bool busy, stopped;
    private DateTime lastWork;

    public MainLoop() => (Thread = new Thread(Run) { IsBackground = true, Name = "phone main thread" }).Start();

    public Thread Thread { get; }

    /// <summary>
    /// The base SynchronizationContext returns a new instance, but this returns the same loop, so
    /// copies still post to this thread.
    /// </summary>
    public override SynchronizationContext CreateCopy() => this;

    /// <summary>
    /// The base class queues work to the thread pool, but here it goes to this loop's queue, and
    /// once Stop has run it is dropped without error.
    /// </summary>
    public override void Post(SendOrPostCallback d, object state)
    {
        lock (gate)
        {
            if (stopped)
                return;
            queue.Enqueue((d, state));
            busy = true;
            Monitor.PulseAll(gate);
        }
    }

    /// <summary>
    /// The base class runs the callback on the calling thread. Here a call from another thread is
    /// queued and waited for, and its exception is rethrown to the caller. After IdleTimeout, 60 s,
    /// it throws TimeoutException instead.
    /// </summary>
    public override void Send(SendOrPostCallback d, object state)
    {
        if (Thread.CurrentThread == Thread)
        {
            d(state);
            return;
        }
        ExceptionDispatchInfo error = null;
        using var done = new ManualResetEventSlim();
        Post(_ =>
        {
            try { d(state); }
            catch (Exception e) { error = ExceptionDispatchInfo.Capture(e); }
            finally { done.Set(); }
        }, null);
        if (!done.Wait(Phone.IdleTimeout))
            throw new TimeoutException("The phone's main thread does not answer.");
        error?.Throw();
    }

    /// <summary>
    /// The base class does nothing here. This loop counts outstanding async void work, timers and
    /// scans, so WaitIdle treats the phone as busy until each one completes.
    /// </summary>
    public override void OperationStarted()
    {
        lock (gate)
            outstanding++;
    }

    /// <summary>
    /// The empty post wakes the loop, so Run passes through Sync and clears busy again, and a
    /// waiting WaitIdle sees the lower count.
    /// </summary>
    public override void OperationCompleted()
    {
        lock (gate)
            outstanding--;
        Post(_ => { }, null);
    }

    public void Stop()
    {
        lock (gate)
        {
            stopped = true;
            queue.Clear();
            Monitor.PulseAll(gate);
        }
    }

    public bool WaitIdle(TimeSpan timeout)
    {
        var end = DateTime.UtcNow + timeout;
        lock (gate)
        {
            // Work that waits for an answer to an alert or a dialog counts as done once the loop has been quiet a while.
            while (busy || queue.Count > 0 || (outstanding > 0 && !(Phone.WaitingForUser && DateTime.UtcNow - lastWork > TimeSpan.FromMilliseconds(400))))
            {
                var left = end - DateTime.UtcNow;
                if (left <= TimeSpan.Zero || stopped)
                    return false;
                Monitor.Wait(gate, left < TimeSpan.FromMilliseconds(100) ? left : TimeSpan.FromMilliseconds(100));
            }
            return true;
        }
    }

    private void Run()
    {
        SetSynchronizationContext(this);
        while (true)
        {
            (SendOrPostCallback Callback, object State) item;
            lock (gate)
            {
                while (queue.Count == 0 && !stopped)
                    Monitor.Wait(gate);
                if (stopped)
                    return;
                item = queue.Dequeue();
            }
            Guard(() => item.Callback(item.State));
            lock (gate)
                if (queue.Count > 0)
                    continue;
            Guard(Phone.Sync);
            lock (gate)
            {
                lastWork = DateTime.UtcNow;
                if (queue.Count == 0)
                {
                    busy = false;
                    Monitor.PulseAll(gate);
                }
            }
        }
    }

    private static void Guard(Action action)
    {
        try { action(); }
        catch (Exception e) { Phone.Crash(e); }
    }
}
