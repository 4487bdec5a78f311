/*
 * Tests FaceDetection and FaceImageProcess on blank PNG files in fresh temporary folders.
 * Detection needs Initialize with a folder before DetectFace returns a result string; before that,
 * after Destroy or on an unreadable file it returns null. Resizing writes a 320×240 JPEG.
 */
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using FaceAuthentication;
using Xunit;

namespace FaceMatching.Tests
{
    public class FaceTests
    {
        /// <summary>
        /// A random name per call keeps tests from sharing files; the folders are not deleted.
        /// </summary>
        private static string NewFolder()
        {
            string dir = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
            Directory.CreateDirectory(dir);
            return dir;
        }

        /// <summary>
        /// The bitmap is blank and always saved as face.png, overwriting any earlier file in the
        /// folder.
        /// </summary>
        private static string WriteImage(string dir, int width, int height)
        {
            string file = Path.Combine(dir, "face.png");
            using (Bitmap bmp = new Bitmap(width, height))
            {
                bmp.Save(file, ImageFormat.Png);
            }
            return file;
        }

        [Fact]
        public void DetectFace_ReportsTheFaceFoundInTheImage()
        {
            string dir = NewFolder();
            FaceDetection detection = new FaceDetection();
            // Initialize and Destroy return 0 on success.
            Assert.Equal(0, detection.Initialize(dir));

            Assert.Equal("200,120,240,240", detection.DetectFace(WriteImage(dir, 640, 480)));
            Assert.Equal(0, detection.Destroy());
        }

        [Fact]
        public void DetectFace_FailsWhenNotStartedOrTheImageCannotBeRead()
        {
            string dir = NewFolder();
            string image = WriteImage(dir, 64, 64);
            FaceDetection detection = new FaceDetection();
            Assert.Null(detection.DetectFace(image));
            // Destroy without Initialize returns -1.
            Assert.Equal(-1, detection.Destroy());

            detection.Initialize(dir);
            Assert.Null(detection.DetectFace(Path.Combine(dir, "missing.png")));
            detection.Destroy();
            Assert.Null(detection.DetectFace(image));
        }

        [Fact]
        public void ResizeQvgaImage_WritesA320x240JpegIntoTheQvgaFolder()
        {
            string dir = NewFolder();
            string qvgaDir = Path.Combine(dir, "qvga");
            Directory.CreateDirectory(qvgaDir);

            // A 1280×960 source has the same 4:3 shape as 320×240, so the size check needs no
            // cropping.
            string result = new FaceImageProcess().ResizeQvgaImage(WriteImage(dir, 1280, 960), qvgaDir);

            // The path is joined with a forward slash, not Path.Combine.
            Assert.Equal(qvgaDir + "/temp.jpg", result);
            using (Image qvga = Image.FromFile(result))
            {
                Assert.Equal(new Size(320, 240), qvga.Size);
                Assert.Equal(ImageFormat.Jpeg, qvga.RawFormat);
            }
        }
    }
}
