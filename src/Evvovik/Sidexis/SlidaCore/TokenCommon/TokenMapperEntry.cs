/*
 * Bundles the three delegates that map one token property: one returns the property's name for a
 * token, one sets a value on the token from a string, and one reads the value back as a string.
 * The constructor rejects null for each of them, so every entry is fully populated and callers can
 * invoke any of them without checks.
 */
using System;
using Evvovik.Sidexis.SlidaCore.Tokens;

namespace Evvovik.Sidexis.SlidaCore.TokenCommon
{
    public class TokenMapperEntry
    {
        public TokenMapperEntry(GetPropertyNameFunction tokenProperty, SetPropertyValueFunction setPropertyValueFunction,
            GetPropertyValueFunction getPropertyValueFunction)
        {
            if (tokenProperty == null)
            {
                throw new ArgumentNullException("tokenProperty");
            }

            if (setPropertyValueFunction == null)
            {
                throw new ArgumentNullException("setPropertyValueFunction");
            }

            if (getPropertyValueFunction == null)
            {
                throw new ArgumentNullException("getPropertyValueFunction");
            }
            GetPropertyNameFunc = tokenProperty;
            SetAction = setPropertyValueFunction;
            GetFunc = getPropertyValueFunction;
        }

        public delegate string GetPropertyNameFunction(SlidaTokenBase tokenInstance);

        public delegate string GetPropertyValueFunction(SlidaTokenBase tokenInstance);

        public delegate void SetPropertyValueFunction(SlidaTokenBase tokenInstance, string propertyName);

        /// <summary>
        /// The private setters keep all three delegates fixed once the entry is constructed.
        /// </summary>
        public GetPropertyNameFunction GetPropertyNameFunc { get; private set; }

        public SetPropertyValueFunction SetAction { get; private set; }

        public GetPropertyValueFunction GetFunc { get; private set; }
    }
}
