namespace VelnoLin.Presentation.Controls.Contracts
{
    /// <summary>
    /// Keeps the section states an accordion saved, so that an accordion showing the same sections
    /// again opens them as they were.
    /// </summary>
    public class AccordionStateKeeper
    {
        private AccordionConfiguration _configuration = new AccordionConfiguration();

        public virtual void SaveConfiguration(AccordionConfiguration configuration)
        {
            _configuration = configuration ?? new AccordionConfiguration();
        }

        public virtual AccordionConfiguration LoadConfiguration()
        {
            return _configuration;
        }
    }
}
