/*
 * Shows one search result in its own window and links the view model's events to window actions.
 * The constructor gives the view model this window's dispatcher and an image to display, then sets
 * it as DataContext. The close event closes the window, and the HTML output event builds a
 * KnowWhoHTMLCreate from the sending view model and writes the output. Exceptions in either
 * handler go to ExceptionAfterProc.AfterProc.
 */
using Lorvolin.FaceMatching.Utilitys;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Imaging;

namespace Lorvolin.FaceMatching.UserControls.UCKnowWhoSearch
{
    /// <summary>
    /// KnowWhoDetailsWindow.xaml の相互作用ロジック
    /// </summary>
    public partial class KnowWhoDetailsWindow : Window
    {
        public KnowWhoDetailsWindow(KnowWhoDetailsViewModel vm)
        {
            this.InitializeComponent();

            // This handler is attached before DataContext is set below, so that assignment fires
            // it and subscribes the view model's events. Without it, OutPutHtmlEvent and
            // CloseEvent would never reach this window.
            this.DataContextChanged += (o, e) =>
            {
                KnowWhoDetailsViewModel d = this.DataContext as KnowWhoDetailsViewModel;
                if (d != null)
                {
                    d.OutPutHtmlEvent += vm_OutPutHtmlEvent;
                    d.CloseEvent += vm_CloseEvent;
                }
            };

            vm.UIDispatcher = this.Dispatcher;
            BitmapImage img;
            ErrResult err;
            vm.SelectedItem.GetOriginalSizeImage(out img, out err);
            // A non-null err means the original-size image could not be read, and the result's
            // FaceThumb is shown instead.
            vm.OriginalSizeImage = (err == null) ? img : vm.SelectedItem.FaceThumb;

            this.DataContext = vm;
        }

        void vm_CloseEvent(object sender, EventArgs e)
        {
            try
            {
                this.Close();
            }
            catch (Exception ex)
            {
                ExceptionAfterProc.AfterProc(ex);
            }
        }

        void vm_OutPutHtmlEvent(object sender, EventArgs e)
        {
            try
            {
                // The event's sender is taken as the view model whose data goes into the HTML.
                KnowWhoDetailsViewModel factory = sender as KnowWhoDetailsViewModel;
                KnowWhoHTMLCreate app = new KnowWhoHTMLCreate(factory);
                app.HTMLOutput();
            }
            catch (Exception ex)
            {
                ExceptionAfterProc.AfterProc(ex);
            }
        }
    }
}
