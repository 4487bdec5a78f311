using System.Windows;

using Genetec.Sdk;
using Genetec.Sdk.Media;
using Genetec.Sdk.Entities;

namespace Lorvolin.FMGenetec.Sdk.Media
{
    /// <summary>
    /// Members are declared fastest-first and then slowest-last out of order, so underlying values
    /// do not track playback rate; never compare or sort speeds by their numeric value. Speed1X is
    /// 0 and is the default of an unset field.
    /// </summary>
    public enum PlaySpeed
    {
        /// <summary>
        /// Represents 1x.
        /// </summary>
        Speed1X,
        /// <summary>
        /// Represents 2x.
        /// </summary>
        Speed2X,
        /// <summary>
        /// Represents 4x.
        /// </summary>
        Speed4X,
        /// <summary>
        /// Represents 6x.
        /// </summary>
        Speed6X,
        /// <summary>
        /// Represents 8x.
        /// </summary>
        Speed8X,
        /// <summary>
        /// Represents 10x.
        /// </summary>
        Speed10X,
        /// <summary>
        /// Represents 20x.
        /// </summary>
        Speed20X,
        /// <summary>
        /// Represents 40x.
        /// </summary>
        Speed40X,
        /// <summary>
        /// Represents 100x.
        /// </summary>
        Speed100X,
        /// <summary>
        /// Represents 1/2x.
        /// </summary>
        SpeedHalfX,
        /// <summary>
        /// Represents 1/8x.
        /// </summary>
        SpeedOneEigthX,
        /// <summary>
        /// Represents 1/4x.
        /// </summary>
        SpeedQuarterX,
        /// <summary>
        /// Represents 1/3x.
        /// </summary>
        SpeedThirdX,
    }
}
