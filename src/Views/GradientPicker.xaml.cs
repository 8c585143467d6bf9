/*
 * Edits a LinearGradientBrush on a private working copy and publishes it to the Brush dependency
 * property only when Apply is pressed. When Brush is set, OnBrushChanged clones it into
 * LinearGradientData, which wraps each GradientStop in a GradientStopWrapper and exposes stops,
 * start and end points as bindable properties. Edits change the working brush directly, and its
 * Changed event sets HasChanges, which enables Undo and Apply. Apply publishes the working brush,
 * or null when it has no stops. Revert re-clones the published brush.
 */
using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Media;

namespace WorkParamConfigToolWPF.Views
{
    /// <summary>
    /// UI for creating LinearGradientBrush objects.
    /// </summary>
    public partial class GradientPicker : UserControl
    {
        /// <summary>
        /// Provides Brush changes as notifications.
        /// </summary>
        private readonly LinearGradientData _gradientData;

        #region Gradient Brush Dependency Property

        /// <summary>
        /// Only the change callback is set, so Brush defaults to null and the picker has no working
        /// brush until a brush is assigned.
        /// </summary>
        public static readonly DependencyProperty BrushProperty = DependencyProperty.Register("Brush",
            typeof(LinearGradientBrush), typeof(GradientPicker),
            new FrameworkPropertyMetadata
            {
                PropertyChangedCallback = OnBrushChanged
            });

        /// <summary>
        /// A LinearGradientBrush.
        /// </summary>
        public LinearGradientBrush Brush
        {
            get => (LinearGradientBrush)GetValue(BrushProperty);
            set => SetValue(BrushProperty, value);
        }

        #endregion Gradient Brush Dependency Property

        /// <summary>
        /// Initializes a new GradientPicker.
        /// </summary>
        public GradientPicker()
        {
            // Every binding below names _gradientData as its Source, so none depends on the
            // control's DataContext. The preview falls back to gray while the working brush is
            // null.
            InitializeComponent();

            // Initialize Gradient Data.
            _gradientData = new LinearGradientData();

            // Bind everything.
            rectPreview.SetBinding(System.Windows.Shapes.Shape.FillProperty, new Binding("Brush")
            {
                TargetNullValue = Brushes.Gray,
                Source = _gradientData
            });
            // The point boxes update on every keystroke. ValidatesOnExceptions turns the
            // FormatException from ParsePoint into a validation error instead of an unhandled
            // exception.
            txtStart.SetBinding(TextBox.TextProperty, new Binding("StartPoint")
            {
                UpdateSourceTrigger = UpdateSourceTrigger.PropertyChanged,
                ValidatesOnExceptions = true,
                Mode = BindingMode.TwoWay,
                Source = _gradientData
            });
            txtEnd.SetBinding(TextBox.TextProperty, new Binding("EndPoint")
            {
                UpdateSourceTrigger = UpdateSourceTrigger.PropertyChanged,
                ValidatesOnExceptions = true,
                Mode = BindingMode.TwoWay,
                Source = _gradientData
            });
            listStops.SetBinding(ItemsControl.ItemsSourceProperty, new Binding("Stops")
            {
                Source = _gradientData
            });
            // Undo and Apply are enabled only while HasChanges is true. OnBrushModified sets it,
            // and Apply, Revert and OnBrushChanged clear it.
            btnUndo.SetBinding(IsEnabledProperty, new Binding("HasChanges")
            {
                Source = _gradientData
            });
            btnApply.SetBinding(IsEnabledProperty, new Binding("HasChanges")
            {
                Source = _gradientData
            });
        }

        #region Event Handlers
        private void OnDeleteStopButtonClick(object sender, RoutedEventArgs e)
        {
            // Each delete button carries its stop wrapper in Tag. Removing the wrapper from Stops
            // raises CollectionChanged, which also takes the underlying GradientStop out of the
            // working brush.
            if (((Button)sender).Tag is GradientStopWrapper gradientStop)
            {
                // Bubble removal to data.
                _gradientData.Stops.Remove(gradientStop);
            }
        }

        private readonly Point _DefaultStart = new Point(0.5, 0.0);
        private readonly Point _DefaultEnd = new Point(0.5, 1.0);
        private void OnAddStopButtonClick(object sender, RoutedEventArgs e)
        {
            // The Stops handler writes into the working brush, so with none yet, an empty brush
            // running from top centre to bottom centre is created first.
            if (_gradientData.Brush == null)
            {
                _gradientData.Brush = new LinearGradientBrush(new GradientStopCollection(), _DefaultStart, _DefaultEnd);
            }
            // The new white stop keeps the default offset 0. Adding it to the brush raises
            // Changed, so HasChanges becomes true.
            _gradientData.Stops.Add(new GradientStopWrapper(new GradientStop
            {
                Color = Colors.White
            })
            );
        }

        private void OnApplyButtonClick(object sender, RoutedEventArgs e)
        {
            // The working brush itself is published, not a copy. Setting Brush runs
            // OnBrushChanged, which swaps in a fresh clone, so later edits do not touch the
            // published brush. A brush with zero stops publishes null.
            Brush = _gradientData.Brush != null && _gradientData.Brush.GradientStops.Any() ? _gradientData.Brush : null;
            // This still matters because OnBrushChanged does not run when the published value is
            // unchanged, for example when null is published over null.
            _gradientData.HasChanges = false;
        }

        private void OnRevertButtonClick(object sender, RoutedEventArgs e)
        {
            // Discards edits by loading a clone of the published Brush. A null Brush leaves the
            // picker with no stops and no point texts.
            _gradientData.Brush = Brush != null ? Brush.CloneCurrentValue() : null;
            _gradientData.HasChanges = false;
        }
        #endregion Event Handlers

        /// <summary>
        /// Works on a clone of the published brush, so edits reach Brush only through Apply. A new
        /// Brush replaces any unapplied edits, so nothing is left to apply or undo.
        /// </summary>
        private static void OnBrushChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var picker = (GradientPicker)d;
            LinearGradientBrush b = (LinearGradientBrush)e.NewValue;
            // CloneCurrentValue returns an unfrozen copy, so even a frozen brush assigned from
            // outside can be edited.
            picker._gradientData.Brush = b != null ? b.CloneCurrentValue() : null;
            picker._gradientData.HasChanges = false;
        }

        #region Helper Classes
        /// <summary>
        /// Exposes one GradientStop to the stop list, with its colour editable as text or as
        /// separate R, G and B bytes. Offset writes straight to the stop without raising
        /// PropertyChanged.
        /// </summary>
        private class GradientStopWrapper : INotifyPropertyChanged
        {
            /// <summary>
            /// Encapsulated object.
            /// </summary>
            private readonly GradientStop _gradientStop;
            private string _color;

            public GradientStopWrapper(GradientStop gradientStop)
            {
                _gradientStop = gradientStop;
                // _color caches the text shown in ColorText, so typed text that fails to parse can
                // stay in the box.
                _color = new ColorConverter().ConvertToString(_gradientStop.Color);
            }

            public double Offset
            {
                get => _gradientStop.Offset;
                set => _gradientStop.Offset = value;
            }

            public Color Color => _gradientStop.Color;

            public string ColorText
            {
                get => _color;
                set
                {
                    // The text is stored before parsing, so invalid input stays visible while
                    // ParseColor throws. If the parsed colour differs from the current one,
                    // UpdateColor rewrites the text from the converter. If the colour is the same,
                    // for example '#ff0000ff' typed over that same blue, the typed text is kept.
                    if (value != _color)
                    {
                        _color = value;

                        var color = ParseColor(value);

                        // The callback replaces the whole colour rather than a single channel.
                        UpdateColor((ref Color c) => c = color);
                    }
                }
            }

            public byte R
            {
                get => _gradientStop.Color.R;
                // Each byte setter changes one channel of a copy and lets UpdateColor decide
                // whether anything changed. Setting R to its current value, for example, raises
                // nothing.
                set => UpdateColor((ref Color c) => c.R = value);
            }

            public byte G
            {
                get => _gradientStop.Color.G;
                set => UpdateColor((ref Color c) => c.G = value);
            }

            public byte B
            {
                get => _gradientStop.Color.B;
                set => UpdateColor((ref Color c) => c.B = value);
            }

            /// <summary>
            /// The empty delegate lets PropertyChanged be raised without a null check.
            /// </summary>
            public event PropertyChangedEventHandler PropertyChanged = delegate { };

            /// <summary>
            /// Lets LinearGradientData add or remove the wrapped stop in the brush's GradientStops.
            /// </summary>
            internal GradientStop Stop => _gradientStop;

            /// <summary>
            /// Generalized helper method for modifiying a color that notifies updates to all the necessary properties.
            /// </summary>
            /// <param name="updateColor">A callback providing a reference to the old color expecting a new color in return.</param>
            private void UpdateColor(UpdateColorCallback updateColor)
            {
                // Store the original color.
                var color = _gradientStop.Color;

                // Apply the updated color.
                updateColor(ref color);

                // Check if the color changed.
                if (color != _gradientStop.Color)
                {
                    // Store the new color.
                    _gradientStop.Color = color;

                    // Update the color text.
                    _color = new ColorConverter().ConvertToString(_gradientStop.Color);

                    // Bubble updates.
                    PropertyChanged(this, new PropertyChangedEventArgs("ColorText"));
                    // Color is a struct, so the callback edits a local copy, and the stop is
                    // written once, which also raises the brush's Changed event. All five colour
                    // views are notified because changing one alters the others; setting R, for
                    // example, also changes Color and ColorText.
                    PropertyChanged(this, new PropertyChangedEventArgs("Color"));
                    PropertyChanged(this, new PropertyChangedEventArgs("R"));
                    PropertyChanged(this, new PropertyChangedEventArgs("G"));
                    PropertyChanged(this, new PropertyChangedEventArgs("B"));
                }
            }

            /// <summary>
            /// Helper method that validates the color string.
            /// </summary>
            private Color ParseColor(string s)
            {
                try
                {
                    // Only text that starts with '#' and is at least 9 characters long reaches the
                    // converter. '#AARRGGBB' passes, while '#RRGGBB' and named colours are
                    // rejected.
                    if (string.IsNullOrEmpty(s) || s.Length < 9 || !s.StartsWith("#"))
                    {
                        throw new FormatException();
                    }
                    return (Color)ColorConverter.ConvertFromString(s);
                }
                catch (Exception)
                {
                    // Any failure, including a converter error, is rethrown as one Exception
                    // carrying the format hint. The ColorText setter does not catch it, so it
                    // reaches the caller.
                    throw new Exception("Invalid Color string. Please use '#AARRGGBB' HEX format.");
                }
            }

            /// <summary>
            /// A Callback for applying changes the color.
            /// </summary>
            private delegate void UpdateColorCallback(ref Color color);
        }

        /// <summary>
        /// Helper class the encapsulates the gradient data.
        /// </summary>
        private class LinearGradientData : INotifyPropertyChanged
        {
            /// <summary>
            /// Encapsulated brush.
            /// </summary>
            private LinearGradientBrush _brush;

            private bool _hasChanges;
            private string _startPoint;
            private string _endPoint;

            /// <summary>
            /// Stops is the list the UI edits, and its handler mirrors removals and additions into
            /// the brush's GradientStops. It therefore needs _brush to be non-null whenever
            /// wrappers are added or removed.
            /// </summary>
            public LinearGradientData()
            {
                Stops = new ObservableCollection<GradientStopWrapper>();
                Stops.CollectionChanged += (s, e) =>
                {
                    // Reset events from Stops.Clear carry no OldItems, so clearing the wrappers in
                    // the Brush setter leaves the old brush's stops in place.
                    if (e.OldItems != null)
                    {
                        // Remove unused stops.
                        foreach (GradientStopWrapper wrapper in e.OldItems)
                        {
                            _brush.GradientStops.Remove(wrapper.Stop);
                        }
                    }

                    if (e.NewItems != null)
                    {
                        // Add missing stops.
                        foreach (GradientStopWrapper wrapper in e.NewItems)
                        {
                            // The Brush setter wraps stops that are already in the brush. Without
                            // this check, each of those stops would be added a second time.
                            if (!_brush.GradientStops.Contains(wrapper.Stop))
                            {
                                _brush.GradientStops.Add(wrapper.Stop);
                            }
                        }
                    }
                };
            }

            public LinearGradientBrush Brush
            {
                get => _brush;
                set
                {
                    // Replacing the working brush rebuilds the wrappers, moves the Changed hook
                    // from the old brush to the new one and regenerates both point texts.
                    if (_brush != value)
                    {
                        // Clear all stop wrappers.
                        Stops.Clear();

                        // Unhook the replaced brush, which Apply may have published.
                        if (_brush != null)
                        {
                            _brush.Changed -= OnBrushModified;
                        }

                        // Update brush.
                        _brush = value;
                        // Changed is hooked only after the wrappers are built, and those additions
                        // add nothing to the brush, so loading a brush never sets HasChanges.
                        if (_brush != null)
                        {
                            // Create wrappers for each stop.
                            foreach (GradientStop stop in _brush.GradientStops)
                            {
                                Stops.Add(new GradientStopWrapper(stop));
                            }
                            // Hook brush changes.
                            _brush.Changed += OnBrushModified;
                        }

                        // Notify that brush changed.
                        PropertyChanged(this, new PropertyChangedEventArgs("Brush"));

                        // Update start point.
                        _startPoint = _brush != null ? PointToString(_brush.StartPoint) : null;
                        // The backing fields were set directly, bypassing the setters and their
                        // parsing, so notifications follow by hand. A null brush leaves both texts
                        // null.
                        PropertyChanged(this, new PropertyChangedEventArgs("StartPoint"));

                        // Update end point.
                        _endPoint = _brush != null ? PointToString(_brush.EndPoint) : null;
                        PropertyChanged(this, new PropertyChangedEventArgs("EndPoint"));
                    }
                }
            }

            /// <summary>
            /// Any change to the stops, colours or points of the current brush sets HasChanges.
            /// </summary>
            private void OnBrushModified(object sender, EventArgs e)
            {
                HasChanges = true;
            }

            public string StartPoint
            {
                get => _startPoint;
                set
                {
                    // Point edits are ignored while there is no working brush.
                    if (_brush == null)
                    {
                        return;
                    }

                    // The text is stored before parsing, so a malformed entry stays in the box
                    // while ParsePoint throws. For example, '0.5,1' moves the start to (0.5, 1),
                    // while '0.5' is kept as text and the brush is untouched.
                    if (value != _startPoint)
                    {
                        // Store the new value.
                        _startPoint = value;

                        // Parse the value.
                        var point = ParsePoint(value);

                        // Check if changed.
                        if (_brush.StartPoint != point)
                        {
                            // Apply the value.
                            _brush.StartPoint = point;

                            // Notify of change.
                            PropertyChanged(this, new PropertyChangedEventArgs("StartPoint"));
                        }
                    }
                }
            }

            public string EndPoint
            {
                get => _endPoint;
                set
                {
                    if (_brush == null)
                    {
                        return;
                    }
                    // Same steps as StartPoint, applied to the brush's EndPoint.
                    if (value != _endPoint)
                    {
                        // Store the new value.
                        _endPoint = value;

                        // Parse the value.
                        var point = ParsePoint(value);

                        // Check if changed.
                        if (_brush.EndPoint != point)
                        {
                            // Apply the value.
                            _brush.EndPoint = point;

                            // Notify of change.
                            PropertyChanged(this, new PropertyChangedEventArgs("EndPoint"));
                        }
                    }
                }
            }

            public bool HasChanges
            {
                get => _hasChanges;
                set
                {
                    // Notifies only on a real change, so a run of brush edits raises a single
                    // notification.
                    if (_hasChanges != value)
                    {
                        _hasChanges = value;
                        PropertyChanged(this, new PropertyChangedEventArgs("HasChanges"));
                    }
                }
            }

            /// <summary>
            /// The private setter keeps the constructor's CollectionChanged hook attached to this
            /// one collection.
            /// </summary>
            public ObservableCollection<GradientStopWrapper> Stops { get; private set; }

            public event PropertyChangedEventHandler PropertyChanged = delegate { };

            private string PointToString(Point point)
            {
                // Invariant culture and a comma separator keep this text readable by ParsePoint.
                // For example, (0.5, 1) becomes '0.5,1' even where the local decimal mark is a
                // comma.
                return point.X.ToString(System.Globalization.CultureInfo.InvariantCulture) + "," + point.Y.ToString(System.Globalization.CultureInfo.InvariantCulture);
            }

            /// <summary>
            /// Helper method that validates the point string.
            /// </summary>
            private Point ParsePoint(string s)
            {
                if (!string.IsNullOrEmpty(s))
                {
                    var parts = s.Split(',');
                    if (parts.Length == 2)
                    {
                        // A part ending in '.', such as in '1.,2', is rejected before parsing.
                        if (!parts.Any(x => x.EndsWith(".")))
                        {
                            // Other bad parts, such as the empty string from '0.5,', make
                            // double.Parse throw its own FormatException instead of the one below.
                            double x = double.Parse(parts[0], System.Globalization.CultureInfo.InvariantCulture);
                            double y = double.Parse(parts[1], System.Globalization.CultureInfo.InvariantCulture);
                            return new Point(x, y);
                        }
                    }
                }
                // Null, empty text and any text without exactly one comma end here.
                throw new FormatException("Invalid Point string. Please use '0.0,0.0' format");
            }
        }
        #endregion
    }
}
