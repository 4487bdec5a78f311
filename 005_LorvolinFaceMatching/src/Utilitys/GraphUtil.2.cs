using System.Windows.Forms.DataVisualization.Charting;
using Utility.Logs;

namespace Lorvolin.FaceMatching.Utilitys
{
    partial class GraphUtil
    {
    }
}
