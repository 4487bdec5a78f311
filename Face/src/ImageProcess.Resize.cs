using System.Drawing;
using System.Drawing.Imaging;

namespace Face
{
    public partial class ImageProcess
    {
        private const int QVGA_WIDTH = 320;
        private const int QVGA_HEIGHT = 240;

        /// <summary>
        /// Writes a 320x240 JPEG copy of the image into the folder qvgaPath.
        /// </summary>
        /// <returns>The path of the new file</returns>
        public string ResizeQvgaImage(string filePath, string qvgaPath)
        {
            outputDir = qvgaPath;
            string outputPath = outputDir + activeFileName + fileExtension;
            using (Image source = Image.FromFile(filePath))
            using (Bitmap qvga = new Bitmap(QVGA_WIDTH, QVGA_HEIGHT))
            {
                using (Graphics g = Graphics.FromImage(qvga))
                {
                    g.DrawImage(source, 0, 0, QVGA_WIDTH, QVGA_HEIGHT);
                }
                qvga.Save(outputPath, ImageFormat.Jpeg);
            }
            return outputPath;
        }
    }
}
