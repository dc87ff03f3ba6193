// Stands in for the renderer side of Xamarin.Forms.Platform.Android: ExportRenderer, the renderer
// bases (VisualElementRenderer, ViewRenderer), the stock Label and Entry renderers over TextView
// and EditText, and Platform's lookup that builds a renderer for an element.
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Runtime.CompilerServices;
using Android.Content;
using Android.Views;
using Android.Widget;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;

[assembly: ExportRenderer(typeof(Label), typeof(LabelRenderer))]
[assembly: ExportRenderer(typeof(Entry), typeof(EntryRenderer))]

namespace Xamarin.Forms
{
    [AttributeUsage(AttributeTargets.Assembly, AllowMultiple = true)]
    public sealed class ExportRendererAttribute : HandlerAttribute
    {
        public ExportRendererAttribute(Type handler, Type target) : base(handler, target)
        {
            ElementType = handler;
            RendererType = target;
        }

        public Type ElementType { get; }

        public Type RendererType { get; }
    }
}

namespace Xamarin.Forms.Platform.Android
{
    public interface IVisualElementRenderer : IDisposable
    {
        VisualElement Element { get; }

        global::Android.Views.View View { get; }

        void SetElement(VisualElement element);
    }

    public class ElementChangedEventArgs<TElement> : EventArgs where TElement : Element
    {
        public ElementChangedEventArgs(TElement oldElement, TElement newElement)
        {
            OldElement = oldElement;
            NewElement = newElement;
        }

        public TElement OldElement { get; }

        public TElement NewElement { get; }
    }

    public static class Platform
    {
        private static readonly ConditionalWeakTable<VisualElement, IVisualElementRenderer> Renderers =
            new ConditionalWeakTable<VisualElement, IVisualElementRenderer>();

        private static readonly Dictionary<Type, Type> Registered = new Dictionary<Type, Type>();
        private static readonly HashSet<string> ScannedAssemblies = new HashSet<string>();

        public static IVisualElementRenderer GetRenderer(VisualElement element) =>
            element != null && Renderers.TryGetValue(element, out var renderer) ? renderer : null;

        public static void SetRenderer(VisualElement element, IVisualElementRenderer renderer)
        {
            Renderers.Remove(element);
            if (renderer != null)
            {
                Renderers.Add(element, renderer);
            }
        }

        /// <summary>
        /// Builds the renderer that an [assembly: ExportRenderer] in a loaded assembly names for
        /// the element's type or its nearest base type, from its (Context) constructor, and gives
        /// it the element. Null when no renderer is registered for any type in the chain.
        /// </summary>
        public static IVisualElementRenderer CreateRendererWithContext(VisualElement element, Context context)
        {
            var rendererType = FindRendererType(element.GetType());
            if (rendererType == null)
            {
                // Xamarin.Forms falls back to a DefaultRenderer here instead of null, so in this
                // stub callers such as GetOrCreateRenderer get null for an element with no export
                // anywhere in its type chain.
                return null;
            }
            var renderer = (IVisualElementRenderer)Activator.CreateInstance(rendererType, context);
            renderer.SetElement(element);
            return renderer;
        }

        /// <summary>The element's renderer, built on first need.</summary>
        public static IVisualElementRenderer GetOrCreateRenderer(VisualElement element, Context context) =>
            GetRenderer(element) ?? CreateRendererWithContext(element, context);

        private static Type FindRendererType(Type elementType)
        {
            lock (Registered)
            {
                foreach (var assembly in AppDomain.CurrentDomain.GetAssemblies().Where(a => !a.IsDynamic && ScannedAssemblies.Add(a.FullName)))
                {
                    foreach (var export in assembly.GetCustomAttributes(typeof(ExportRendererAttribute), false).Cast<ExportRendererAttribute>())
                    {
                        Registered[export.ElementType] = export.RendererType;
                    }
                }
                for (var type = elementType; type != null; type = type.BaseType)
                {
                    if (Registered.TryGetValue(type, out var rendererType))
                    {
                        return rendererType;
                    }
                }
                return null;
            }
        }
    }

    public abstract class VisualElementRenderer<TElement> : ViewGroup, IVisualElementRenderer where TElement : VisualElement
    {
        protected VisualElementRenderer(Context context) : base(context)
        {
        }

        public TElement Element { get; private set; }

        VisualElement IVisualElementRenderer.Element => Element;

        public global::Android.Views.View View => this;

        public event EventHandler<ElementChangedEventArgs<TElement>> ElementChanged;

        void IVisualElementRenderer.SetElement(VisualElement element) => SetElement((TElement)element);

        public void SetElement(TElement element)
        {
            var oldElement = Element;
            if (oldElement != null)
            {
                oldElement.PropertyChanged -= OnElementPropertyChanged;
                Platform.SetRenderer(oldElement, null);
            }
            Element = element;
            if (element != null)
            {
                element.PropertyChanged += OnElementPropertyChanged;
                Platform.SetRenderer(element, this);
            }
            OnElementChanged(new ElementChangedEventArgs<TElement>(oldElement, element));
        }

        protected virtual void OnElementChanged(ElementChangedEventArgs<TElement> e) => ElementChanged?.Invoke(this, e);

        /// <summary>
        /// This body is empty in this stub, so no shared property such as IsEnabled or
        /// InputTransparent ever reaches the native view. Xamarin.Forms' VisualElementRenderer
        /// reacts to those changes here.
        /// </summary>
        protected virtual void OnElementPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && Element != null)
            {
                Element.PropertyChanged -= OnElementPropertyChanged;
                Platform.SetRenderer(Element, null);
            }
            base.Dispose(disposing);
        }
    }

    /// <summary>A renderer showing its element through one native control.</summary>
    public abstract class ViewRenderer<TView, TNativeView> : VisualElementRenderer<TView>
        where TView : View where TNativeView : global::Android.Views.View
    {
        protected ViewRenderer(Context context) : base(context)
        {
        }

        public TNativeView Control { get; private set; }

        protected void SetNativeControl(TNativeView control)
        {
            if (Control != null)
            {
                Control.FocusChange -= OnControlFocusChange;
                RemoveView(Control);
            }
            Control = control;
            AddView(control);
            control.FocusChange += OnControlFocusChange;
        }

        /// <summary>Focus() on the element moves the native focus; the native focus is the element's IsFocused.</summary>
        protected override void OnElementChanged(ElementChangedEventArgs<TView> e)
        {
            if (e.OldElement != null)
            {
                e.OldElement.FocusChangeRequested -= OnFocusChangeRequested;
            }
            if (e.NewElement != null)
            {
                e.NewElement.FocusChangeRequested += OnFocusChangeRequested;
            }
            base.OnElementChanged(e);
        }

        private void OnFocusChangeRequested(object sender, VisualElement.FocusRequestArgs e)
        {
            if (Control == null)
            {
                return;
            }
            e.Result = true;
            if (e.Focus)
            {
                Control.RequestFocus();
            }
            else
            {
                Control.ClearFocus();
            }
        }

        private void OnControlFocusChange(object sender, FocusChangeEventArgs e)
        {
            ((IElementController)Element)?.SetValueFromRenderer(VisualElement.IsFocusedPropertyKey, e.HasFocus);
        }
    }

    /// <summary>
    /// Only Text or FormattedText reaches the TextView, and formatted text arrives as its plain
    /// string. The Xamarin.Forms label renderer also applies color, font, alignment and line
    /// breaking, and it keeps the styling of the spans.
    /// </summary>
    public class LabelRenderer : ViewRenderer<Label, TextView>
    {
        public LabelRenderer(Context context) : base(context)
        {
        }

        protected override void OnElementChanged(ElementChangedEventArgs<Label> e)
        {
            if (e.NewElement != null && Control == null)
            {
                SetNativeControl(new TextView(Context));
            }
            base.OnElementChanged(e);
            if (e.NewElement != null)
            {
                UpdateText();
            }
        }

        protected override void OnElementPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            base.OnElementPropertyChanged(sender, e);
            if (e.PropertyName == Label.TextProperty.PropertyName || e.PropertyName == Label.FormattedTextProperty.PropertyName)
            {
                UpdateText();
            }
        }

        private void UpdateText()
        {
            Control.Text = Element.FormattedText?.ToString() ?? Element.Text;
        }
    }

    public class FormsEditText : EditText
    {
        public FormsEditText(Context context) : base(context)
        {
        }
    }

    /// <summary>Keeps the EditText and the input view's Text in step; typing reaches the element through TextChanged.</summary>
    public class InputViewRenderer<TView> : ViewRenderer<TView, FormsEditText> where TView : InputView
    {
        public InputViewRenderer(Context context) : base(context)
        {
        }

        protected virtual FormsEditText CreateNativeControl() => new FormsEditText(Context);

        protected override void OnElementChanged(ElementChangedEventArgs<TView> e)
        {
            if (e.NewElement != null && Control == null)
            {
                SetNativeControl(CreateNativeControl());
                Control.TextChanged += OnControlTextChanged;
            }
            base.OnElementChanged(e);
            if (e.NewElement != null)
            {
                Control.Hint = Element.Placeholder;
                UpdateText();
            }
        }

        protected override void OnElementPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            base.OnElementPropertyChanged(sender, e);
            if (e.PropertyName == InputView.TextProperty.PropertyName)
            {
                UpdateText();
            }
            else if (e.PropertyName == InputView.PlaceholderProperty.PropertyName)
            {
                Control.Hint = Element.Placeholder;
            }
        }

        private void UpdateText()
        {
            if (Control.Text != (Element.Text ?? string.Empty))
            {
                Control.Text = Element.Text;
            }
        }

        private void OnControlTextChanged(object sender, global::Android.Text.TextChangedEventArgs e)
        {
            if (Element != null && Element.Text != Control.Text)
            {
                ((IElementController)Element).SetValueFromRenderer(InputView.TextProperty, Control.Text);
            }
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && Control != null)
            {
                Control.TextChanged -= OnControlTextChanged;
            }
            base.Dispose(disposing);
        }
    }

    /// <summary>
    /// Nothing of the Entry but Text and Placeholder reaches the EditText. There is no password
    /// mode, keyboard type, text color or maximum length, and the IME action does not raise
    /// Completed, which it does in Xamarin.Forms.
    /// </summary>
    public class EntryRenderer : InputViewRenderer<Entry>
    {
        public EntryRenderer(Context context) : base(context)
        {
        }
    }
}
