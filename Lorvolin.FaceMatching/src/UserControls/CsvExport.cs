/*
 * Exports aggregated result rows to a CSV file the user picks. ReportCsvExport builds a default
 * file name from the camera name and the date range, then shows a save dialog. On OK it opens the
 * chosen file and hands the writer to StreamWrite. StreamWrite writes a header line from
 * resources, then one comma-joined line per row. Errors in either step are rethrown wrapped in
 * FaceMatchingException.
 */
using System;
using System.IO;
using System.Linq;
using System.Text;
using System.Windows.Forms;
using Lorvolin.FaceMatching.Utilitys;
using Lorvolin.FaceMatching.Properties;

namespace Lorvolin.FaceMatching.UserControls
{
    /// <summary>
    /// 集計結果エクスポートクラス
    /// </summary>
    public class CsvExport
    {
        /// <summary>
        /// 集計結果データCSV出力
        /// </summary>
        /// <param name="graphData">出力データリスト</param>
        public void ReportCsvExport(object[] graphData, string cameraName, string startDate, string endDate)
        {
            try
            {
                // An empty array returns before any dialog appears; a null array throws here and
                // comes out wrapped by the catch below.
                if (graphData.Length == 0)
                {
                    return;
                }
                //保存ダイアログ初期設定
                using (SaveFileDialog dialog = new SaveFileDialog())
                {
                    dialog.Filter = "csv files (*.csv)|*.csv";
                    dialog.Title = Resources.STR_07_027;
                    //デフォルトのファイル名を設定
                    if (cameraName.Length < 7)
                    {
                        dialog.FileName = cameraName + "_" + startDate + "000000_" + endDate + "000000_00_00";
                    }
                    else
                    {
                        // The camera name is cut to its first seven characters, so "ABCDEFGHIJ"
                        // gives "ABCDEFG_" + startDate + "000000_" + endDate + "000000_00_00".
                        dialog.FileName = cameraName.Substring(0, 7) + "_" + startDate + "000000_" + endDate + "000000_00_00";
                    }

                    if (dialog.ShowDialog() == DialogResult.OK)
                    {
                        // The second argument false overwrites an existing file rather than
                        // appending to it.
                        using (StreamWriter streamWriter = new StreamWriter(dialog.FileName, false, Encoding.UTF8))
                        {
                            //データ出力
                            this.StreamWrite(streamWriter, graphData);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                throw new FaceMatchingException(ex);
            }
        }

        /// <summary>
        /// CSV出力データ作成
        /// </summary>
        /// <param name="streamWriter">StreamWriter</param>
        /// <param name="graphData">出力データリスト</param>
        private void StreamWrite(StreamWriter streamWriter, object[] graphData)
        {
            try
            {
                string tagList = Resources.STR_07_040;

                streamWriter.WriteLine(tagList);

                // Rows are read through dynamic, so each must have these six members at run time,
                // and each must convert to string, or the binder throws.
                var collection = from gd in graphData.Cast<dynamic>()
                                 select gd;
                foreach (var gd in collection)
                {
                    string[] array = new string[]
                                {
                                    gd.guid,
                                    gd.aggregation_date,
                                    gd.sex_code,
                                    gd.age_code,
                                    gd.HHMM,
                                    gd.headcount
                                };
                    // Fields keep the fixed order of the array above, to match the header line.
                    string data = string.Join(",", array);
                    if (!string.IsNullOrEmpty(data))
                    {
                        streamWriter.WriteLine(data);
                    }
                }
            }
            catch (Exception ex)
            {
                throw new FaceMatchingException(ex);
            }
        }
    }
}
