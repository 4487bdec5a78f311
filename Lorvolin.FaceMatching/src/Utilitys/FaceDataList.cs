/*
 * Builds lists of face rectangles either from comma-separated text or from the detection result
 * arrays of two face libraries. Text input is read in groups of four integers, one face per group,
 * and any incomplete group at the end is dropped. Detection input is read for the first facenum
 * results, and each rectangle is cut down to a square along its longer side before it is stored as
 * FaceData.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Lib_CFaceDetect;
using Lorvolin.Bus.Asx.FW.Common;
using Lib_FaceTracking;

namespace Lorvolin.FaceMatching.Utilitys
{
    /// <summary>
    /// 顔情報のリスト用クラス
    /// </summary>
    class FaceDataList : List<FaceData>
    {
        /// <summary>
        /// Hidden so that a list can only be built from one of the input forms below.
        /// </summary>
        private FaceDataList() { }
        #region コンストラクタ
        /// <summary>
        /// コンストラクタ
        /// </summary>
        /// <param name="faceData">文字列に変換された顔情報(xc,yc,w,hで連結されていること)</param>
        public FaceDataList(string faceData)
        {
            try
            {
                string[] datas = faceData.Split(',');
                
                // Drops the leftover values at the end; for example, ten values leave a remainder
                // of 2, so indexes 9 and 8 are removed and two faces are parsed from the remaining
                // eight.
                if (datas.Length % 4 != 0)
                {
                    List<string> la = new List<string>(datas);
                    for (int i = 0; i < (datas.Length % 4); i++)
                    {
                        la.RemoveAt(datas.Length - (i + 1));
                    }
                    datas = la.ToArray();
                }

                for (int i = 0; i < datas.Length; i += 4)
                {
                    int xc = int.Parse(datas[i]);
                    int yc = int.Parse(datas[i + 1]);
                    int w = int.Parse(datas[i + 2]);
                    int h = int.Parse(datas[i + 3]);
                    this.Add(new FaceData(xc, yc, w, h));
                }
            }
            catch (Exception ex)
            {
                // A non-numeric value or a null input ends up here, so callers see a
                // FaceMatchingException with the original error as its inner exception, and no
                // partial list is returned.
                throw new FaceMatchingException(ex);
            }
        }
        /// <summary>
        /// コンストラクタ
        /// </summary>
        /// <param name="detResults"></param>
        /// <param name="facenum"></param>
        public FaceDataList(DetectResultAsm[] detResults, int facenum)
        {
            // facenum must not exceed the array length, and each element must really be a
            // Lib_FaceTracking.DetectResult_ex, otherwise the cast throws.
            for (int i = 0; i < facenum; i++)
            {
                int xc = ((Lib_FaceTracking.DetectResult_ex)detResults[i]).dispRect[0];
                int yc = ((Lib_FaceTracking.DetectResult_ex)detResults[i]).dispRect[1];
                int w  = ((Lib_FaceTracking.DetectResult_ex)detResults[i]).dispRect[2];
                int h  = ((Lib_FaceTracking.DetectResult_ex)detResults[i]).dispRect[3];
                // Squares the rectangle: with w 60 and h 100 the difference is 40, so yc moves by
                // 20 and h becomes 60; integer division means an odd difference such as 41 also
                // moves it by 20.
                if (h > w)
                {
                    int width = h - w;
                    yc += (width / 2);
                    h = w;
                }
                else if (w > h)
                {
                    int height = w - h;
                    xc += (height / 2);
                    w = h;
                }
                this.Add(new FaceData(xc, yc, w, h));
            }
        }

        /// <summary>
        /// コンストラクタ
        /// </summary>
        /// <param name="detResults"></param>
        /// <param name="facenum"></param>
        public FaceDataList(Lib_CFaceDetect.DetectResult_ex[] detResults, int facenum)
        {
            // Same squaring as the constructor above, but it reads the rect field of the detection
            // library results directly, with no cast.
            for (int i = 0; i < facenum; i++)
            {
                int xc = detResults[i].rect[0];
                int yc = detResults[i].rect[1];
                int w = detResults[i].rect[2];
                int h = detResults[i].rect[3];
                if (h > w)
                {
                    int width = h - w;
                    yc += (width / 2);
                    h = w;
                }
                else if (w > h)
                {
                    int height = w - h;
                    xc += (height / 2);
                    w = h;
                }
                this.Add(new FaceData(xc, yc, w, h));
            }
        }
        #endregion
    }

    /// <summary>
    /// 顔情報用クラス
    /// </summary>
    class FaceData
    {
        /// <summary>
        /// Set once in the constructor and exposed read-only, so a FaceData cannot change after it
        /// is created.
        /// </summary>
        private int x;
        private int y;
        private int w;
        private int h;
        internal int X { get { return x; } }
        internal int Y { get { return y; } }
        internal int W { get { return w; } }
        internal int H { get { return h; } }
        internal FaceData(int x, int y, int w, int h)
        {
            this.x = x;
            this.y = y;
            this.w = w;
            this.h = h;
        }
    }
}
