/*
 * Holds six integer settings for DTCC enhancement. Each property setter clamps an out-of-range
 * value to the nearest bound instead of rejecting it, so no assignment throws. The ranges are 0 to
 * 1 for IsUse, 0 to 3 for Mode, and 0 to 255 for Level, Brightness, ColorLevel and Size. A new or
 * default instance has every field at 0, which lies inside every range here. Being a struct, it is
 * copied whole on assignment, so changing a copy leaves the original unchanged.
 */
using System.Net.Sockets;
using System.Web;

namespace Lorvolin.Bus.Asx.FW.Equipments
{
    #region DTCC enhancement information
    public struct EnhancementInfoDtcc
    {
        /// <summary>
        /// The backing fields are written only by the setters below, so after any assignment
        /// through a property the field holds a value within that property's range.
        /// </summary>
        private int _isUse;
        private int _mode;
        private int _level;
        private int _brightness;
        private int _colorLevel;
        private int _size;

        public int IsUse
        {
            get
            {
                return _isUse;
            }

            set
            {
                // Only one branch can match because the lower bound is below the upper. IsUse = 2
                // stores 1, and IsUse = -1 stores 0.
                if (value < 0)
                {
                    this._isUse = 0;
                }
                else if (value > 1)
                {
                    this._isUse = 1;
                }
                else
                {
                    this._isUse = value;
                }
            }
        }

        public int Mode
        {
            get
            {
                return _mode;
            }

            set
            {
                // Mode = 7 stores 3, Mode = -4 stores 0, and 0 through 3 are stored unchanged.
                if (value < 0)
                {
                    this._mode = 0;
                }
                else if (value > 3)
                {
                    this._mode = 3;
                }
                else
                {
                    this._mode = value;
                }
            }
        }

        public int Level
        {
            get
            {
                return _level;
            }

            set
            {
                // Level, Brightness, ColorLevel and Size share the 0 to 255 clamp. For example,
                // Level = 300 stores 255 and Level = -5 stores 0.
                if (value < 0)
                {
                    this._level = 0;
                }
                else if (value > 255)
                {
                    this._level = 255;
                }
                else
                {
                    this._level = value;
                }
            }
        }

        public int Brightness
        {
            get
            {
                return _brightness;
            }

            set
            {
                if (value < 0)
                {
                    this._brightness = 0;
                }
                else if (value > 255)
                {
                    this._brightness = 255;
                }
                else
                {
                    this._brightness = value;
                }
            }
        }

        public int ColorLevel
        {
            get
            {
                return _colorLevel;
            }

            set
            {
                if (value < 0)
                {
                    this._colorLevel = 0;
                }
                else if (value > 255)
                {
                    this._colorLevel = 255;
                }
                else
                {
                    this._colorLevel = value;
                }
            }
        }

        public int Size
        {
            get
            {
                return _size;
            }

            set
            {
                if (value < 0)
                {
                    this._size = 0;
                }
                else if (value > 255)
                {
                    this._size = 255;
                }
                else
                {
                    this._size = value;
                }
            }
        }
    }
    #endregion
}
