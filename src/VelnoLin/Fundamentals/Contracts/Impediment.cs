namespace VelnoLin.Fundamentals.Contracts
{
    using System;

    /// <summary>
    /// One reason why a command cannot be carried out, named by a stable identifier such as
    /// "BasicPatientManagementImpediments.NoPatient". Two impediments with the same identifier are
    /// the same reason.
    /// </summary>
    public class Impediment : IEquatable<Impediment>
    {
        public Impediment(string identifier)
            : this(identifier, null)
        {
        }

        /// <summary>
        /// The message carries the text a storage layer reported with the impediment, where it gave
        /// one instead of an identifier.
        /// </summary>
        public Impediment(string identifier, string message)
        {
            Identifier = identifier ?? string.Empty;
            Message = message;
        }

        public string Identifier { get; }

        public string Message { get; }

        public bool Equals(Impediment other) =>
            other != null && Identifier == other.Identifier && Message == other.Message;

        public override bool Equals(object obj) => Equals(obj as Impediment);

        public override int GetHashCode() => Identifier.GetHashCode();

        public override string ToString() => string.IsNullOrEmpty(Message) ? Identifier : $"{Identifier}: {Message}";
    }
}
