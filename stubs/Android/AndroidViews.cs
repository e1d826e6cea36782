// Stand-in for the phone: the Android view, widget and graphics types that the renderers call; they keep state and draw nothing.
using System;
using System.Collections.Generic;
using Android.Content;
using Android.Graphics;

namespace Android.Views
{
    public enum TextAlignment { Inherit, Gravity, TextStart, TextEnd, Center, ViewStart, ViewEnd }

    public class View : Java.Lang.Object
    {
        public View(Context context) => Context = context ?? Android.App.Application.Context;
        public Context Context { get; }
        public Android.Content.Res.Resources Resources => Context.Resources;
        public ViewGroup.LayoutParams LayoutParameters { get; set; }
        /// <summary>Stand-in state: the last background resource id (0 when none) or colour.</summary>
        public int BackgroundResource { get; private set; }
        public Color? BackgroundColor { get; private set; }
        internal IOnClickListener ClickListener { get; private set; }
        public void SetBackgroundResource(int resid) => (BackgroundResource, BackgroundColor) = (resid, null);
        public void SetBackgroundColor(Color color) => (BackgroundResource, BackgroundColor) = (0, color);
        /// <summary>
        /// Padding is dropped and nothing reads it back; Android stores it and uses it in layout.
        /// </summary>
        public void SetPadding(int left, int top, int right, int bottom) { }
        public void SetOnClickListener(IOnClickListener l) => ClickListener = l;
        public bool PerformClick() { ClickListener?.OnClick(this); return ClickListener != null; }

        public interface IOnClickListener { void OnClick(View v); }
    }

    public class ViewGroup : View
    {
        private readonly List<View> children = new List<View>();
        public ViewGroup(Context context) : base(context) { }
        public int ChildCount => children.Count;
        public View GetChildAt(int index) => children[index];
        public void AddView(View child) => children.Add(child);
        public void RemoveAllViews() => children.Clear();

        public class LayoutParams : Java.Lang.Object
        {
            public const int MatchParent = -1, WrapContent = -2;
            /// <summary>
            /// Width and height are not kept, unlike Android's LayoutParams, which stores them in
            /// its Width and Height fields.
            /// </summary>
            public LayoutParams(int width, int height) { }
        }

        public class MarginLayoutParams : LayoutParams
        {
            public MarginLayoutParams(int width, int height) : base(width, height) { }
            /// <summary>
            /// Margins are dropped; Android stores them for the parent's layout.
            /// </summary>
            public void SetMargins(int left, int top, int right, int bottom) { }
        }
    }

    public interface IMenu { }
    public interface IMenuItem { }

    public abstract class ActionMode : Java.Lang.Object
    {
        public interface ICallback
        {
            bool OnActionItemClicked(ActionMode mode, IMenuItem item);
            bool OnCreateActionMode(ActionMode mode, IMenu menu);
            void OnDestroyActionMode(ActionMode mode);
            bool OnPrepareActionMode(ActionMode mode, IMenu menu);
        }
    }
}

namespace Android.Widget
{
    using Android.Views;

    public enum Orientation { Horizontal, Vertical }

    public class TextView : View
    {
        private string text = "";
        public TextView(Context context) : base(context) { }
        /// <summary>Raised when Text changes (the stand-in's plain form of Android's text watcher).</summary>
        public event EventHandler TextChanged;
        public string Hint { get; set; }
        public Color? TextColor { get; private set; }
        public Color? HintTextColor { get; private set; }
        public TypefaceStyle TypefaceStyle { get; private set; }
        public ActionMode.ICallback CustomSelectionActionModeCallback { get; set; }

        public string Text
        {
            get => text;
            set
            {
                if (text != (value ?? ""))
                {
                    text = value ?? "";
                    TextChanged?.Invoke(this, EventArgs.Empty);
                }
            }
        }

        public void SetTextColor(Color color) => TextColor = color;
        public void SetHintTextColor(Color color) => HintTextColor = color;
        public void SetTypeface(Typeface tf, TypefaceStyle style) => TypefaceStyle = style;
    }

    public class EditText : TextView { public EditText(Context context) : base(context) { } }

    public class ListView : ViewGroup
    {
        public ListView(Context context) : base(context) { }
        public Android.Graphics.Drawables.Drawable Selector { get; set; }
    }

    public class LinearLayout : ViewGroup
    {
        public LinearLayout(Context context) : base(context) { }
        public new class LayoutParams : MarginLayoutParams { public LayoutParams(int width, int height) : base(width, height) { } }
    }

    public class DatePicker : View
    {
        public DatePicker(Context context) : base(context) { }
        public DateTime DateTime { get; set; }
    }

    public class ImageView : View
    {
        public ImageView(Context context) : base(context) { }
        public sealed class ScaleType : Java.Lang.Object { }
    }
}

namespace Android.Graphics
{
    public enum TypefaceStyle { Normal, Bold, Italic, BoldItalic }

    public class Typeface : Java.Lang.Object { }

    public struct Color
    {
        public Color(int r, int g, int b) => (R, G, B) = ((byte)r, (byte)g, (byte)b);
        public byte R { get; }
        public byte G { get; }
        public byte B { get; }
        public static Color White => new Color(255, 255, 255);
        public static Color Rgb(int red, int green, int blue) => new Color(red, green, blue);
    }
}

namespace Android.Graphics.Drawables
{
    public class Drawable : Java.Lang.Object
    {
        public Drawable(int resourceId) => ResourceId = resourceId;
        /// <summary>Stand-in state: the resource id it was loaded from.</summary>
        public int ResourceId { get; }
    }
}

namespace Android.Hardware
{
    public class Camera : Java.Lang.Object { }
}
