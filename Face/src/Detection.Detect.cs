using System.Collections.Generic;
using Lib_CFaceDetect;

namespace Face
{
    public partial class Detection
    {
        private const int MAX_DETECT_NUM = 256;

        /// <summary>
        /// Detection runs on images up to this size, as the face registration screens call it.
        /// </summary>
        private const int DETECT_SIZE = 640;

        private CFaceDetect detector;

        /// <summary>
        /// Starts the face detector.
        /// </summary>
        /// <returns>0: done, -1: the detector did not start</returns>
        public int Initialize(string runPath)
        {
            RunPath = runPath;
            detector = new CFaceDetect();
            return detector.init(DETECT_SIZE, DETECT_SIZE) ? 0 : -1;
        }

        /// <summary>
        /// Detects the faces in an image file.
        /// </summary>
        /// <returns>One "x,y,width,height" per face, joined by ';' (empty when there is none);
        /// null when the detector is not started or the image cannot be read</returns>
        public string DetectFace(string filePath)
        {
            if (detector == null)
            {
                return null;
            }
            DetectResult_ex[] results = new DetectResult_ex[MAX_DETECT_NUM];
            for (int i = 0; i < MAX_DETECT_NUM; i++)
            {
                results[i] = new DetectResult_ex();
            }
            int count = 0;
            if (detector.ExecDetect(filePath, ref count, results, 1, DETECT_SIZE) != 0)
            {
                return null;
            }
            List<string> faces = new List<string>();
            for (int i = 0; i < count; i++)
            {
                faces.Add(string.Join(",", results[i].rect));
            }
            return string.Join(";", faces);
        }

        /// <summary>
        /// Stops the face detector.
        /// </summary>
        /// <returns>0: done, -1: the detector was not started</returns>
        public int Destroy()
        {
            if (detector == null)
            {
                return -1;
            }
            detector.Dispose();
            detector = null;
            return 0;
        }
    }
}
