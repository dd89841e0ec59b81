using System;
using Evvovik.Sidexis.SlidaCore.Tokens;

namespace Evvovik.Sidexis.SlidaCore.TokenCommon
{
    /// <summary>
    /// Holds the three delegates that map one token property to a name and a value; all three are
    /// required.
    /// </summary>
    public class TokenMapperEntry
    {
        public TokenMapperEntry(GetPropertyNameFunction getPropertyNameFunc, SetPropertyValueFunction setAction,
            GetPropertyValueFunction getFunc)
        {
            if (getPropertyNameFunc == null)
            {
                throw new ArgumentNullException("getPropertyNameFunc");
            }

            if (setAction == null)
            {
                throw new ArgumentNullException("setAction");
            }

            if (getFunc == null)
            {
                throw new ArgumentNullException("getFunc");
            }
            GetPropertyNameFunc = getPropertyNameFunc;
            SetAction = setAction;
            GetFunc = getFunc;
        }

        public delegate string GetPropertyNameFunction(SlidaTokenBase tokenInstance);

        public delegate string GetPropertyValueFunction(SlidaTokenBase tokenInstance);

        /// <summary>
        /// The second argument is named as a property name but receives the value to set.
        /// </summary>
        public delegate void SetPropertyValueFunction(SlidaTokenBase tokenInstance, string propertyName);

        public GetPropertyNameFunction GetPropertyNameFunc { get; private set; }

        public SetPropertyValueFunction SetAction { get; private set; }

        public GetPropertyValueFunction GetFunc { get; private set; }
    }
}
