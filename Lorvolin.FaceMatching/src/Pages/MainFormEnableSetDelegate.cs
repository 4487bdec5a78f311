/*
 * Declares a callback that receives an error flag and returns a bool.
 */
namespace Lorvolin.FaceMatching.Pages
{
    public delegate bool MainFormEnableSetDelegate(bool isErr);
}
