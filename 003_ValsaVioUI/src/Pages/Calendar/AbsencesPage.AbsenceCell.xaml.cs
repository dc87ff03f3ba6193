/*
 * Builds, in code, the list cell for one absence: each call returns a new ViewCell whose
 * five-column Grid shows a from–to time range, a name, a tappable status glyph, a tappable note
 * glyph and a type icon. All of these are bound to the item's binding context. Fonts, colours and
 * converters are fetched through GetResource, which searches the entries in parentValues before
 * falling back to application resources. CreateFixBinding supplies the shared FontAttributes
 * binding on "Fix". Because every view and binding is created inside LoadDataTemplate, no two
 * cells share an instance.
 */
using System;
using MvvmCross.Forms.Presenters.Attributes;
using MvvmCross.Forms.Views;
using ValsaVio.Core.ViewModels.Calendar;
using ValsaVio.UI.Effects;
using ValsaVio.UI.Views;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using MvvmCross;


namespace ValsaVio.UI.Pages.Calendar
{
    public partial class AbsencesPage : MvxContentPage<AbsencesViewModel>, IAppLifecycleObserver
    {
        internal sealed partial class AbsenceTemplateLoader
        {
            /// <summary>
            /// Resources are looked up again on every call, so each new cell resolves them against
            /// whatever parentValues holds at that moment.
            /// </summary>
            internal object LoadDataTemplate()
            {
                var fromHours = new Span
                {
                    FontSize = GetResource<double>("FontSizeMedium")
                };
                // The hours and minutes of From are bound as separate spans so the hours can use
                // the medium font size while the separator and minutes use the small one.
                fromHours.SetBinding(Span.TextProperty, new Binding("From", stringFormat: "{0:hh}"));
                // Every time span except fromSeparator gets this binding, so they all switch font
                // attributes together with the item's Fix value; fromSeparator keeps the label's
                // default attributes.
                fromHours.SetBinding(Span.FontAttributesProperty, CreateFixBinding());

                // This span has fixed text and no bindings at all.
                var fromSeparator = new Span
                {
                    Text = ":",
                    FontSize = GetResource<double>("FontSizeSmall")
                };

                var fromMinutes = new Span
                {
                    FontSize = GetResource<double>("FontSizeSmall")
                };
                fromMinutes.SetBinding(Span.TextProperty, new Binding("From", stringFormat: "{0:mm}"));
                fromMinutes.SetBinding(Span.FontAttributesProperty, CreateFixBinding());

                var rangeSeparator = new Span
                {
                    Text = " - ",
                    FontSize = GetResource<double>("FontSizeSmall")
                };
                rangeSeparator.SetBinding(Span.FontAttributesProperty, CreateFixBinding());

                var toHours = new Span
                {
                    FontSize = GetResource<double>("FontSizeMedium")
                };
                // The To value is split the same way as From, so the seven spans read in order as
                // hours, ":", minutes, " - ", hours, ":", minutes.
                toHours.SetBinding(Span.TextProperty, new Binding("To", stringFormat: "{0:hh}"));
                toHours.SetBinding(Span.FontAttributesProperty, CreateFixBinding());

                var toSeparator = new Span
                {
                    Text = ":",
                    FontSize = GetResource<double>("FontSizeSmall")
                };
                toSeparator.SetBinding(Span.FontAttributesProperty, CreateFixBinding());

                var toMinutes = new Span
                {
                    FontSize = GetResource<double>("FontSizeSmall")
                };
                toMinutes.SetBinding(Span.TextProperty, new Binding("To", stringFormat: "{0:mm}"));
                toMinutes.SetBinding(Span.FontAttributesProperty, CreateFixBinding());

                // The spans are combined in one FormattedString so the whole range is a single
                // label in column 0; that column is Auto width and sizes to this text.
                var timeLabel = new Label
                {
                    Margin = new Thickness(0, 0, 0, 0),
                    VerticalTextAlignment = TextAlignment.Center,
                    FormattedText = new FormattedString
                    {
                        Spans =
                        {
                            fromHours,
                            fromSeparator,
                            fromMinutes,
                            rangeSeparator,
                            toHours,
                            toSeparator,
                            toMinutes
                        }
                    }
                };
                Grid.SetColumn(timeLabel, 0);

                // The name sits in the only Star column and takes whatever width the Auto columns
                // leave. TailTruncation keeps a long name on one line instead of pushing the icons
                // out.
                var nameLabel = new Label
                {
                    Margin = new Thickness(6, 0, 0, 0),
                    VerticalTextAlignment = TextAlignment.Center,
                    FontSize = GetResource<double>("FontSizeMedium"),
                    LineBreakMode = LineBreakMode.TailTruncation
                };
                Grid.SetColumn(nameLabel, 1);
                nameLabel.SetBinding(Label.TextProperty, new Binding("Name"));
                nameLabel.SetBinding(Label.FontAttributesProperty, CreateFixBinding());

                // The glyph is drawn in the font given by the fontAwesome5 resource. Only its
                // colour varies per item, coming from StatusColor through the ColorToForms
                // converter.
                var statusLabel = new ExtendedLabel
                {
                    Margin = new Thickness(6, 0, 0, 0),
                    Text = "\uF111",
                    FontSize = GetResource<double>("FontSizeSmall"),
                    FontFamily = GetResource<OnPlatform<string>>("fontAwesome5"),
                    HorizontalTextAlignment = TextAlignment.Center,
                    VerticalTextAlignment = TextAlignment.Center
                };
                Grid.SetColumn(statusLabel, 2);
                statusLabel.SetBinding(Label.TextColorProperty, new Binding("StatusColor", converter: GetResource<IValueConverter>("ColorToForms")));
                // The status glyph is shown only when HasStatusText is true.
                statusLabel.SetBinding(VisualElement.IsVisibleProperty, new Binding("HasStatusText"));
                // A tap runs ShowStatusCommand with the item's Model as parameter, and the added
                // effect supplies the ripple colour.
                statusLabel.SetBinding(ExtendedLabel.TapCommandProperty, new Binding("ShowStatusCommand"));
                statusLabel.SetBinding(ExtendedLabel.TapCommandParameterProperty, new Binding("Model"));
                statusLabel.Effects.Add(new TransparentSelectableEffect
                {
                    Color = GetResource<Color>("ColorEffectRipple")
                });

                // The note glyph has a fixed accent colour, unlike the status glyph.
                var noteLabel = new ExtendedLabel
                {
                    Margin = new Thickness(6, 0, 0, 0),
                    Text = "\uF05A",
                    FontFamily = GetResource<OnPlatform<string>>("fontAwesome5"),
                    FontSize = GetResource<double>("FontSizeLarge"),
                    HorizontalOptions = LayoutOptions.End,
                    HorizontalTextAlignment = TextAlignment.Center,
                    VerticalTextAlignment = TextAlignment.Center,
                    TextColor = GetResource<Color>("ColorAccent")
                };
                Grid.SetColumn(noteLabel, 3);
                // Visibility comes from Note through the StringToVisibility converter. A tap runs
                // ShowNoteCommand with Model, the same pattern as the status glyph.
                noteLabel.SetBinding(VisualElement.IsVisibleProperty, new Binding("Note", converter: GetResource<IValueConverter>("StringToVisibility")));
                noteLabel.SetBinding(ExtendedLabel.TapCommandProperty, new Binding("ShowNoteCommand"));
                noteLabel.SetBinding(ExtendedLabel.TapCommandParameterProperty, new Binding("Model"));
                noteLabel.Effects.Add(new TransparentSelectableEffect
                {
                    Color = GetResource<Color>("ColorEffectRipple")
                });

                // This label has no fixed text; the DetailTypeToIcon converter turns the item's
                // Type into its text, and HasIcon decides whether it is shown at all.
                var typeLabel = new Label
                {
                    Margin = new Thickness(6, 0, 0, 0),
                    FontFamily = GetResource<OnPlatform<string>>("fontAwesome5"),
                    FontSize = GetResource<double>("FontSizeLarge"),
                    HorizontalTextAlignment = TextAlignment.Center,
                    VerticalTextAlignment = TextAlignment.Center,
                    TextColor = GetResource<Color>("ColorAccent")
                };
                Grid.SetColumn(typeLabel, 4);
                typeLabel.SetBinding(Label.TextProperty, new Binding("Type", converter: GetResource<IValueConverter>("DetailTypeToIcon")));
                typeLabel.SetBinding(VisualElement.IsVisibleProperty, new Binding("HasIcon"));

                // The padding is 12 on the left and right, 6 on top and 3 on the bottom. Column
                // spacing is zero, so the only gaps between columns are the 6-unit left margins of
                // the last four labels.
                var grid = new Grid
                {
                    Padding = new Thickness(12, 6, 12, 3),

                    ColumnSpacing = 0,
                    RowSpacing = 0,
                    ColumnDefinitions =
                    {
                        new ColumnDefinition
                        {
                            // Of the five columns, only column 1 is Star. The others are Auto, so
                            // together with the margins they get their width first and the name
                            // gets the rest.
                            Width = new GridLength(1, GridUnitType.Auto)
                        },

                        new ColumnDefinition
                        {
                            Width = new GridLength(1, GridUnitType.Star)
                        },

                        new ColumnDefinition
                        {
                            Width = new GridLength(1, GridUnitType.Auto)
                        },

                        new ColumnDefinition
                        {
                            Width = new GridLength(1, GridUnitType.Auto)
                        },

                        new ColumnDefinition
                        {
                            Width = new GridLength(1, GridUnitType.Auto)
                        }
                    },
                    Children =
                    {
                        timeLabel,
                        nameLabel,
                        statusLabel,
                        noteLabel,
                        typeLabel
                    }
                };

                // The grid is wrapped in a ViewCell so the result can serve as a list row.
                return new ViewCell
                {
                    View = grid
                };
            }

            /// <summary>
            /// Each call builds a new Binding to "Fix", passed through the BooleanToFontAttributes
            /// converter resource, which is looked up again on every call.
            /// </summary>
            private Binding CreateFixBinding()
            {
                return new Binding("Fix", converter: GetResource<IValueConverter>("BooleanToFontAttributes"));
            }

            /// <summary>
            /// The entries in parentValues are checked in order, and the first VisualElement whose
            /// Resources contain the key wins; entries that are not VisualElements, or whose
            /// Resources are null, are skipped. If none match, Application.Current.Resources is
            /// read by indexer, so a key missing there throws. The cast to T must match the stored
            /// type; for example, GetResource&lt;double&gt;("FontSizeMedium") needs a boxed double.
            /// </summary>
            private T GetResource<T>(string key)
            {
                foreach (var parent in parentValues)
                {
                    if (parent is VisualElement element && element.Resources != null && element.Resources.TryGetValue(key, out var resource))
                        return (T)resource;
                }

                return (T)Application.Current.Resources[key];
            }
        }
    }
}
