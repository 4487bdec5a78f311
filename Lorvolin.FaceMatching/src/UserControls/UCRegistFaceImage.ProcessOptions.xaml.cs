/*
 * Shared static settings for the face registration control: a fixed limit of ten, an executable
 * file name, and a detail option string.
 */
#region Using Directives

using System.Deployment.Application;
using System.Resources;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Forms;
using System.Windows.Interop;
using Lorvolin.FaceMatching.Utilitys;
#endregion

namespace Lorvolin.FaceMatching.UserControls
{
    /// <summary>
    /// UCRegistFaceImage.xaml の相互作用ロジック
    /// </summary>
    public partial class UCRegistFaceImage : ucDateTimeContainWindow
    {
        public static readonly int MAX_FACE_REGIST = 10;

        /// <summary>
        /// Mutable static field, so any reassignment affects every instance.
        /// </summary>
        public static string processName = "PersonRegist.exe";
        /// <summary>
        /// Stays null until something assigns it.
        /// </summary>
        public static string processDetailOption = null;
    }
}
