// Stand-in for Xamarin.Forms' Android platform: Forms.Init, device services, the application activity and the renderer base classes.
using System;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Security.Cryptography;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Android.Runtime;
using Xamarin.Forms.Internals;
using AContext = global::Android.Content.Context;
using AView = global::Android.Views.View;
using AViewGroup = global::Android.Views.ViewGroup;

namespace Xamarin.Forms.Platform.Android;

public static class Forms
{
    public static AContext Context { get; private set; }

    public static void Init(AContext activity, global::Android.OS.Bundle bundle)
    {
        Context = activity;
        Device.PlatformServices = new PlatformServices();
        Device.Info = new PhoneDeviceInfo();
        Device.SetIdiom(TargetIdiom.Phone);
        DependencyService.Register<ISystemResourcesProvider, SystemResourcesProvider>();
        Registrar.RegisterAll(new[] { typeof(ExportRendererAttribute), typeof(ExportCellAttribute), typeof(ExportImageSourceHandlerAttribute) });
    }

    private sealed class SystemResourcesProvider : ISystemResourcesProvider { public IResourceDictionary GetSystemResources() => new ResourceDictionary(); }
}

internal sealed class PhoneDeviceInfo : DeviceInfo
{
    public override Size PixelScreenSize => new Size(Phone.Width, Phone.Height);
    public override Size ScaledScreenSize => PixelScreenSize;
    /// <summary>
    /// Scale is fixed at 1, so pixel and scaled sizes match; Xamarin.Forms on Android scales by the
    /// display density.
    /// </summary>
    public override double ScalingFactor => 1;
}

/// <summary>Device services: the main thread is the phone's loop; sizes are rough text sizes.</summary>
internal sealed class PlatformServices : IPlatformServices
{
    public bool IsInvokeRequired => !Phone.OnMainThread;
    public string RuntimePlatform => Device.Android;
    /// <summary>
    /// Always light; Xamarin.Forms on Android follows the system's night mode.
    /// </summary>
    public OSAppTheme RequestedTheme => OSAppTheme.Light;
    public void BeginInvokeOnMainThread(Action action) => Phone.Post(action);
    public Ticker CreateTicker() => new PhoneTicker();
    public void StartTimer(TimeSpan interval, Func<bool> callback) => Phone.StartTimer(interval, callback);
    /// <summary>
    /// Opening a URI does nothing here; Xamarin.Forms on Android starts an activity to view it.
    /// </summary>
    public void OpenUriAction(Uri uri) { }
    public void QuitApplication() { }
    public Task<Stream> GetStreamAsync(Uri uri, CancellationToken cancellationToken) => new System.Net.Http.HttpClient().GetStreamAsync(uri, cancellationToken);
    /// <summary>
    /// Throws where Xamarin.Forms on Android gives the app's isolated storage.
    /// </summary>
    public IIsolatedStorageFile GetUserStoreForApplication() => throw new NotSupportedException();
    public Color GetNamedColor(string name) => Color.Default;
    public string GetHash(string input) => GetMD5Hash(input);
    public string GetMD5Hash(string input) => Convert.ToHexString(MD5.HashData(Encoding.UTF8.GetBytes(input))).ToLowerInvariant();

    public Assembly[] GetAssemblies() => AppDomain.CurrentDomain.GetAssemblies()
        .Concat((Forms.Context?.GetType().Assembly.GetReferencedAssemblies() ?? new AssemblyName[0]).Select(Load))
        .Where(a => a != null && !a.IsDynamic).Distinct().ToArray();

    private static Assembly Load(AssemblyName name)
    {
        try { return Assembly.Load(name); }
        catch (Exception) { return null; }
    }

    public double GetNamedSize(NamedSize size, Type targetElementType, bool useOldSizes) =>
        size switch { NamedSize.Micro => 10, NamedSize.Small or NamedSize.Caption => 12, NamedSize.Large or NamedSize.Title => 20, NamedSize.Header => 24, _ => 14 };

    /// <summary>Rough text sizes: 8 dp a character, 20 dp a line.</summary>
    public SizeRequest GetNativeSize(VisualElement view, double widthConstraint, double heightConstraint)
    {
        var width = double.IsInfinity(widthConstraint) ? Phone.Width : Math.Max(1, widthConstraint);
        // Xamarin.Forms on Android measures the native view; here a 30-character label under a 100
        // dp width needs 30 × 8 = 240 dp, so it gets width min(100, 240) = 100 and height 20 ×
        // ceil(240 / 100) = 60.
        Size Text(string text, double extra, double lineHeight) =>
            new Size(Math.Min(width, (text?.Length ?? 0) * 8 + extra), lineHeight * Math.Max(1, Math.Ceiling(((text?.Length ?? 0) * 8 + extra) / width)));
        var size = view switch
        {
            Label l => Text(l.Text, 0, 20),
            Button b => Text(b.Text, 32, 48),
            Entry _ => new Size(Math.Min(width, 200), 44),
            ListView lv => new Size(width, double.IsInfinity(heightConstraint) ? lv.TemplatedItems.Count * 48 : heightConstraint),
            _ => new Size(Math.Min(width, 40), 40),
        };
        return new SizeRequest(size, size);
    }

    private sealed class PhoneTicker : Ticker
    {
        private Timer timer;
        protected override void EnableTimer() => timer = new Timer(_ => Phone.Post(() => SendSignals(-1)), null, 16, 16);
        protected override void DisableTimer() { timer?.Dispose(); timer = null; }
    }
}

public class FormsApplicationActivity : global::Android.App.Activity
{
    /// <summary>Starts the application and shows its MainPage (now and whenever it changes).</summary>
    protected void LoadApplication(Application application) => Phone.Load(application);

    public override void OnConfigurationChanged(global::Android.Content.Res.Configuration newConfig)
    {
        base.OnConfigurationChanged(newConfig);
        Device.Info.CurrentOrientation = newConfig.ScreenWidthDp > newConfig.ScreenHeightDp ? DeviceOrientation.Landscape : DeviceOrientation.Portrait;
    }
}

public class ElementChangedEventArgs<TElement> : EventArgs where TElement : Element
{
    public ElementChangedEventArgs(TElement oldElement, TElement newElement) => (OldElement, NewElement) = (oldElement, newElement);
    public TElement OldElement { get; }
    public TElement NewElement { get; }
}

public interface IVisualElementRenderer : IRegisterable
{
    VisualElement Element { get; }
    AView View { get; }
    void SetElement(VisualElement element);
}

/// <summary>A renderer is an Android ViewGroup that follows one element.</summary>
public class VisualElementRenderer<TElement> : AViewGroup, IVisualElementRenderer where TElement : VisualElement
{
    protected VisualElementRenderer() : base(Forms.Context) { }

    public TElement Element { get; private set; }
    VisualElement IVisualElementRenderer.Element => Element;
    AView IVisualElementRenderer.View => this;

    void IVisualElementRenderer.SetElement(VisualElement element) => SetElement((TElement)element);

    public void SetElement(TElement element)
    {
        var old = Element;
        if (old != null)
            old.PropertyChanged -= OnElementPropertyChanged;
        Element = element;
        if (element != null)
            element.PropertyChanged += OnElementPropertyChanged;
        OnElementChanged(new ElementChangedEventArgs<TElement>(old, element));
    }

    protected virtual void OnElementChanged(ElementChangedEventArgs<TElement> e) { }

    protected virtual void OnElementPropertyChanged(object sender, PropertyChangedEventArgs e) { }
}

public abstract class ViewRenderer<TView, TNativeView> : VisualElementRenderer<TView> where TView : View where TNativeView : AView
{
    public TNativeView Control { get; private set; }

    protected void SetNativeControl(TNativeView control)
    {
        Control = control;
        RemoveAllViews();
        AddView(control);
    }
}

public class ViewRenderer : ViewRenderer<View, AView> { }

/// <summary>Renderer of pages, layouts and views that have none of their own.</summary>
internal sealed class DefaultRenderer : VisualElementRenderer<VisualElement> { }

public class LabelRenderer : ViewRenderer<Label, global::Android.Widget.TextView>
{
    protected override void OnElementChanged(ElementChangedEventArgs<Label> e)
    {
        if (e.NewElement != null && Control == null)
            SetNativeControl(new global::Android.Widget.TextView(Context));
        if (e.NewElement != null)
            Control.Text = e.NewElement.Text ?? e.NewElement.FormattedText?.ToString();
        base.OnElementChanged(e);
    }

    protected override void OnElementPropertyChanged(object sender, PropertyChangedEventArgs e)
    {
        if (e.PropertyName == Label.TextProperty.PropertyName || e.PropertyName == Label.FormattedTextProperty.PropertyName)
            Control.Text = Element.Text ?? Element.FormattedText?.ToString();
        base.OnElementPropertyChanged(sender, e);
    }
}

/// <summary>Keeps its EditText and the Entry in step both ways (text and placeholder).</summary>
public class EntryRenderer : ViewRenderer<Entry, global::Android.Widget.EditText>
{
    protected override void OnElementChanged(ElementChangedEventArgs<Entry> e)
    {
        if (e.NewElement != null && Control == null)
        {
            SetNativeControl(new global::Android.Widget.EditText(Context));
            Control.TextChanged += (sender, args) =>
            {
                if (Element != null && (Element.Text ?? "") != Control.Text)
                    Element.SetValueFromRenderer(Entry.TextProperty, Control.Text);
            };
        }
        if (e.NewElement != null)
        {
            Control.Text = e.NewElement.Text;
            Control.Hint = e.NewElement.Placeholder;
        }
        base.OnElementChanged(e);
    }

    protected override void OnElementPropertyChanged(object sender, PropertyChangedEventArgs e)
    {
        if (e.PropertyName == Entry.TextProperty.PropertyName)
            Control.Text = Element.Text;
        else if (e.PropertyName == Entry.PlaceholderProperty.PropertyName)
            Control.Hint = Element.Placeholder;
        base.OnElementPropertyChanged(sender, e);
    }
}

public class ListViewRenderer : ViewRenderer<ListView, global::Android.Widget.ListView>
{
    protected override void OnElementChanged(ElementChangedEventArgs<ListView> e)
    {
        if (e.NewElement != null && Control == null)
            SetNativeControl(new global::Android.Widget.ListView(Context));
        base.OnElementChanged(e);
    }
}

/// <summary>Makes the native view of a list row.</summary>
public class CellRenderer : IRegisterable
{
    public Cell Cell { get; private set; }

    public AView GetCell(Cell item, AView convertView, AViewGroup parent, AContext context)
    {
        Cell = item;
        return GetCellCore(item, convertView, parent, context);
    }

    protected virtual AView GetCellCore(Cell item, AView convertView, AViewGroup parent, AContext context) =>
        new global::Android.Widget.LinearLayout(context);
}

/// <summary>Renders the cell's view tree and returns a container that holds it.</summary>
public class ViewCellRenderer : CellRenderer
{
    protected override AView GetCellCore(Cell item, AView convertView, AViewGroup parent, AContext context)
    {
        var container = new global::Android.Widget.LinearLayout(context);
        var view = (item as ViewCell)?.View;
        if (view != null)
            container.AddView(Phone.EnsureRenderers(view).View);
        return container;
    }
}
