/*
 * Mutable record describing one effect technique by name, description, validity and pass count,
 * with a one-line text form from ToString.
 */
namespace Evvovik.Quatato.Visualization
{
    public class TechniqueInfo
    {
        #region fields

        private string m_name;
        private string m_description;
        private bool m_valid;
        private int m_passes;

        #endregion

        #region constructors

        /// <summary>
        /// A new technique starts invalid, with an empty description and zero passes, until the
        /// caller fills these in.
        /// </summary>
        public TechniqueInfo(string name)
        {
            m_name = name;
            m_description = "";
            m_valid = false;
            m_passes = 0;
        }
        #endregion

        #region properties

        public string Name
        {
            get { return m_name; }
            set { m_name = value; }
        }
        public string Description
        {
            get { return m_description; }
            set { m_description = value; }
        }
        public bool IsValid
        {
            get { return m_valid; }
            set { m_valid = value; }
        }
        public int Passes
        {
            get { return m_passes; }
            set { m_passes = value; }
        }

        #endregion

        #region methods

        public override string ToString()
        {
            // Example: a new TechniqueInfo("Blur") gives TechniqueInfo 'Blur': Description=,
            // Valid=False, 0 Passes.
            return string.Format("TechniqueInfo '{0}': Description={1}, Valid={2}, {3} Passes.", m_name, m_description, m_valid, m_passes);
        }

        #endregion
    }
}
