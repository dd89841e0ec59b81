/*
 * Attribute placing a fixed string ID on a class or struct; PersistenceIDFromAttribute reads it to
 * supply each instance's persistence ID.
 */
using System;
using VelnoLin.Data.Dto;

namespace Evvovik.Sidexis.Business.Common.Contracts.MediaFrame
{
    //Used only for MFType at the moment
    [AttributeUsage(AttributeTargets.Class | AttributeTargets.Struct)]
    public class PersistenceIDAttribute : Attribute
    {
        readonly string _id;

        public PersistenceIDAttribute(string id)
        {
            _id = id;
        }

        public string ID
        {
            get { return _id; }
        }
    }
}
