/*
 * Passes both paths to a new Face.ImageProcess made on each call and returns its string result
 * unchanged.
 */
namespace FaceAuthentication
{
    public class FaceImageProcess
    {
        public string ResizeQvgaImage(string filePath, string qvgaPath)
        {
            Face.ImageProcess instance = new Face.ImageProcess();
            return instance.ResizeQvgaImage(filePath, qvgaPath);
        }
    }
}
