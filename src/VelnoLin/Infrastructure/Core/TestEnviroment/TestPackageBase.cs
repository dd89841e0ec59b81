namespace VelnoLin.Infrastructure.Core.TestEnviroment
{
    /// <summary>
    /// Base for a named test package that gets prepared before use and cleaned up afterwards.
    /// </summary>
    public abstract class TestPackageBase
    {
        //
        // Public members
        //
        public string PackageName { get; protected set; }

        //
        // Member functions
        //

        /// <summary>
        /// Prepare the package
        /// </summary>
        public abstract void Prepare();

        /// <summary>
        /// Cleanup the package
        /// </summary>
        public abstract void Cleanup();

        //
        // Constructor
        //

        protected TestPackageBase()
        { }
    }
}
