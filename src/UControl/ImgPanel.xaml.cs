/*
 * Displays one image with pan and zoom, and passes clipboard, upload, delete and
 * open-in-another-window actions for that image to commands supplied by the host. Each dependency
 * property callback pushes its new value straight into named child elements: the image ID becomes
 * the CommandParameter of the three buttons, IsEdit switches their enabled state, and a new image
 * source resets the view. Panning and zooming read ImageObj's current MatrixTransform, change the
 * matrix and assign a fresh MatrixTransform, so each gesture builds on the previous ones until
 * ScaleReset returns to identity. The zoomLevel field tracks mouse-wheel zoom only and stops wheel
 * zoom-out from going below the original size.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using ZalveLia.ViewModel;

namespace ZalveLia.UControl {
    /// <summary>
    /// ImgPanel.xaml の相互作用ロジック
    /// </summary>
    public partial class ImgPanel : UserControl {
        /// <summary>
        /// Identifies the image the panel shows; -1 is the default until the host sets a value.
        /// </summary>
        public static readonly DependencyProperty ImageIDProperty = DependencyProperty.Register(
            nameof(ImageID),
            typeof(int),
            typeof(ImgPanel),
            new PropertyMetadata(-1, ImageIDChanged));

        public int ImageID {
            get { return (int)GetValue(ImageIDProperty); }
            set { SetValue(ImageIDProperty, value); }
        }

        /// <summary>
        /// Copies the new ID into each action button's CommandParameter, so the assigned commands
        /// receive the ID of the image shown at click time. Property-changed callbacks do not run
        /// for the default -1, so the parameters keep their initial values until an ID is first
        /// set.
        /// </summary>
        private static void ImageIDChanged(DependencyObject obj, DependencyPropertyChangedEventArgs e) {
            ImgPanel d = (ImgPanel)obj;
            d.ClipboardButton.CommandParameter = d.ImageID;
            d.DeleteButton.CommandParameter = d.ImageID;
            d.UploadButton.CommandParameter = d.ImageID;
        }

        public static readonly DependencyProperty IsEditProperty = DependencyProperty.Register(
            nameof(IsEdit),
            typeof(bool),
            typeof(ImgPanel),
            new PropertyMetadata(false, IsEditChanged));

        public bool IsEdit
        {
            get { return (bool)GetValue(IsEditProperty); }
            set { SetValue(IsEditProperty, value); }
        }

        /// <summary>
        /// Enables or disables the action buttons to match IsEdit. The callback fires only when the
        /// value actually changes from the false default, so until then the buttons keep the
        /// enabled state they were created with.
        /// </summary>
        private static void IsEditChanged(DependencyObject obj, DependencyPropertyChangedEventArgs e) {
            ImgPanel d = (ImgPanel)obj;
            d.ClipboardButton.IsEnabled = d.IsEdit;
            d.UploadButton.IsEnabled = d.IsEdit;
            d.DeleteButton.IsEnabled = d.IsEdit;
            d.UploadButton.IsEnabled = d.IsEdit;
        }

        public static readonly DependencyProperty ImageSourceProperty = DependencyProperty.Register(
            nameof(ImageSource),
            typeof(BitmapImage),
            typeof(ImgPanel),
            new PropertyMetadata(null, ImageSourceChanged));

        public BitmapImage ImageSource {
            get { return (BitmapImage)GetValue(ImageSourceProperty); }
            set { SetValue(ImageSourceProperty, value); }
        }

        /// <summary>
        /// Shows the new bitmap and clears any pan or zoom left from the previous image. When the
        /// new source is null, ScaleReset does nothing, so the old transform stays in place.
        /// </summary>
        private static void ImageSourceChanged(DependencyObject obj, DependencyPropertyChangedEventArgs e) {
            ImgPanel d = (ImgPanel)obj;
            d.ImageObj.Source = d.ImageSource;
            d.ScaleReset();
        }

        public static readonly DependencyProperty ImageClipboardCommandProperty = DependencyProperty.Register(
            nameof(ImageClipboardCommand),
            typeof(ICommand),
            typeof(ImgPanel),
            new PropertyMetadata(null, ImageClipboardCommandChanged));
        
        public ICommand ImageClipboardCommand {
            get { return (ICommand)GetValue(ImageClipboardCommandProperty); }
            set { SetValue(ImageClipboardCommandProperty, value); }
        }

        /// <summary>
        /// Assigns the command directly to the button instead of binding it; a null value leaves
        /// the button with no command.
        /// </summary>
        private static void ImageClipboardCommandChanged(DependencyObject obj, DependencyPropertyChangedEventArgs e) {
            ImgPanel d = (ImgPanel)obj;
            d.ClipboardButton.Command = d.ImageClipboardCommand;
        }

        public static readonly DependencyProperty ImageUploadCommandProperty = DependencyProperty.Register(
            "ImageUploadCommand",
            typeof(ICommand),
            typeof(ImgPanel),
            new PropertyMetadata(null, ImageUploadCommandChanged));

        public ICommand ImageUploadCommand
        {
            get { return (ICommand)GetValue(ImageUploadCommandProperty); }
            set { SetValue(ImageUploadCommandProperty, value); }
        }
        
        /// <summary>
        /// Same direct assignment as the clipboard command, for the upload button.
        /// </summary>
        private static void ImageUploadCommandChanged(DependencyObject obj, DependencyPropertyChangedEventArgs e) {
            ImgPanel d = (ImgPanel)obj;
            d.UploadButton.Command = d.ImageUploadCommand;
        }

        public static readonly DependencyProperty ImageDeleteCommandProperty = DependencyProperty.Register(
            "ImageDeleteCommand",
            typeof(ICommand),
            typeof(ImgPanel),
            new PropertyMetadata(null, ImageDeleteCommandChanged));

        public ICommand ImageDeleteCommand
        {
            get { return (ICommand)GetValue(ImageDeleteCommandProperty); }
            set { SetValue(ImageDeleteCommandProperty, value); }
        }
        
        /// <summary>
        /// Same direct assignment, for the delete button.
        /// </summary>
        private static void ImageDeleteCommandChanged(DependencyObject obj, DependencyPropertyChangedEventArgs e) {
            ImgPanel d = (ImgPanel)obj;
            d.DeleteButton.Command = d.ImageDeleteCommand;
        }

        public static readonly DependencyProperty ImageAnotherWindowCommandProperty = DependencyProperty.Register(
            "ImageAnotherWindowCommand",
            typeof(ICommand),
            typeof(ImgPanel),
            new PropertyMetadata(null, ImageAnotherWindowCommandChanged));

        public ICommand ImageAnotherWindowCommand {
            get { return (ICommand)GetValue(ImageAnotherWindowCommandProperty); }
            set { SetValue(ImageAnotherWindowCommandProperty, value); }
        }

        /// <summary>
        /// Removing the handler before adding it keeps exactly one MouseDown subscription however
        /// often the command is replaced. The handler reads the current command at click time, so
        /// it does not need a new subscription for each value.
        /// </summary>
        private static void ImageAnotherWindowCommandChanged(DependencyObject obj, DependencyPropertyChangedEventArgs e) {
            ImgPanel control = (ImgPanel)obj;
            control.ImageObj.MouseDown -= control.ImageObj_MouseDown;
            control.ImageObj.MouseDown += control.ImageObj_MouseDown;
        }

        /// <summary>
        /// Any mouse button pressed on the image runs the command with the current ImageID; with no
        /// command set, nothing happens.
        /// </summary>
        private void ImageObj_MouseDown(object sender, MouseButtonEventArgs e) {
            ImageAnotherWindowCommand?.Execute(ImageID);
        }
        
        public ImgPanel() {
            InitializeComponent();
        }

        /// <summary>
        /// Overwrites every component of the current matrix, so the result is the identity
        /// transform: scale 1, no skew and no offset. It also sets zoomLevel back to 1, so the
        /// wheel zoom-out limit counts from the unscaled image. Does nothing while no image is
        /// shown.
        /// </summary>
        private void ScaleReset() {
            if (ImageObj.Source != null) {
                Matrix m = this.ImageObj.RenderTransform.Value;
                m.M11 = 1;
                m.M12 = 0;
                m.M21 = 0;
                m.M22 = 1;
                m.OffsetX = 0;
                m.OffsetY = 0;
                this.ImageObj.RenderTransform = new MatrixTransform(m);
                zoomLevel = 1;
            }
        }
        private void ScaleResetButton_Click_1(object sender, RoutedEventArgs e) {
            this.ScaleReset();
        }
        
        /// <summary>
        /// Applies touch manipulation deltas in order: first the translation, then a uniform scale
        /// by the X scale factor around the manipulation origin. Expects RenderTransform to already
        /// be a MatrixTransform, as ScaleReset installs. zoomLevel is not updated here, so pinch
        /// zoom does not count toward the wheel zoom-out limit.
        /// </summary>
        private void Grid_ManipulationDelta(object sender, ManipulationDeltaEventArgs e) {
            var ct = e.DeltaManipulation;

            Matrix m = (this.ImageObj.RenderTransform as MatrixTransform).Matrix;
            m.Translate(ct.Translation.X, ct.Translation.Y);

            double ratio = ct.Scale.X;
            double centerX = e.ManipulationOrigin.X;
            double centerY = e.ManipulationOrigin.Y;

            m.ScaleAt(ratio, ratio, centerX, centerY);

            this.ImageObj.RenderTransform = new MatrixTransform(m);
        }

        Point _start;
        /// <summary>
        /// True between a left-button press and its release, or until the pointer leaves the grid;
        /// MouseMove pans only while it is set.
        /// </summary>
        bool isMouseLeftButtonDown;
        /// <summary>
        /// Last pointer position, in MyScrollViewer coordinates, from which the next drag step is
        /// measured.
        /// </summary>
        Point MouseDownStartPoint = new Point(0,0);
        Point MouseCurrentPoint = new Point(0, 0);

        private void MyGrid_MouseLeftButtonDown(object sender, MouseButtonEventArgs e) {
            MouseDownStartPoint = e.GetPosition(MyScrollViewer);
            isMouseLeftButtonDown = true;
        }

        private void MyGrid_MouseLeftButtonUp(object sender, MouseButtonEventArgs e) {
            isMouseLeftButtonDown = false;
        }
        /// <summary>
        /// Leaving the grid also ends the drag, so a button release outside the control cannot
        /// leave panning switched on.
        /// </summary>
        private void MyGrid_MouseLeave(object sender, MouseEventArgs e) {
            isMouseLeftButtonDown = false;
        }

        /// <summary>
        /// Pans by the distance moved since the previous event, then makes the current point the
        /// new start, so each move applies only its own step. Example: a press at (10,10) and a
        /// move to (15,12) translate by (5,2); a further move to (18,12) translates by (3,0).
        /// </summary>
        private void MyGrid_MouseMove(object sender, MouseEventArgs e) {
            if (!isMouseLeftButtonDown)
                return;

            MouseCurrentPoint = e.GetPosition(MyScrollViewer);

            double moveX = MouseCurrentPoint.X - MouseDownStartPoint.X;
            double moveY = MouseCurrentPoint.Y - MouseDownStartPoint.Y;
            
            Matrix m = ((MatrixTransform)this.ImageObj.RenderTransform).Matrix;
            m.Translate(moveX, moveY);

            this.ImageObj.RenderTransform = new MatrixTransform(m);
            MouseDownStartPoint = MouseCurrentPoint;
        }
        private double zoomLevel = 1.0;
        /// <summary>
        /// Zooms around the pointer: wheel up scales by 1.25 and wheel down by 0.8, its inverse.
        /// zoomLevel follows the same factors; if zooming out would take it below 1, it is clamped
        /// to 1 and the ratio becomes 1, leaving the matrix unchanged. Example: at zoomLevel 1.25,
        /// one step down gives 1.0 and scales by 0.8; the next step would give 0.8, so it is
        /// clamped and nothing scales.
        /// </summary>
        private void MyGrid_MouseWheel(object sender, MouseWheelEventArgs e) {
            double ratio = 1.0;
            Matrix m = ((MatrixTransform)this.ImageObj.RenderTransform).Matrix;
            MouseCurrentPoint = e.GetPosition(MyScrollViewer);
            
            if(e.Delta > 0) {
                ratio = 1.25;
                zoomLevel *= 1.25;
            }
            else {
                ratio = 0.8;
                zoomLevel /= 1.25;
                if (zoomLevel < 1.0) {
                    zoomLevel = 1.0;
                    ratio = 1.0;
                }
            }

            m.ScaleAt(ratio, ratio, MouseCurrentPoint.X, MouseCurrentPoint.Y);
            this.ImageObj.RenderTransform = new MatrixTransform(m);
        }
    }
}
