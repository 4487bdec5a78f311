/*
 * Declares an event signature whose argument is a clsVideoControlEventArgs.
 */
namespace Lorvolin.FaceMatching.Pages
{
    public delegate void VideoControlEventHandler(object sender, clsVideoControlEventArgs e);
}
