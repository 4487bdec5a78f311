/*
 * Lets the user choose a face image for registration, either through a file-open dialog or by
 * dropping a file onto the path text box. Both routes write the chosen path into dialogTB, clear
 * s_flg and pass the path to setRegistFaceImage. Any exception goes to
 * ExceptionAfterProc.AfterProc and marks the event handled.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using Microsoft.Win32;
using System.IO;


namespace PersonRegist
{
    /// <summary>
    /// UCRegistFaceImage.xaml の相互作用ロジック
    /// </summary>
    public partial class UCRegistFaceImage : ucDateTimeContainWindow
    {
        /// <summary> ダイアログ選択イベント
        /// </summary>
        private void button1_Click(object sender, RoutedEventArgs e)
        {
            // Detaching the SelectionChanged handler keeps pictureList_SelectionChanged from
            // running while a new image is being set.
            try
            {
                //表示イベント一時抑止
                this.pictureList.SelectionChanged -= pictureList_SelectionChanged;

                // パラメータ設定
                OpenFileDialog dlg = new OpenFileDialog();
                dlg.FileName = "";
                dlg.Filter = FileExt;
                dlg.DefaultExt = FileExt;
                // The box's current contents, such as a previously chosen path, seed the dialog's
                // starting location when not empty.
                if (this.dialogTB.Text != "")
                {
                    dlg.InitialDirectory = this.dialogTB.Text;
                }

                // 開く
                Nullable<bool> result = dlg.ShowDialog();
                // ShowDialog returns a nullable bool, so comparing with true treats both cancel
                // (false) and null as no selection.
                if (result == true)
                {
                    this.dialogTB.Clear();
                    this.dialogTB.Text = dlg.FileName;
                    // s_flg is reset before loading, the same as on the drag-and-drop route.
                    this.s_flg = false;
                    this.setRegistFaceImage(dlg.FileName);
                }

                //表示イベント再開
                this.pictureList.SelectionChanged += pictureList_SelectionChanged;

            }
            catch (Exception ex)
            {
                ExceptionAfterProc.AfterProc(ex);
                e.Handled = true;
            }
        }

        /// <summary> D&Dイベント
        /// </summary>
        private void textBox1_PreviewDragOver(object sender, DragEventArgs e)
        {
            try
            {
                // ドロップする時にイベント
                if (e.Data.GetData(DataFormats.FileDrop) != null)
                {
                    // Only drags carrying a file-drop list get the copy cursor; marking the event
                    // handled keeps the text box's own drag handling from replacing this effect.
                    e.Effects = DragDropEffects.Copy;
                }
                else
                {
                    e.Effects = DragDropEffects.None;
                }
                e.Handled = true;
            }
            catch (Exception ex)
            {
                ExceptionAfterProc.AfterProc(ex);
                e.Handled = true;
            }
        }

        /// <summary> D&Dイベント
        /// </summary>
        private void textBox1_Drop(object sender, DragEventArgs e)
        {
            try
            {
                string[] name = e.Data.GetData(DataFormats.FileDrop) as string[];
                if (name != null)
                {
                    // Only the first dropped file is checked, and lowercasing makes "face.PNG"
                    // match ".png"; other extensions, such as ".gif", are ignored without
                    // feedback.
                    string ext = System.IO.Path.GetExtension(name[0]).ToLower();
                    if (ext == ".jpg" || ext == ".png" || ext == ".bmp")
                    {
                        this.dialogTB.Clear();
                        this.dialogTB.Text = name[0];
                        this.s_flg = false;

                        this.setRegistFaceImage(name[0]);
                    }
                }
            }
            catch (Exception ex)
            {
                ExceptionAfterProc.AfterProc(ex);
                e.Handled = true;
            }
        }
    }
}
