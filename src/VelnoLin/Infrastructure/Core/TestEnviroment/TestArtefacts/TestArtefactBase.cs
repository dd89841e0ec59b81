namespace VelnoLin.Infrastructure.Core.TestEnviroment.TestArtefacts
{
    /// <summary>
    /// Shared contract for anything a test needs set up before it runs and taken down after it.
    /// </summary>
    public abstract class TestArtefactBase
    {
        //
        // Member functions
        //

        /// <summary>
        /// Prepare the test artefact for latter usage
        /// </summary>
        public abstract void Prepare();

        /// <summary>
        /// Clean after usage
        /// </summary>
        public abstract void Cleanup();
    }
}
