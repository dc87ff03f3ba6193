/*
 * Shows one appointment detail item as a grid row: a start–end time, a name, an optional note, and
 * up to three tappable icons. A static constructor fills one shared memory cache with value
 * converters, and static properties read them back by key. The constructor builds the fixed layout
 * once, and the showNote flag decides whether the note label exists at all. Each time the binding
 * context changes to a new item, the item's values are written straight into the labels by calling
 * the converters in code, not through data bindings.
 */
using Microsoft.Extensions.Caching.Memory;
using MvvmCross;
using ValsaVio.Core.ViewModels;
using ValsaVio.Core.ViewModels.Calendar.Items;
using ValsaVio.UI.Effects;
using ValsaVio.UI.ValueConverters;
using ValsaVio.UI.Views;
using System;
using Xamarin.Forms;
using static ValsaVio.UI.ValueConverters.ValueConverterExtensions;

namespace ValsaVio.UI.Pages.Calendar.Details
{
    [MvvmCross.PreserveAttribute(AllMembers = true)]
    public partial class AppointmentDetailItemView : Grid
    {
        /// <summary>
        /// One cache shared by every instance. The static constructor runs before any instance or
        /// static member is used, so the getters below find their entries. Each getter's key must
        /// match the key used in Set exactly.
        /// </summary>
        protected static readonly IMemoryCache sConvertersCache = new MemoryCache(new MemoryCacheOptions());
        protected static IValueConverter ColorToForms => sConvertersCache.Get<IValueConverter>("ColorToForms");
        protected static IValueConverter StringToVisibility => sConvertersCache.Get<IValueConverter>("StringToVisibility");
        protected static IValueConverter BooleanToFontAttributes => sConvertersCache.Get<IValueConverter>("BooleanToFontAttributes");
        protected static IValueConverter BooleanToFontAttributesBold => sConvertersCache.Get<IValueConverter>("BooleanToFontAttributesBold");
        protected static IValueConverter EnumerableToVisibility => sConvertersCache.Get<IValueConverter>("EnumerableToVisibility");
        protected static IValueConverter DetailTypeToIcon => sConvertersCache.Get<IValueConverter>("DetailTypeToIcon");

        /// <summary>
        /// Gives column span 2 when the note is empty and 1 otherwise, so the name can take over
        /// the empty note column.
        /// </summary>
        protected static IValueConverter StringToNameColumnSpan => sConvertersCache.Get<IValueConverter>("StringToNameColumnSpan");

        /// <summary>
        /// Registers each converter under its key. None of the Set calls gives an expiration.
        /// </summary>
        static AppointmentDetailItemView()
        {
            sConvertersCache.Set<ColorToFormsConverter>("ColorToForms", new ColorToFormsConverter());

            sConvertersCache.Set("StringToVisibility", new StringTemplatedConverter<bool>
            {
                EmptyString = false,
                NotEmptyString = true
            });

            sConvertersCache.Set("BooleanToFontAttributes", new BooleanTemplatedConverter<FontAttributes>
            {
                True = FontAttributes.Bold,
                False = FontAttributes.None
            });

            // Unlike BooleanToFontAttributes, both results here include Italic, and true adds
            // Bold.
            sConvertersCache.Set("BooleanToFontAttributesBold", new BooleanTemplatedConverter<FontAttributes>
            {
                True = FontAttributes.Bold | FontAttributes.Italic,
                False = FontAttributes.Italic
            });

            sConvertersCache.Set("EnumerableToVisibility", new EnumerableTemplatedConverter<bool>
            {
                Empty = false,
                NotEmpty = true
            });

            // Turns an item's Type into a glyph string drawn in the fontAwesome5 font that
            // LabelDetailTypeIcon uses.
            sConvertersCache.Set<DetailsTemplatedConverter<string>>("DetailTypeToIcon", new DetailsTemplatedConverter<string>
            {
                Staff = "\uF183",
                Inventory = "\uF3FD",
                ExternalService = "",
                Event = ""
            });

            sConvertersCache.Set("StringToNameColumnSpan", new StringTemplatedConverter<int>
            {
                EmptyString = 2,
                NotEmptyString = 1
            });
        }

        /// <summary>
        /// Static and writable. Changes reach only views built or re-bound afterwards, because the
        /// values are read in the constructor and in OnBindingContextChanged.
        /// </summary>
        protected static double sFontSizeLarge = 18;
        protected static double sFontSizeMedium = 14;
        protected static double sFontSizeSmall = 12;

        protected Label LabelTime { get; }
        protected Label LabelName { get; }
        protected Label LabelNote { get; }
        protected ExtendedLabel LabelStatusIcon { get; }
        protected ExtendedLabel LabelNoteIcon { get; }
        protected Label LabelDetailTypeIcon { get; }
        /// <summary>
        /// Fixed at construction. When false, LabelNote is never created and stays null, so every
        /// use of it is guarded by this flag.
        /// </summary>
        protected bool ShowNote { get; }

        /// <summary>
        /// The row's item, taken from BindingContext when it changes.
        /// </summary>
        public DetailsItemViewModel ViewModel { get; private set; }

        public AppointmentDetailItemView(bool showNote)
        {
            ShowNote = showNote;
            // Column 0 holds the time and sizes to fit it. Columns 1 and 2 share the leftover
            // width equally between name and note. Columns 3–5 size to the status, note and
            // detail-type icons.
            ColumnDefinitions = new ColumnDefinitionCollection
            {
                new ColumnDefinition{ Width = GridLength.Auto },
                new ColumnDefinition{ Width = GridLength.Star },
                new ColumnDefinition{ Width = GridLength.Star },
                new ColumnDefinition{ Width = GridLength.Auto },
                new ColumnDefinition{ Width = GridLength.Auto },
                new ColumnDefinition{ Width = GridLength.Auto }
            };
            // Time, name and note span both rows and are centred vertically. The icons sit in row
            // 0 only.
            RowDefinitions = new RowDefinitionCollection
            {
                new RowDefinition{ Height = GridLength.Auto },
                new RowDefinition{ Height = GridLength.Auto }
            };
            ColumnSpacing = 0;
            RowSpacing = 0;

            Children.Add(LabelTime = new Label
            {
                VerticalTextAlignment = TextAlignment.Center
            });

            SetColumn(LabelTime, 0);
            SetRow(LabelTime, 0);
            SetRowSpan(LabelTime, 2);

            Children.Add(LabelName = new Label
            {
                Margin = new Thickness(6, 0, 0, 0),
                VerticalTextAlignment = TextAlignment.Center,
                FontSize = sFontSizeMedium
            });

            SetColumn(LabelName, 1);
            SetRow(LabelName, 0);
            SetRowSpan(LabelName, 2);

            // Without a note column, the name always fills columns 1 and 2.
            if (!ShowNote)
            {
                SetColumnSpan(LabelName, 2);
            }

            if (ShowNote)
            {
                Children.Add(LabelNote = new Label
                {
                    Margin = new Thickness(6, 0, 0, 0),
                    VerticalTextAlignment = TextAlignment.Center,
                    FontSize = sFontSizeMedium
                });

                SetColumn(LabelNote, 2);
                SetRow(LabelNote, 0);
                SetRowSpan(LabelNote, 2);
            }

            Children.Add(LabelStatusIcon = new ExtendedLabel
            {
                Text = "\uF111", // fa fa-circle
                Margin = new Thickness(6, 0, 0, 0),
                FontSize = sFontSizeSmall,
                FontFamily = (OnPlatform<string>)Application.Current.Resources["fontAwesome5"],
                HorizontalTextAlignment = TextAlignment.Center,
                VerticalTextAlignment = TextAlignment.Center
            });

            // Makes the icon selectable, with the app's ripple colour as the effect colour.
            LabelStatusIcon.Effects.Add(new TransparentSelectableEffect
            {
                Color = (Color)Application.Current.Resources["ColorEffectRipple"]
            });

            // The status icon's colour, visibility and tap command are set per item in
            // OnBindingContextChanged.
            SetColumn(LabelStatusIcon, 3);
            SetRow(LabelStatusIcon, 0);

            Children.Add(LabelNoteIcon = new ExtendedLabel
            {
                Text = "\uF05A", // fa fa-info-circle
                Margin = new Thickness(6, 0, 0, 0),
                FontSize = sFontSizeLarge,
                FontFamily = (OnPlatform<string>)Application.Current.Resources["fontAwesome5"],
                HorizontalOptions = LayoutOptions.End,
                HorizontalTextAlignment = TextAlignment.Center,
                VerticalTextAlignment = TextAlignment.Center,
                TextColor = (Color)Application.Current.Resources["ColorAccent"]
            });

            LabelNoteIcon.Effects.Add(new TransparentSelectableEffect
            {
                Color = (Color)Application.Current.Resources["ColorEffectRipple"]
            });

            SetColumn(LabelNoteIcon, 4);
            SetRow(LabelNoteIcon, 0);

            // Gets its glyph text from DetailTypeToIcon when an item is bound.
            Children.Add(LabelDetailTypeIcon = new Label
            {
                Margin = new Thickness(6, 0, 0, 0),
                FontSize = sFontSizeLarge,
                FontFamily = (OnPlatform<string>)Application.Current.Resources["fontAwesome5"],
                HorizontalTextAlignment = TextAlignment.Center,
                VerticalTextAlignment = TextAlignment.Center,
                TextColor = (Color)Application.Current.Resources["ColorAccent"]
            });

            LabelDetailTypeIcon.Effects.Add(new TransparentSelectableEffect
            {
                Color = (Color)Application.Current.Resources["ColorEffectRipple"]
            });

            SetColumn(LabelDetailTypeIcon, 5);
            SetRow(LabelDetailTypeIcon, 0);
        }

        /// <summary>
        /// Writes every per-item value here because nothing is bound declaratively, so a recycled
        /// view shows the new item only after this runs.
        /// </summary>
        protected override void OnBindingContextChanged()
        {
            base.OnBindingContextChanged();

            // Reference comparison, so re-setting the same item skips the rebuild.
            if (ViewModel == BindingContext)
            {
                return;
            }

            // Only ViewModel is cleared. The labels keep whatever they last showed.
            if (BindingContext == null)
            {
                ViewModel = null;
                return;
            }

            // A direct cast, so any other BindingContext type throws InvalidCastException.
            ViewModel = (DetailsItemViewModel)BindingContext;

            // A fresh FormattedString replaces the old one, so spans don't pile up when the view
            // is re-bound.
            LabelTime.FormattedText = new FormattedString();
            // Hours use the medium size and the separators and minutes use the small size, so the
            // hour stands out. For 09:05–10:30 the spans are "09" (medium), ":", "05", " - ", "10"
            // (medium), ":" and "30". Every span is bold when Fix is true.
            LabelTime.FormattedText.Spans.Add(new Span
            {
                Text = ViewModel.From.ToString("hh"),
                FontSize = sFontSizeMedium,
                FontAttributes = BooleanToFontAttributes.SimpleConvert<FontAttributes>(ViewModel.Fix)
            });

            LabelTime.FormattedText.Spans.Add(new Span
            {
                Text = ":",
                FontSize = sFontSizeSmall,
                FontAttributes = BooleanToFontAttributes.SimpleConvert<FontAttributes>(ViewModel.Fix)
            });

            LabelTime.FormattedText.Spans.Add(new Span
            {
                Text = ViewModel.From.ToString("mm"),
                FontSize = sFontSizeSmall,
                FontAttributes = BooleanToFontAttributes.SimpleConvert<FontAttributes>(ViewModel.Fix)
            });

            LabelTime.FormattedText.Spans.Add(new Span
            {
                Text = " - ",
                FontSize = sFontSizeSmall,
                FontAttributes = BooleanToFontAttributes.SimpleConvert<FontAttributes>(ViewModel.Fix)
            });

            LabelTime.FormattedText.Spans.Add(new Span
            {
                Text = ViewModel.To.ToString("hh"),
                FontSize = sFontSizeMedium,
                FontAttributes = BooleanToFontAttributes.SimpleConvert<FontAttributes>(ViewModel.Fix)
            });

            LabelTime.FormattedText.Spans.Add(new Span
            {
                Text = ":",
                FontSize = sFontSizeSmall,
                FontAttributes = BooleanToFontAttributes.SimpleConvert<FontAttributes>(ViewModel.Fix)
            });

            LabelTime.FormattedText.Spans.Add(new Span
            {
                Text = ViewModel.To.ToString("mm"),
                FontSize = sFontSizeSmall,
                FontAttributes = BooleanToFontAttributes.SimpleConvert<FontAttributes>(ViewModel.Fix)
            });

            // Recomputed for every item because the column span from the last item stays set. For
            // example, an empty Note gives span 2 and "Call back" gives span 1.
            if (ShowNote)
            {
                SetColumnSpan(LabelName, StringToNameColumnSpan.SimpleConvert<int>(ViewModel.Note));
            }

            LabelName.Text = ViewModel.Name;
            // Uses the same Fix-to-bold rule as the time spans.
            LabelName.FontAttributes = BooleanToFontAttributes.SimpleConvert<FontAttributes>(ViewModel.Fix);
            
            if (ShowNote)
            {
                LabelNote.Text = ViewModel.Note;
            }

            LabelStatusIcon.TextColor = ColorToForms.SimpleConvert<Color>(ViewModel.StatusColor);
            LabelStatusIcon.IsVisible = ViewModel.HasStatusText;
            // Tapping passes the item's Model as the command parameter. The note icon below does
            // the same.
            LabelStatusIcon.TapCommand = ViewModel.ShowStatusCommand;
            LabelStatusIcon.TapCommandParameter = ViewModel.Model;

            // The note icon shows only when Note is non-empty. It does not depend on ShowNote.
            LabelNoteIcon.IsVisible = StringToVisibility.SimpleConvert<bool>(ViewModel.Note);
            LabelNoteIcon.TapCommand = ViewModel.ShowNoteCommand;
            LabelNoteIcon.TapCommandParameter = ViewModel.Model;

            LabelDetailTypeIcon.Text = DetailTypeToIcon.SimpleConvert<string>(ViewModel.Type);
            // Visibility comes from HasIcon alone, separate from whatever glyph the converter
            // returned.
            LabelDetailTypeIcon.IsVisible = ViewModel.HasIcon;
        }
    }
}
