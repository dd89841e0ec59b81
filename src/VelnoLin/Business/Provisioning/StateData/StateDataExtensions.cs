using VelnoLin.Infrastructure.Core.Assertions;

namespace VelnoLin.Business.Provisioning.StateData
{
    /// <summary>
    /// Class of Extensions for IStateData types
    /// </summary>
    public static class StateDataExtensions
    {
        /// <summary>
        /// Converts an IStateData to a concrete type that implements IStateData
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="stateData"></param>
        /// <returns></returns>
        public static T CastTo<T>(this IStateData stateData) where T : IStateData
        {
            // A null is rejected here, before the type check, so a missing value is reported as
            // missing rather than as the wrong type.
            Assertion.NotNull(stateData, () => stateData);

            // Checking the type first lets a mismatch be reported through Assertion instead of
            // surfacing as the cast's own exception.
            Assertion.TypeIs<T>(stateData);

            return (T)stateData;
        }
    }
}
