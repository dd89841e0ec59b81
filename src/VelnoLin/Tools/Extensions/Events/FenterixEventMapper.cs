namespace VelnoLin.Tools.Extensions.Events
{
    using System;
    using System.Collections.Generic;
    using Microsoft.Practices.Prism.Events;

    /// <summary>
    /// Class which maps a <see cref="FenterixEventBase"/> to a composite Prism <see cref="EventBase"/>.
    /// </summary>
    internal class FenterixEventMapper
    {
        private static FenterixEventMapper instance;
        /// <summary>
        /// One entry per event type. The event and its Prism event are created together, so every
        /// later lookup for that type returns the same pair.
        /// </summary>
        private readonly Dictionary<Type, EventPair> eventMapping;
        private readonly object _syncAccess;

        /// <summary>
        /// Initializes a new instance of the <see cref="FenterixEventMapper"/> class.
        /// </summary>
        private FenterixEventMapper()
        {
            this.eventMapping = new Dictionary<Type, EventPair>();
            this._syncAccess = new object();
        }

        /// <summary>
        /// Returns an instance of the singleton event mapper.
        /// </summary>
        /// <returns>An instance of this singleton class.</returns>
        public static FenterixEventMapper GetInstance()
        {
            if (instance == null)
            {
                instance = new FenterixEventMapper();
            }

            return instance;
        }

        /// <summary>
        /// Gets the prism event based on the <see cref="FenterixEventBase"/> type.
        /// </summary>
        /// <param name="fenterixEvent">The event used as the key to find the underlying prism event it was mapped 
        /// against.</param>
        /// <returns>The prism event mapped.</returns>
        internal EventBase GetPrismEvent(FenterixEventBase fenterixEvent)
        {
            lock (this._syncAccess)
            {
                // Keyed by the runtime type, so an instance finds only its own type's entry. The
                // result is null until that type has been requested through a generic overload.
                if (this.eventMapping.ContainsKey(fenterixEvent.GetType()))
                {
                    return this.eventMapping[fenterixEvent.GetType()].PrismEvent;
                }
            }

            return null;
        }

        internal EventBase GetPrismEvent<TFenterixType>()
            where TFenterixType : FenterixEventBase
        {
            lock (this._syncAccess)
            {
                if (!this.eventMapping.ContainsKey(typeof(TFenterixType)))
                {
                    // Activator needs a public parameterless constructor on TFenterixType. If it is
                    // missing, creation throws before Add, and no entry is stored.
                    EventPair pair = new EventPair
                    {
                        FenterixEvent = (FenterixEventBase)Activator.CreateInstance(typeof(TFenterixType)),
                        PrismEvent = CreateMappedEvent<TFenterixType>()
                    };

                    this.eventMapping.Add(typeof(TFenterixType), pair);
                }

                return this.eventMapping[typeof(TFenterixType)].PrismEvent;
            }
        }

        internal FenterixEventBase GetFenterixEvent<TFenterixType>()
            where TFenterixType : FenterixEventBase
        {
            lock (this._syncAccess)
            {
                if (!this.eventMapping.ContainsKey(typeof(TFenterixType)))
                {
                    EventPair pair = new EventPair()
                    {
                        FenterixEvent = (FenterixEventBase)Activator.CreateInstance(typeof(TFenterixType)),
                    };

                    // If creating the Prism event throws, nothing is added, so the next request
                    // for this type tries again from the start.
                    pair.PrismEvent = CreateMappedEvent<TFenterixType>();

                    this.eventMapping.Add(typeof(TFenterixType), pair);
                }

                return this.eventMapping[typeof(TFenterixType)].FenterixEvent;
            }
        }

        private static EventBase CreateMappedEvent<TFenterixType>()
        {
            // This expects TFenterixType to derive directly from a generic base. For example,
            // ConfigurationChangedEvent : FenterixEvent<object> gives
            // CompositePresentationEvent<object>. A non-generic direct base has no generic
            // arguments, so indexing it throws.
            Type publisherType = typeof(TFenterixType).BaseType.GetGenericArguments()[0];

            return (EventBase)Activator.CreateInstance(typeof(CompositePresentationEvent<>).MakeGenericType(publisherType));
        }
    }
}
