/*
 * Holds thirteen string detail values for one entry of the know-who search and exposes each one as
 * a bindable property. The constructor fills the backing fields from a dynamic item whose keys are
 * "d1" to "d13", passing each value through StringRestriction with a limit of 256. Later
 * assignments go through the property setters, which raise a change notification named after the
 * property. Because construction writes the fields directly, no notifications fire while an
 * instance is being built.
 */
namespace Lorvolin.FaceMatching.UserControls.UCKnowWhoSearch
{
    /// <summary>
    /// RaisePropertyChanged comes from NotifyPropertyChangedBase. Each setter passes its own
    /// property name as a literal, so renaming a property means changing that string too, or bound
    /// views stop updating.
    /// </summary>
    public class KnowWhoDtlData : NotifyPropertyChangedBase
    {
        private string _strD1;                              //「知っている人」の属性詳細項目（1）

        public string D1                                    //「知っている人」の属性詳細項目（1）
        {
            get { return _strD1; }
            // The notification is raised on every assignment, even when the new value equals the
            // old one, because nothing compares them first.
            set { _strD1 = value; RaisePropertyChanged("D1"); }
        }

        private string _strD2;                              //「知っている人」の属性詳細項目（2）

        public string D2                                    //「知っている人」の属性詳細項目（2）
        {
            get { return _strD2; }
            set { _strD2 = value; RaisePropertyChanged("D2"); }
        }
        private string _strD3;                              //「知っている人」の属性詳細項目（3）

        public string D3                                    //「知っている人」の属性詳細項目（3）
        {
            get { return _strD3; }
            set { _strD3 = value; RaisePropertyChanged("D3"); }
        }
        private string _strD4;                              //「知っている人」の属性詳細項目（4）
        
        public string D4                                    //「知っている人」の属性詳細項目（4）
        {
            get { return _strD4; }
            set { _strD4 = value; RaisePropertyChanged("D4"); }
        }
        private string _strD5;                              //「知っている人」の属性詳細項目（5）
        
        public string D5                                    //「知っている人」の属性詳細項目（5）
        {
            get { return _strD5; }
            set { _strD5 = value; RaisePropertyChanged("D5"); }
        }
        private string _strD6;                              //「知っている人」の属性詳細項目（6）

        public string D6                                    //「知っている人」の属性詳細項目（6）
        {
            get { return _strD6; }
            set { _strD6 = value; RaisePropertyChanged("D6"); }
        }
        private string _strD7;                              //「知っている人」の属性詳細項目（7）

        public string D7                                    //「知っている人」の属性詳細項目（7）
        {
            get { return _strD7; }
            set { _strD7 = value; RaisePropertyChanged("D7"); }
        }
        private string _strD8;                              //「知っている人」の属性詳細項目（8）

        public string D8                                    //「知っている人」の属性詳細項目（8）
        {
            get { return _strD8; }
            set { _strD8 = value; RaisePropertyChanged("D8"); }
        }
        private string _strD9;                              //「知っている人」の属性詳細項目（9）

        public string D9                                    //「知っている人」の属性詳細項目（9）
        {
            get { return _strD9; }
            set { _strD9 = value; RaisePropertyChanged("D9"); }
        }
        private string _strD10;                              //「知っている人」の属性詳細項目（10）

        public string D10                                    //「知っている人」の属性詳細項目（10）
        {
            get { return _strD10; }
            set { _strD10 = value; RaisePropertyChanged("D10"); }
        }
        private string _strD11;                              //「知っている人」の属性詳細項目（11）

        public string D11                                    //「知っている人」の属性詳細項目（11）
        {
            get { return _strD11; }
            set { _strD11 = value; RaisePropertyChanged("D11"); }
        }
        private string _strD12;                              //「知っている人」の属性詳細項目（12）

        public string D12                                    //「知っている人」の属性詳細項目（12）
        {
            get { return _strD12; }
            set { _strD12 = value; RaisePropertyChanged("D12"); }
        }
        private string _strD13;                              //「知っている人」の属性詳細項目（13）

        public string D13                                    //「知っている人」の属性詳細項目（13）
        {
            get { return _strD13; }
            set { _strD13 = value; RaisePropertyChanged("D13"); }
        }
        /// <summary>
        /// Because item is dynamic, IsDefined, the member reads and the string casts are all
        /// resolved at run time. Any field whose key is absent stays null.
        /// </summary>
        public KnowWhoDtlData(dynamic item)
        {
            // Any exception inside this block is caught and dropped, for instance a value that
            // cannot be cast to string. Fields assigned before the failure keep their values,
            // those after it stay null, and the object is still constructed.
            try
            {

            // Each key is checked before it is read. An item carrying only "d1" and "d5" fills
            // _strD1 and _strD5 and leaves the other eleven fields null.
            if (item.IsDefined("d1") ) { _strD1 = StringRestriction((string) item.d1, 256);  }
            if (item.IsDefined("d2") ) { _strD2 = StringRestriction((string) item.d2, 256);  }
            if (item.IsDefined("d3") ) { _strD3 = StringRestriction((string) item.d3, 256);  }
            if (item.IsDefined("d4") ) { _strD4 = StringRestriction((string) item.d4, 256);  }
            if (item.IsDefined("d5") ) { _strD5 = StringRestriction((string) item.d5, 256);  }
            if (item.IsDefined("d6") ) { _strD6 = StringRestriction((string) item.d6, 256);  }
            if (item.IsDefined("d7") ) { _strD7 = StringRestriction((string) item.d7, 256);  }
            if (item.IsDefined("d8") ) { _strD8 = StringRestriction((string) item.d8, 256);  }
            if (item.IsDefined("d9") ) { _strD9 = StringRestriction((string) item.d9, 256);  }
            if (item.IsDefined("d10")) { _strD10 = StringRestriction((string) item.d10, 256); }
            if (item.IsDefined("d11")) { _strD11 = StringRestriction((string) item.d11, 256); }
            if (item.IsDefined("d12")) { _strD12 = StringRestriction((string) item.d12, 256); }
            // Reading stops at d13, so any further key on the item is ignored.
            if (item.IsDefined("d13")) { _strD13 = StringRestriction((string) item.d13, 256); }
            } catch
            {

            }
        }

    }

}
