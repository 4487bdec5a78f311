/*
 * Holds seven integer settings for frame-synthesis enhancement. Each setter clamps an out-of-range
 * value to a fixed range instead of rejecting it: 0 to 1 for IsUse and DetectMode, 0 to 4 for
 * Type, 1 to 16 for Precision and Range, 0 to 15 for DetectLevel and 0 to 36 for NoiseLevel. No
 * setter reads another field, so the properties can be assigned in any order without affecting one
 * another. A new or default instance starts with every field at 0, because struct initialization
 * does not run the setters. Precision and Range therefore read 0 until they are assigned, which is
 * below the minimum of 1 their setters enforce.
 */
using System;
using System.Net.Sockets;

namespace Lorvolin.Bus.Asx.FW.Equipments
{
    #region Frame Synthesis enhancement information
    public struct EnhancementInfoFrmsyn
    {
        private int _isUse;
        private int _type;
        /// <summary>
        /// Precision and Range are the only fields here whose lower bound is 1 rather than 0.
        /// </summary>
        private int _precision;
        private int _range;
        private int _detectMode;
        private int _detectLevel;
        private int _noiseLevel;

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

        public int Type
        {
            get
            {
                return _type;
            }

            set
            {
                // Type = 5 stores 4, and Type = -1 stores 0.
                if (value < 0)
                {
                    this._type = 0;
                }
                else if (value > 4)
                {
                    this._type = 4;
                }
                else
                {
                    this._type = value;
                }
            }
        }

        public int Precision
        {
            get
            {
                return _precision;
            }

            set
            {
                // The lower bound is 1, so Precision = 0 stores 1 and Precision = 20 stores 16.
                if (value < 1)
                {
                    this._precision = 1;
                }
                else if (value > 16)
                {
                    this._precision = 16;
                }
                else
                {
                    this._precision = value;
                }
            }
        }

        public int Range
        {
            get
            {
                return _range;
            }

            set
            {
                // Range = 0 stores 1, Range = 17 stores 16, and 1 through 16 are stored unchanged.
                if (value < 1)
                {
                    this._range = 1;
                }
                else if (value > 16)
                {
                    this._range = 16;
                }
                else
                {
                    this._range = value;
                }
            }
        }

        public int DetectMode
        {
            get
            {
                return _detectMode;
            }

            set
            {
                if (value < 0)
                {
                    this._detectMode = 0;
                }
                else if (value > 1)
                {
                    this._detectMode = 1;
                }
                else
                {
                    this._detectMode = value;
                }
            }
        }

        public int DetectLevel
        {
            get
            {
                return _detectLevel;
            }

            set
            {
                // The upper bound is 15, not 16, so DetectLevel = 16 stores 15.
                if (value < 0)
                {
                    this._detectLevel = 0;
                }
                else if (value > 15)
                {
                    this._detectLevel = 15;
                }
                else
                {
                    this._detectLevel = value;
                }
            }
        }

        public int NoiseLevel
        {
            get
            {
                return _noiseLevel;
            }

            set
            {
                // NoiseLevel = 40 stores 36, and NoiseLevel = -3 stores 0.
                if (value < 0)
                {
                    this._noiseLevel = 0;
                }
                else if (value > 36)
                {
                    this._noiseLevel = 36;
                }
                else
                {
                    this._noiseLevel = value;
                }
            }
        }
    }

    #endregion
}
