/*
 * Plain bundle of three booleans, source and destination column ids, and name and label strings,
 * with no behavior.
 */
using System;

namespace ProjectWiseBridge
{
    public struct CAttrItem
    {
        public bool _bVisible;
        public bool _bChecked;
        public bool _bCanCopy;

        public Int32 _lSrcColId;
        public Int32 _lDestColId;
        
        public string _strName;
        public string _strLabel;
    }
}
