namespace VelnoLin.Infrastructure.Core.TestEnviroment
{
    public class TestEnvironmentFacadeBase 
    {
        //
        // Constructor
        //
        protected TestEnvironmentFacadeBase()
        {
        }

        //
        // Static members
        //

        /// <summary>
        /// Return a new initialized instance of the test environment facade
        /// </summary>
        /// <returns></returns>
        public static TestEnvironmentFacadeBase Create()
        {
            // Create always builds the base type itself, so a derived Initialize is never reached
            // through this method; the cast changes nothing.
            var facade = new TestEnvironmentFacadeBase();
            // Initialize runs after construction so setup stays out of the constructor; here it
            // does nothing.
            facade.Initialize();
            return facade;
        }

        //
        // Protected members
        //
        protected virtual void Initialize()
        { }
    }
}
