namespace Lorvolin.FaceMatching.UserControls
{
}
