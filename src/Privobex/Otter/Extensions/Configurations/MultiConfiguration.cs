/*
 * Wraps any number of configurations of one type as a single persisted configuration that can be
 * enumerated. Persisting it persists each contained configuration in turn, and enumeration yields
 * them in the order they were supplied.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Privobex.Extensibility.Configurations;
using Inedo.Serialization;

namespace Privobex.Otter.Extensions.Configurations
{
    [Serializable]
    [Undisclosed]
    public sealed class MultiConfiguration<TConfig> : PersistedConfiguration, IEnumerable<TConfig> where TConfig : PersistedConfiguration
    {
        /// <summary>
        /// Never null: every constructor assigns an array, possibly empty.
        /// </summary>
        private TConfig[] configs;

        public MultiConfiguration()
        {
            this.configs = new TConfig[0];
        }
        /// <summary>
        /// The cast makes the call bind to the IEnumerable overload; without it, it would resolve
        /// to this same constructor.
        /// </summary>
        public MultiConfiguration(params TConfig[] configurations)
            : this((IEnumerable<TConfig>)configurations)
        {
        }
        public MultiConfiguration(IEnumerable<TConfig> configurations)
        {
            if (configurations == null)
                throw new ArgumentNullException("configurations");

            // ToArray takes a snapshot, so later changes to the source sequence do not affect this
            // instance.
            this.configs = configurations.ToArray();
        }

        /// <summary>
        /// Writes no data of its own; with no contained configurations it persists nothing.
        /// </summary>
        public override void Persist(ConfigurationPersistenceContext context)
        {
            foreach (var c in this.configs)
            {
                c.Persist(context);
            }
        }

        IEnumerator<TConfig> IEnumerable<TConfig>.GetEnumerator()
        {
            return ((IEnumerable<TConfig>)this.configs).GetEnumerator();
        }
        IEnumerator IEnumerable.GetEnumerator()
        {
            return this.configs.GetEnumerator();
        }
    }
}
