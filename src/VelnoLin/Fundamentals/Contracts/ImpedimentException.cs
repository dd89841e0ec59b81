namespace VelnoLin.Fundamentals.Contracts
{
    using System;

    /// <summary>
    /// Thrown when a command is refused; carries every impediment that was found, so the caller can
    /// report all of them at once.
    /// </summary>
    public class ImpedimentException : Exception
    {
        public ImpedimentException(string message, ImpedimentSet impediments)
            : base(impediments == null || impediments.IsEmpty() ? message : $"{message} ({impediments})")
        {
            Impediments = impediments ?? new ImpedimentSet();
        }

        public ImpedimentSet Impediments { get; }
    }
}
