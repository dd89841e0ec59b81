using System.Collections.Generic;

namespace VelnoLin.Presentation.Controls.Contracts
{
    /// <summary>
    /// The open state of each accordion section, by section id.
    /// </summary>
    public class AccordionConfiguration
    {
        public List<AccordionItemConfiguration> Configuration { get; set; } = new List<AccordionItemConfiguration>();
    }

    /// <summary>
    /// Whether the section with this id is open.
    /// </summary>
    public class AccordionItemConfiguration
    {
        public AccordionItemConfiguration()
        {
        }

        public AccordionItemConfiguration(string id, bool state)
        {
            Id = id;
            State = state;
        }

        public string Id { get; set; }

        public bool State { get; set; }
    }
}
