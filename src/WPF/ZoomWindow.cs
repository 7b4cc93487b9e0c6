/*
 * A window whose whole content is scaled by ContentZoom. The factor is laid on the root of the
 * window's template as a layout transform, so the window sizes itself to the zoomed content. The
 * dialogs copy the zoom of the window that anchors them.
 */
using System.ComponentModel;
using System.Windows;
using System.Windows.Media;

namespace Selvinex.WPF
{
    /// <summary>
    /// Window with a zoomable content
    /// </summary>
    public class ZoomWindow : Window
    {
        [Description("Zoom factor of the window content")]
        public double ContentZoom
        {
            get { return (double)GetValue(ContentZoomProperty); }
            set { SetValue(ContentZoomProperty, value); }
        }
        public static readonly DependencyProperty ContentZoomProperty =
            DependencyProperty.Register("ContentZoom", typeof(double), typeof(ZoomWindow), new PropertyMetadata(1d, (d, e) => ((ZoomWindow)d).ApplyZoom()));

        /// <summary>
        /// The template root is added here when the template is applied, so a zoom set before
        /// that reaches it too.
        /// </summary>
        protected override void OnVisualChildrenChanged(DependencyObject visualAdded, DependencyObject visualRemoved)
        {
            base.OnVisualChildrenChanged(visualAdded, visualRemoved);
            ApplyZoom();
        }

        private void ApplyZoom()
        {
            if (VisualChildrenCount > 0 && GetVisualChild(0) is FrameworkElement root)
                root.LayoutTransform = new ScaleTransform(ContentZoom, ContentZoom);
        }
    }
}
