/*
 * Holds a display catalog name and an integer type for a fisheye camera; the constructor sets
 * both, and each can be changed later through its property.
 */
using System;

namespace Lorvolin.Bus.Asx.FW.Equipments
{
    public class FishEyeCameraInfomation
    {
        string _dispCatalog;
        int _type;

        public string DispCatalog
        {
            get { return _dispCatalog; }
            set { _dispCatalog = value; }
        }

        public int Type
        {
            get { return _type; }
            set { _type = value; }
        }

        public FishEyeCameraInfomation(string dispCatalogName, int type)
        {
            _dispCatalog = dispCatalogName;
            _type = type;
        }
    }
}
