using System.Windows.Forms.DataVisualization.Charting;

namespace Lorvolin.FaceMatching.Utilitys
{
    partial class GraphUtil
    {
    }
}
