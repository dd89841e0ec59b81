namespace VelnoLin.Tools.Extensions.Events
{
    using System;
    using System.Collections.Generic;
    using VelnoLin.Tools.Extensions.Events.Contracts;
    using Microsoft.Practices.Prism.Events;

    /// <summary>
    /// An fenterix token implementation, which allows for the management of event subscriptions.
    /// </summary>
    public class FenterixSubscriptionToken : IFenterixSubscriptionToken, IEquatable<IFenterixSubscriptionToken>
    {
        private readonly List<object> _strongReferences;
        private bool isActive;
        private Guid patientSelectionGuid;
        private SubscriptionToken prismToken;

        /// <summary>
        /// Initializes a new instance of the <see cref="FenterixSubscriptionToken"/> class.
        /// </summary>
        public FenterixSubscriptionToken()
        {
            this._strongReferences = new List<object>();
            this.isActive = true;
            // Starts with a Prism token whose unsubscribe action does nothing. This keeps Equals
            // and GetHashCode working before a real subscription token is assigned.
            this.PrismSubscriptionToken = new SubscriptionToken(token => { });
        }

        /// <summary>
        /// Gets a reference to the Prism token object.
        /// </summary>
        public object AnyToken
        {
            get
            {
                return this.PrismSubscriptionToken;
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether the subscription is active or not.
        /// </summary>
        internal bool IsActive
        {
            get
            {
                return this.isActive;
            }

            set
            {
                this.isActive = value;
            }
        }

        /// <summary>
        /// Gets or sets a value identifying the patient guid bound to this subscription.
        /// </summary>
        internal Guid PatientSelectionGuid
        {
            get
            {
                return this.patientSelectionGuid;
            }

            set
            {
                this.patientSelectionGuid = value;
            }
        }

        /// <summary>
        /// Gets or sets a prism token, identifying the subscription.
        /// </summary>
        internal SubscriptionToken PrismSubscriptionToken
        {
            get
            {
                return this.prismToken;
            }

            set
            {
                this.prismToken = value;
            }
        }

        /// <summary>
        /// Adds a strong reference to the subscription. This prevents the subscription going out of scope so it 
        /// can always be unsubscribed, even if the subscriber forgets or is incapable of doing so.
        /// </summary>
        /// <param name="obj">A subscription instance to hold a strong reference against.</param>
        internal void AddStrongReference(object obj)
        {
            // Entries are only ever added here, so each referenced object stays reachable for as
            // long as this token is.
            this._strongReferences.Add(obj);
        }

        /// <inheritdoc />
        public override bool Equals(object obj)
        {
            if (!(obj is IFenterixSubscriptionToken))
            {
                return false;
            }

            return this.Equals((IFenterixSubscriptionToken)obj);
        }

        /// <inheritdoc />
        public bool Equals(IFenterixSubscriptionToken other)
        {
            // Equality depends only on the Prism token. The active flag, patient guid and held
            // references are ignored. Any other IFenterixSubscriptionToken implementation is never
            // equal to this one.
            if (other is FenterixSubscriptionToken)
            {
                FenterixSubscriptionToken castOther = (FenterixSubscriptionToken)other;
                return this.PrismSubscriptionToken.Equals(castOther.PrismSubscriptionToken);
            }

            return false;
        }

        /// <inheritdoc />
        public override int GetHashCode()
        {
            // Matches Equals. Reassigning PrismSubscriptionToken changes the hash, so do not
            // replace it while the token is used as a key in a dictionary or hash set.
            return this.PrismSubscriptionToken.GetHashCode();
        }
    }
}
