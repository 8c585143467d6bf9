/*
 * Shows a magnifier, called the looking glass, while the mouse is held on the comparison grid
 * between the source image and the compressed image. Mouse down sets the dragging flag, shows the
 * glass and captures the mouse, so that moves and the release still arrive outside the grid. Each
 * move repositions the glass and magnified images and picks which image is "current" from the
 * swipe slider. Mouse up clears the flag, hides the glass and releases capture. The preview
 * handlers hide the cursor for the duration of the press.
 */
using DentalConfig;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;

namespace WorkParamConfigToolWPF.Views
{
    /// <summary>
    /// Interaction logic for CompressedImageComparer.xaml
    /// </summary>
    public partial class CompressedImageComparer : UserControl
    {
        /// <summary>
        /// This is the pixel margin, added to the glass width and offset, beyond which the
        /// secondary glass flips to the left of the cursor.
        /// </summary>
        private const int LOOKING_GLASS_FLIP_LIMIT = 20;
        private bool dragging = false;
        /// <summary>
        /// LOOKING_GLASS_OFFSET positions the magnified image content inside the glass, and
        /// OTHER_GLASS_OFFSET places the secondary glass beside it.
        /// </summary>
        private static Point LOOKING_GLASS_OFFSET = new Point(51, -48);
        private static Point OTHER_GLASS_OFFSET = new Point(58, -48);

        public CompressedImageComparer()
        {
            InitializeComponent();

            if (ConfigBase.ApplicationSettings.AutoStyleTextBlock)
                SetResourceReference(ForegroundProperty, "BlackBrush");

            VisualTreeConfigurator.Walk(this);
        }

        private void Grid_MouseDown(object sender, MouseButtonEventArgs e)
        {
            this.dragging = true;
            this.lookingGlassAnchor.Visibility = Visibility.Visible;
            this.SetLookingGlassPosition(sender, e);
            (sender as Grid)?.CaptureMouse();
        }

        private void Grid_MouseMove(object sender, MouseEventArgs e)
        {
            if(this.dragging)
                this.SetLookingGlassPosition(sender, e);
        }

        private void SetLookingGlassPosition(object relativeTo, MouseEventArgs e)
        {
            if (!(relativeTo is Grid target))
                return;
            Point pos = e.GetPosition(this.cmpImg);

            // The grid's and compressed image's origins are mapped into this control. Their
            // difference converts the cursor position from image coordinates to grid coordinates.
            Point targetPos = target.TransformToAncestor(this).Transform(new Point());
            Vector imgPos = this.cmpImg.TransformToAncestor(this).Transform(new Point()) - targetPos;

            // The two lookingGlassCanvas widths cancel out, so the anchor's X is the cursor X plus
            // the image offset, minus the first grid column's width.
            this.lookingGlassAnchor.RenderTransform = new TranslateTransform(
                pos.X + imgPos.X - this.lookingGlassCanvas.ActualWidth - target.ColumnDefinitions[0].ActualWidth + this.lookingGlassCanvas.ActualWidth,
                pos.Y + imgPos.Y
            );

            // Both magnified images are shifted by minus the cursor position. The image point
            // under the cursor therefore lands at (canvas width - 51, 48) inside the glass.
            this.lookingGlassImageCurrent.RenderTransform = new TranslateTransform(
                -pos.X + this.lookingGlassCanvas.ActualWidth - LOOKING_GLASS_OFFSET.X,
                -pos.Y - LOOKING_GLASS_OFFSET.Y
            );
            this.lookingGlassImageOther.RenderTransform = new TranslateTransform(
                -pos.X + this.lookingGlassCanvas.ActualWidth - LOOKING_GLASS_OFFSET.X,
                -pos.Y - LOOKING_GLASS_OFFSET.Y
            );

            // The slider value is compared as a fraction of the source width. For example, with
            // width 800, slider 0.5 and cursor x 300, the fraction is 0.375, which is below 0.5,
            // so the source becomes current.
            if((pos.X / this.srcImg.Width) < this.swipeSlider.Value)
                this.SetSourceAsCurrentLookingGlass();
            else
                this.SetCompressedAsCurrentLookingGlass();

            // Near the right edge, the secondary glass moves to the left. With a glass width of
            // 150 and an image width of 800, it flips once cursor x exceeds 800 - (51 + 150 + 20)
            // = 579.
            if (pos.X + LOOKING_GLASS_OFFSET.X + this.lookingGlassCanvas.ActualWidth + LOOKING_GLASS_FLIP_LIMIT > this.cmpImg.Width)
            {
                this.lookingGlassOther.RenderTransform = new TranslateTransform(
                    -OTHER_GLASS_OFFSET.X - this.lookingGlassCanvas.ActualWidth,
                    OTHER_GLASS_OFFSET.Y
                );
            }
            else
            {
                this.lookingGlassOther.RenderTransform = new TranslateTransform(
                    OTHER_GLASS_OFFSET.X,
                    OTHER_GLASS_OFFSET.Y
                );
            }
        }

        private void Grid_MouseUp(object sender, MouseButtonEventArgs e)
        {
            this.dragging = false;
            this.lookingGlassAnchor.Visibility = Visibility.Hidden;
            (sender as Grid)?.ReleaseMouseCapture();
        }

        private void SetSourceAsCurrentLookingGlass()
        {
            this.lookingGlassImageCurrent.Source = this.srcImg.Source;
            this.lookingGlassImageOther.Source = this.cmpImg.Source;

            // UpdateLayout forces an immediate layout pass after the sources are swapped, instead
            // of waiting for the next scheduled one.
            this.lookingGlassImageCurrent.UpdateLayout();
            this.lookingGlassImageOther.UpdateLayout();

            this.currentHeadline.Text = this.srcImageHeadline.Text;
            this.otherHeadline.Text = this.cmpImageHeadline.Text;
        }
        
        private void SetCompressedAsCurrentLookingGlass()
        {
            this.lookingGlassImageCurrent.Source = this.cmpImg.Source;
            this.lookingGlassImageOther.Source = this.srcImg.Source;

            this.lookingGlassImageCurrent.UpdateLayout();
            this.lookingGlassImageOther.UpdateLayout();

            this.currentHeadline.Text = this.cmpImageHeadline.Text;
            this.otherHeadline.Text = this.srcImageHeadline.Text;
        }

        private void Grid_PreviewMouseDown(object sender, MouseButtonEventArgs e)
        {
            // The cursor is hidden from the press onwards. Setting it back to null on release
            // restores the inherited cursor.
            this.Cursor = Cursors.None;
        }

        private void Grid_PreviewMouseUp(object sender, MouseButtonEventArgs e)
        {
            this.Cursor = null;
        }
    }
}
