/*
 * Declares a disposable partial Detection class with an empty Dispose(bool) body. The public
 * Dispose calls that overload and then suppresses finalization.
 */
namespace Face
{
    public partial class Detection : System.IDisposable
    {
        private string RunPath;

        public Detection()
        {
        }

        [System.Runtime.ExceptionServices.HandleProcessCorruptedStateExceptions]
        protected virtual void Dispose([System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)] bool disposing)
        {
        }

        public void Dispose()
        {
            Dispose(true);
            // No finalizer runs once Dispose has been called explicitly.
            System.GC.SuppressFinalize(this);
        }
    }
}
