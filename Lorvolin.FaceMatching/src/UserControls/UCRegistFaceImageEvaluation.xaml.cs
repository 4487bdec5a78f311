using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Windows.Shapes;
using Lorvolin.FaceMatching.Utilitys;

namespace Lorvolin.FaceMatching.UserControls
{
    /// <summary>
    /// 顔画像評価 (目の位置): shows a face image, with the detected face framed, and takes the right eye and then the
    /// left eye from two clicks, in the image's pixels. Cancel keeps the eyes it was given.
    /// </summary>
    public partial class UCRegistFaceImageEvaluation : Window
    {
        /// <summary>Shown size of the image's longer side.</summary>
        private const double ViewSize = 360;

        private double scale = 1;
        private bool rightEyeNext = true;
        private bool accepted;
        private readonly RegEye givenEye = new RegEye();

        /// <summary>The face image, or null to load it from <see cref="uri"/>.</summary>
        public ImageSource imgSrc { get; set; }
        public string uri { get; set; }
        /// <summary>The detected face in the image (empty: none).</summary>
        public Rect face { get; set; }
        /// <summary>The eye positions: given before initializeWindow, read after the window closes.</summary>
        public RegEye eye { get; set; } = new RegEye();

        public UCRegistFaceImageEvaluation()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Shows the image, the face and the eyes given.
        /// </summary>
        public void initializeWindow()
        {
            if (imgSrc == null && !string.IsNullOrEmpty(uri))
            {
                imgSrc = new JsonUtil().ConvUriToImage(uri);
            }
            givenEye.Copy(eye);
            var bitmap = imgSrc as BitmapSource;
            if (bitmap == null)
            {
                return;
            }
            scale = ViewSize / System.Math.Max(bitmap.PixelWidth, bitmap.PixelHeight);
            faceImage.Source = bitmap;
            faceCanvas.Width = faceImage.Width = bitmap.PixelWidth * scale;
            faceCanvas.Height = faceImage.Height = bitmap.PixelHeight * scale;
            if (!face.IsEmpty && face.Width > 0)
            {
                Place(faceRect, face.X, face.Y);
                faceRect.Width = face.Width * scale;
                faceRect.Height = face.Height * scale;
            }
            if (eye.bRegistered)
            {
                Place(rightEyeMark, eye.rightX, eye.rightY);
                Place(leftEyeMark, eye.leftX, eye.leftY);
            }
        }

        private void faceCanvas_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            Point point = e.GetPosition(faceCanvas);
            int x = (int)(point.X / scale);
            int y = (int)(point.Y / scale);
            if (rightEyeNext)
            {
                eye.rightX = x;
                eye.rightY = y;
                eye.bRegistered = eye.bEyeRegist = false;
                leftEyeMark.Visibility = Visibility.Collapsed;
                Place(rightEyeMark, x, y);
            }
            else
            {
                eye.leftX = x;
                eye.leftY = y;
                eye.bRegistered = eye.bEyeRegist = true;
                Place(leftEyeMark, x, y);
            }
            rightEyeNext = !rightEyeNext;
        }

        /// <summary>
        /// Puts a mark (its centre for an eye) at a point of the image.
        /// </summary>
        private void Place(Shape mark, double x, double y)
        {
            double half = mark is Ellipse ? mark.Width / 2 : 0;
            Canvas.SetLeft(mark, x * scale - half);
            Canvas.SetTop(mark, y * scale - half);
            mark.Visibility = Visibility.Visible;
        }

        private void okButton_Click(object sender, RoutedEventArgs e)
        {
            accepted = rightEyeNext;
            Close();
        }

        protected override void OnClosed(System.EventArgs e)
        {
            if (!accepted)
            {
                // cancelled, or only the right eye clicked: the eyes stay as given
                eye.Copy(givenEye);
            }
            base.OnClosed(e);
        }
    }
}
