// Example of the libraries that nothing in the repository calls: 002's face detection and QVGA copy (through 001)
// and one of 004's input checks.
using System;
using System.Drawing;
using System.IO;
using FaceAuthentication;
using Lorvolin.Bus.Asx.Gui.GuiLib;

namespace LibraryExample
{
    public static class Program
    {
        /// <summary>
        /// LibraryExample image-file text: prints the faces found in the image, writes its QVGA copy beside it
        /// and tells whether the text is accepted as a name.
        /// </summary>
        public static int Main(string[] args)
        {
            if (args.Length < 2)
            {
                Console.WriteLine("usage: LibraryExample <image file> <text>");
                return 1;
            }
            string folder = Path.GetDirectoryName(Path.GetFullPath(args[0]));

            FaceDetection detection = new FaceDetection();
            detection.Initialize(folder);
            Console.WriteLine("Faces (x,y,width,height; ...): " + (detection.DetectFace(args[0]) ?? "the image cannot be read"));
            detection.Destroy();

            string qvgaPath = new FaceImageProcess().ResizeQvgaImage(args[0], folder);
            using (Image qvga = Image.FromFile(qvgaPath))
            {
                Console.WriteLine("QVGA copy: " + qvgaPath + " (" + qvga.Width + "x" + qvga.Height + ")");
            }

            Console.WriteLine("Accepted as a name: " + new CheckStringName(args[1], 1, 64).CheckInputData());
            return 0;
        }
    }
}
