/*
 * Keeps string state for an image step: an output directory, an active file name and an extension.
 * The constructor presets the name and extension, and Dispose follows the same pattern as
 * Detection.
 */
namespace Face
{
    public partial class ImageProcess : System.IDisposable
    {
        private string outputDir;

        private string activeFileName;

        private string fileExtension;

        public ImageProcess()
        {
            activeFileName = "/temp";
            fileExtension = ".jpg";
        }

        [System.Runtime.ExceptionServices.HandleProcessCorruptedStateExceptions]
        protected virtual void Dispose([System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)] bool disposing)
        {
        }

        public void Dispose()
        {
            // Passes true, the explicit-disposal path, before finalization is suppressed.
            Dispose(true);
            System.GC.SuppressFinalize(this);
        }
    }
}
