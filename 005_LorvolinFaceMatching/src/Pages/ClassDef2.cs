namespace Lorvolin.FaceMatching.Pages
{
}
