/*
 * A data result with no payload, whose order result type is the empty string.
 */
using System;
using System.Xml.Serialization;

namespace Evvovik.Acquisition.Common.Defines
{
    [Serializable]
    public class EmptyDataResult : DataResult
    {
        public override string OrderResultType
        {
            get { return ""; }
        }
        public EmptyDataResult() { }
    }
}
