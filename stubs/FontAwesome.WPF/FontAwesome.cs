// Stand-in for the FontAwesome.WPF package (icon controls for WPF), which the package registry does not serve.
// Only the types, members and icons the program uses; icons are drawn as plain placeholders, not as glyphs.
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Markup;
using System.Windows.Media;
using System.Windows.Media.Animation;

[assembly: XmlnsDefinition("http://schemas.fontawesome.io/icons/", "FontAwesome.WPF")]
[assembly: XmlnsPrefix("http://schemas.fontawesome.io/icons/", "fa")]

namespace FontAwesome.WPF
{
    public enum FontAwesomeIcon
    {
        Check,
        Exchange,
        Spinner,
        Eye,
        Refresh,
        Certificate,
        Plug,
        Key,
        CheckCircle,
        TimesCircle,
        ExclamationTriangle
    }

    /// <summary>
    /// Image-like icon: draws an outlined square in Foreground over its size and rotates while Spin is true.
    /// </summary>
    public class ImageAwesome : FrameworkElement
    {
        public static readonly DependencyProperty IconProperty = DependencyProperty.Register("Icon", typeof(FontAwesomeIcon), typeof(ImageAwesome),
            new FrameworkPropertyMetadata(FontAwesomeIcon.Check, FrameworkPropertyMetadataOptions.AffectsRender));
        public static readonly DependencyProperty ForegroundProperty = DependencyProperty.Register("Foreground", typeof(Brush), typeof(ImageAwesome),
            new FrameworkPropertyMetadata(Brushes.Black, FrameworkPropertyMetadataOptions.AffectsRender));
        public static readonly DependencyProperty SpinProperty = DependencyProperty.Register("Spin", typeof(bool), typeof(ImageAwesome),
            new PropertyMetadata(false, OnSpinChanged));
        public static readonly DependencyProperty SpinDurationProperty = DependencyProperty.Register("SpinDuration", typeof(double), typeof(ImageAwesome),
            new PropertyMetadata(1d, OnSpinChanged));

        private readonly RotateTransform rotation = new RotateTransform();

        public ImageAwesome()
        {
            RenderTransformOrigin = new Point(0.5, 0.5);
            RenderTransform = rotation;
        }

        public FontAwesomeIcon Icon
        {
            get { return (FontAwesomeIcon)GetValue(IconProperty); }
            set { SetValue(IconProperty, value); }
        }

        public Brush Foreground
        {
            get { return (Brush)GetValue(ForegroundProperty); }
            set { SetValue(ForegroundProperty, value); }
        }

        public bool Spin
        {
            get { return (bool)GetValue(SpinProperty); }
            set { SetValue(SpinProperty, value); }
        }

        public double SpinDuration
        {
            get { return (double)GetValue(SpinDurationProperty); }
            set { SetValue(SpinDurationProperty, value); }
        }

        private static void OnSpinChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var image = (ImageAwesome)d;
            if (!image.Spin || image.SpinDuration <= 0)
            {
                image.rotation.BeginAnimation(RotateTransform.AngleProperty, null);
                return;
            }
            var turn = new DoubleAnimation(0, 360, TimeSpan.FromSeconds(image.SpinDuration)) { RepeatBehavior = RepeatBehavior.Forever };
            image.rotation.BeginAnimation(RotateTransform.AngleProperty, turn);
        }

        /// <summary>
        /// The package's ImageAwesome is an Image that shows the icon's glyph, but this stub only
        /// outlines a square. The square is inset by half the pen width so the stroke stays inside,
        /// and nothing is drawn when the smaller side is 2 or less.
        /// </summary>
        protected override void OnRender(DrawingContext drawingContext)
        {
            double side = Math.Min(RenderSize.Width, RenderSize.Height);
            if (side <= 2)
                return;
            var pen = new Pen(Foreground, Math.Max(1, side / 12));
            double inset = pen.Thickness / 2;
            var box = new Rect((RenderSize.Width - side) / 2 + inset, (RenderSize.Height - side) / 2 + inset, side - pen.Thickness, side - pen.Thickness);
            drawingContext.DrawRectangle(Brushes.Transparent, pen, box);
        }
    }

    /// <summary>
    /// Text-like icon: shows the name of its icon.
    /// </summary>
    public class FontAwesome : TextBlock
    {
        public static readonly DependencyProperty IconProperty = DependencyProperty.Register("Icon", typeof(FontAwesomeIcon), typeof(FontAwesome),
            new PropertyMetadata(FontAwesomeIcon.Check, (d, e) => ((FontAwesome)d).Text = e.NewValue.ToString()));

        public FontAwesome()
        {
            // The package's FontAwesome sets its icon font and shows the glyph character. This
            // stub keeps the inherited font and shows the enum name instead. The constructor sets
            // Text here because the Icon callback does not run for the default value, Check.
            Text = Icon.ToString();
        }

        public FontAwesomeIcon Icon
        {
            get { return (FontAwesomeIcon)GetValue(IconProperty); }
            set { SetValue(IconProperty, value); }
        }
    }
}
