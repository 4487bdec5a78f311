/*
 * Forwards each call to one Face.Detection object and returns its result unchanged.
 */
namespace FaceAuthentication
{
    public class FaceDetection
    {
        /// <summary>
        /// Shared by all three methods, so they act on the same object.
        /// </summary>
        private Face.Detection instance = new Face.Detection();
        public int Initialize(string runPath)
        {
            return instance.Initialize(runPath);
        }

        public string DetectFace(string filePath)
        {
            return instance.DetectFace(filePath);
        }

        public int Destroy()
        {
            return instance.Destroy();
        }
    }
}
