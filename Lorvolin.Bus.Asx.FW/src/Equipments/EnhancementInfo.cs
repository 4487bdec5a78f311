/*
 * Defines value-type settings for image enhancement. EnhancementInfo groups four parameter structs
 * with a name, and EnhancementInfoMask holds a use flag and two points. The setters enforce
 * limits: the name is cut to 16 characters and the flag is clamped to 0 or 1. Because these are
 * structs, assignment copies them, so changing a copy leaves the original unchanged.
 */
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;
using Lorvolin.Bus.Asx.FW.Common;

namespace Lorvolin.Bus.Asx.FW.Equipments
{
    /// <summary>
    /// Enhancement情報.
    /// </summary>
    public struct EnhancementInfo
    {
        /// <summary>雪ノイズ除去.</summary>
        public EnhancementInfoSnow ParamSnow;
        /// <summary>デッドタイムコントロール.</summary>
        public EnhancementInfoDtcc ParamDtcc;
        /// <summary>フレーム同期調整.</summary>
        public EnhancementInfoFrmsyn ParamFrmsyn;
        /// <summary>安全マスクの項目.</summary>
        public EnhancementInfoMask ParamMask;
        /// <summary>
        /// Null in a default EnhancementInfo until ParamName is set.
        /// </summary>
        private string _paramName;

        /// <summary>
        /// パラメータ名のプロパティ.<br />
        /// プロパティ.
        /// </summary>
        public string ParamName
        {
            get
            {
                return _paramName;
            }
            set
            {
                // Longer names are cut, not rejected: a 20-character value keeps its first 16
                // characters. A null value throws NullReferenceException here, because Length is
                // read before anything else.
                if (value.Length > 16)
                {
                    _paramName = value.Remove(16);
                }
                else
                {
                    _paramName = value;
                }
            }
        }
    }

    /// <summary>
    /// マスク情報.
    /// </summary>
    public struct EnhancementInfoMask
    {
        private int _isUse;
        private Point _startPosRatio;
        private Point _endPosRatio;

        /// <summary>
        /// IsUseのプロパティ.<br />
        /// プロパティ.
        /// </summary>
        public int IsUse
        {
            get
            {
                return _isUse;
            }
            set
            {
                // Out-of-range values are clamped rather than rejected: -3 becomes 0 and 5 becomes
                // 1. A default struct starts at 0.
                if (value < 0)
                {
                    _isUse = 0;
                }
                else if (value > 1)
                {
                    _isUse = 1;
                }
                else
                {
                    _isUse = value;
                }
            }
        }

        /// <summary>
        /// 始点座標のプロパティ.<br />
        /// プロパティ.
        /// </summary>
        public Point StartPosRatio
        {
            get
            {
                return _startPosRatio;
            }
            set
            {
                _startPosRatio = value;
            }
        }

        /// <summary>
        /// 終点座標のプロパティ.<br />
        /// プロパティ.
        /// </summary>
        public Point EndPosRatio
        {
            get
            {
                return _endPosRatio;
            }
            set
            {
                _endPosRatio = value;
            }
        }
    }
}
