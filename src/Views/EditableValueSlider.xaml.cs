/*
 * Shows a value together with its lower and upper limits as dependency properties, and lets
 * buttons step each of the three up or down by StepSize. A headline, a unit and an optional image
 * can also be shown. Min, Max and Value bind two-way by default, so every button step flows back
 * to a bound source.
 */
using System.Windows;
using System.Windows.Controls;

namespace WorkParamConfigToolWPF.Views
{
    /// <summary>
    /// Slider whose value and limits can be stepped with buttons.
    /// </summary>
    public partial class EditableValueSlider : UserControl
    {
        /// <summary>
        /// Min, Max and Value register BindsTwoWayByDefault, so a plain XAML binding writes button
        /// steps back to its source without Mode=TwoWay.
        /// </summary>
        public static readonly DependencyProperty MinProperty = DependencyProperty.Register("Min",
            typeof(double), typeof(EditableValueSlider),
            new FrameworkPropertyMetadata(0d, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault));

        public static readonly DependencyProperty MaxProperty = DependencyProperty.Register("Max",
            typeof(double), typeof(EditableValueSlider),
            new FrameworkPropertyMetadata(0d, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault));

        public static readonly DependencyProperty ValueProperty = DependencyProperty.Register("Value",
            typeof(double), typeof(EditableValueSlider),
            new FrameworkPropertyMetadata(0d, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault));

        /// <summary>
        /// StepSize defaults to 0, so every step button leaves its value unchanged until a step
        /// size is set.
        /// </summary>
        public static readonly DependencyProperty StepSizeProperty = DependencyProperty.Register("StepSize",
            typeof(double), typeof(EditableValueSlider), new PropertyMetadata(0d));

        public static readonly DependencyProperty BigStepSizeProperty = DependencyProperty.Register("BigStepSize",
            typeof(double), typeof(EditableValueSlider), new PropertyMetadata(0d));

        /// <summary>
        /// Unit defaults to an empty string rather than null.
        /// </summary>
        public static readonly DependencyProperty UnitProperty = DependencyProperty.Register("Unit",
            typeof(string), typeof(EditableValueSlider), new PropertyMetadata(""));

        /// <summary>
        /// AllowMinMaxEditing, AllowStepSizeAndUnitEditing and ShowEditButtons are plain bool flags
        /// that all default to false.
        /// </summary>
        public static readonly DependencyProperty AllowMinMaxEditingProperty = DependencyProperty.Register("AllowMinMaxEditing",
            typeof(bool), typeof(EditableValueSlider), new UIPropertyMetadata(false));

        public static readonly DependencyProperty AllowStepSizeAndUnitEditingProperty = DependencyProperty.Register("AllowStepSizeAndUnitEditing",
            typeof(bool), typeof(EditableValueSlider), new FrameworkPropertyMetadata(false));

        public static readonly DependencyProperty ShowEditButtonsProperty = DependencyProperty.Register("ShowEditButtons",
            typeof(bool), typeof(EditableValueSlider), new PropertyMetadata(false));

        /// <summary>
        /// The callback is an explicit null, so Headline is a plain string property with a null
        /// default.
        /// </summary>
        public static readonly DependencyProperty HeadlineProperty = DependencyProperty.Register("Headline",
            typeof(string), typeof(EditableValueSlider), new PropertyMetadata((PropertyChangedCallback)null));

        /// <summary>
        /// Only Image has a change callback, because its value decides whether the image element is
        /// shown.
        /// </summary>
        public static readonly DependencyProperty ImageProperty = DependencyProperty.Register("Image",
            typeof(object), typeof(EditableValueSlider), new PropertyMetadata(null, ImageChanged));

        public EditableValueSlider()
        {
            InitializeComponent();
            // ImageChanged does not run for the default null value, so the image starts collapsed
            // here.
            _image.Visibility = Visibility.Collapsed;
        }

        /// <summary>
        /// These CLR wrappers only forward to GetValue and SetValue. Bindings and styles set the
        /// dependency property directly and bypass them, so logic placed in these accessors would
        /// not run on bound updates.
        /// </summary>
        public double Min
        {
            get => (double)GetValue(MinProperty);
            set => SetValue(MinProperty, value);
        }

        public double Max
        {
            get => (double)GetValue(MaxProperty);
            set => SetValue(MaxProperty, value);
        }

        public double Value
        {
            get => (double)GetValue(ValueProperty);
            set => SetValue(ValueProperty, value);
        }

        public double StepSize
        {
            get => (double)GetValue(StepSizeProperty);
            set => SetValue(StepSizeProperty, value);
        }

        public double BigStepSize
        {
            get => (double)GetValue(BigStepSizeProperty);
            set => SetValue(BigStepSizeProperty, value);
        }

        public string Unit
        {
            get => (string)GetValue(UnitProperty);
            set => SetValue(UnitProperty, value);
        }

        public bool AllowMinMaxEditing
        {
            get => (bool)GetValue(AllowMinMaxEditingProperty);
            set => SetValue(AllowMinMaxEditingProperty, value);
        }

        public bool AllowStepSizeAndUnitEditing
        {
            get => (bool)GetValue(AllowStepSizeAndUnitEditingProperty);
            set => SetValue(AllowStepSizeAndUnitEditingProperty, value);
        }

        public bool ShowEditButtons
        {
            get => (bool)GetValue(ShowEditButtonsProperty);
            set => SetValue(ShowEditButtonsProperty, value);
        }

        public string Headline
        {
            get => (string)GetValue(HeadlineProperty);
            set => SetValue(HeadlineProperty, value);
        }

        public object Image
        {
            get => GetValue(ImageProperty);
            set => SetValue(ImageProperty, value);
        }

        /// <summary>
        /// Any non-null new value makes the image element Visible, and null collapses it again.
        /// </summary>
        private static void ImageChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var slider = d as EditableValueSlider;
            slider._image.Visibility = e.NewValue != null ? Visibility.Visible : Visibility.Collapsed;
        }

        /// <summary>
        /// Each step handler adds or subtracts StepSize without comparing Min, Value and Max. For
        /// example, Value 9.5 with Max 10 and StepSize 1 becomes 10.5. Each write goes through
        /// SetValue and so reaches a two-way binding.
        /// </summary>
        private void DecreaseMinimumButtonClick(object sender, RoutedEventArgs e)
        {
            Min -= StepSize;
        }

        private void IncreaseMinimumButtonClick(object sender, RoutedEventArgs e)
        {
            Min += StepSize;
        }

        private void DecreaseValueButtonClick(object sender, RoutedEventArgs e)
        {
            Value -= StepSize;
        }

        private void IncreaseValueButtonClick(object sender, RoutedEventArgs e)
        {
            Value += StepSize;
        }

        private void DecreaseMaximumButtonClick(object sender, RoutedEventArgs e)
        {
            Max -= StepSize;
        }

        private void IncreaseMaximumButtonClick(object sender, RoutedEventArgs e)
        {
            Max += StepSize;
        }
    }
}
