/*
 * Carries the outcome of an emend step: an optional scan identifier and a success flag that cannot
 * go back to true once it has been set to false.
 */
using System;
  
namespace Evvovik.Business.MediaRelocation.Server
{
    public class EmendResponseData
    {
        private bool _boolResult = true;

        public EmendResponseData()
        {
            ScanWithoutVolume = null;
        }

        /// <summary>
        /// BoolResult is assigned through its setter, so passing true keeps the default true and
        /// passing false latches failure.
        /// </summary>
        public EmendResponseData(Guid scansWithoutVolume, bool boolResult)
        {
            ScanWithoutVolume = scansWithoutVolume;
            BoolResult = boolResult;
        }

        public Guid? ScanWithoutVolume { get; set; }

        public bool BoolResult
        {
            get { return _boolResult;}
          
            set
            {
                if (_boolResult && !value)
                {
                    _boolResult = false;
                }
            }
        }
    }
}
