/*
 * Holds three integer settings for snow enhancement. Each setter clamps an out-of-range value to
 * the nearest bound: 0 to 1 for IsUse and Mode, and 1 to 32 for Level. Struct initialization
 * bypasses the setter, so a default instance has Level at 0 until Level is assigned.
 */
using System.Net.Sockets;

namespace Lorvolin.Bus.Asx.FW.Equipments
{
    public struct EnhancementInfoSnow
    {
        private int _isUse;
        private int _mode;
        private int _level;

        public int IsUse
        {
            get
            {
                return _isUse;
            }

            set
            {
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
                if (value < 0)
                {
                    this._mode = 0;
                }
                else if (value > 1)
                {
                    this._mode = 1;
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
                // Level has a lower bound of 1, so Level = 0 stores 1 and Level = 50 stores 32.
                if (value < 1)
                {
                    this._level = 1;
                }
                else if (value > 32)
                {
                    this._level = 32;
                }
                else
                {
                    this._level = value;
                }
            }
        }

    }
}
