using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Documents;
using System.Windows.Media;

namespace VelriLin.ServiceTool.Controls
{
    /// <summary>
    /// Adorner for rendering a watermark above another framework element
    /// </summary>
    internal class WatermarkAdorner: Adorner
    {
        /// <summary>Content presenter rendering the watermark content above the adorned element</summary>
        private readonly ContentPresenter contentPresenter;

        /// <summary>The control this adorner is to be attached to</summary>
        private Control Control { get { return (Control)this.AdornedElement; } }

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="adornedElement">The framework element this adorner is to be attached to</param>
        /// <param name="watermark">The watermark to be displayed aboth the adorned element</param>
        public WatermarkAdorner(UIElement adornedElement, object watermark)
            : base(adornedElement)
        {
            // Clicks pass through to the adorned control underneath.
            this.IsHitTestVisible = false;

            this.contentPresenter = new ContentPresenter();
            this.contentPresenter.Content = watermark;
            this.contentPresenter.Opacity = 0.5;
            // The cast in Control throws unless the adorned element is a Control. The offset puts
            // the watermark where content starts, e.g. margin 5 plus padding 2 gives 7.
            this.contentPresenter.Margin = new Thickness(this.Control.Margin.Left + this.Control.Padding.Left, this.Control.Margin.Top + this.Control.Padding.Top, 0, 0);

            // Item lists center the watermark. A ComboBox keeps it top-left like a text box.
            if (this.Control is ItemsControl && !(this.Control is ComboBox))
            {
                this.contentPresenter.VerticalAlignment = VerticalAlignment.Center;
                this.contentPresenter.HorizontalAlignment = HorizontalAlignment.Center;
            }

            // Hide the control adorner when the adorned element is hidden
            var binding = new Binding("IsVisible");
            binding.Source = adornedElement;
            binding.Converter = new BooleanToVisibilityConverter();
            this.SetBinding(VisibilityProperty, binding);
        }

        /// <summary>
        /// There is exactly one visual child, so GetVisualChild ignores the index.
        /// </summary>
        protected override int VisualChildrenCount { get { return 1; } }

        protected override Visual GetVisualChild(int index) { return this.contentPresenter; }

        protected override Size MeasureOverride(Size constraint)
        {
            // Sizing to the control's rendered size, not the constraint, makes the adorner cover
            // the control exactly.
            this.contentPresenter.Measure(this.Control.RenderSize);
            return this.Control.RenderSize;
        }

        protected override Size ArrangeOverride(Size finalSize)
        {
            this.contentPresenter.Arrange(new Rect(finalSize));
            return finalSize;
        }
    }
}
