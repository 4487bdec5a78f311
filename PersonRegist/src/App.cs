using System;
using System.IO;
using System.Windows;
using System.Windows.Media.Imaging;

namespace PersonRegist
{
    /// <summary>
    /// 人物登録 (PersonRegist.exe): the plug-in starts it with the options of StartOptions. It opens the registration
    /// window for them and, when the plug-in asks for a result file (-o), writes the registered person's id to its
    /// first line.
    /// </summary>
    public class App : Application
    {
        [STAThread]
        public static void Main(string[] args)
        {
            StartOptions options = StartOptions.Parse(args);
            if (options["-g"] != null)
            {
                // the snapshot for the people search: PersonRegist has no window for it
                return;
            }
            options.Apply();

            var window = new UCRegistFaceImage();
            window.screenClass = (UCRegistFaceImage.REGIST_CLASS)options.ScreenClass;
            window.personData.rt_alarm_matching_info_id = options["-i"];
            if (options["-u"] != null)
            {
                window.imgSrc = new JsonUtil().ConvUriToImage(options["-u"]);
            }
            else if (options.ImageFile != null)
            {
                var image = new BitmapImage();
                image.BeginInit();
                image.CacheOption = BitmapCacheOption.OnLoad;
                image.UriSource = new Uri(options.ImageFile);
                image.EndInit();
                window.imgSrc = image;
            }
            new App().Run(window);

            if (window.resOpe == 1 && options["-o"] != null)
            {
                File.WriteAllLines(options["-o"], new[] { window.personData.rt_alarm_matching_info_id });
            }
        }
    }
}
