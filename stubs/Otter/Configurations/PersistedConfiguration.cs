// Replaces the SDK's configuration model (Privobex.Extensibility.Configurations: PersistedConfiguration,
// IExistential, ComparisonResult, Difference, ConfigurationPersistenceContext, ConfigurationStatus).
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Threading.Tasks;
using Inedo.Diagnostics;
using Inedo.Serialization;
using Privobex.Extensibility.Operations;

namespace Privobex.Extensibility.Configurations
{
    /// <summary>A configuration that may be absent; absent ones compare only on Exists.</summary>
    public interface IExistential
    {
        bool Exists { get; }
    }

    public enum ConfigurationStatus
    {
        Unknown,
        Current,
        Drift,
        Error
    }

    /// <summary>One property whose desired and actual values differ.</summary>
    public sealed class Difference
    {
        public Difference(string name, object desiredValue, object actualValue)
        {
            this.Name = name;
            this.DesiredValue = desiredValue;
            this.ActualValue = actualValue;
        }

        public string Name { get; }
        public object DesiredValue { get; }
        public object ActualValue { get; }
        public override string ToString() => $"{this.Name}: desired {this.DesiredValue}, actual {this.ActualValue}";
    }

    public sealed class ComparisonResult
    {
        public static ComparisonResult Identical { get; } = new ComparisonResult(Enumerable.Empty<Difference>());

        public ComparisonResult(IEnumerable<Difference> differences) => this.Differences = (differences ?? Enumerable.Empty<Difference>()).ToList().AsReadOnly();

        public IReadOnlyList<Difference> Differences { get; }
        public bool AreEqual => this.Differences.Count == 0;
    }

    /// <summary>
    /// A configuration read from or wanted on a server. The key is the [ConfigurationKey] property;
    /// comparison covers [Persistent] properties without [IgnoreConfigurationDrift].
    /// </summary>
    [Serializable]
    public abstract class PersistedConfiguration
    {
        public virtual string ConfigurationKey
        {
            get
            {
                var keys = this.GetType().GetProperties().Where(p => p.IsDefined(typeof(ConfigurationKeyAttribute), true)).Select(p => p.GetValue(this)?.ToString());
                return string.Join("::", keys);
            }
        }

        public virtual Task<ComparisonResult> CompareAsync(PersistedConfiguration other, IOperationCollectionContext context)
        {
            if (other == null)
                throw new ArgumentNullException(nameof(other));

            if (this is IExistential desired && other is IExistential actual)
            {
                if (!desired.Exists && !actual.Exists)
                    return Task.FromResult(ComparisonResult.Identical);
                if (desired.Exists != actual.Exists)
                    return Task.FromResult(new ComparisonResult(new[] { new Difference(nameof(IExistential.Exists), desired.Exists, actual.Exists) }));
            }

            var differences = new List<Difference>();
            foreach (var property in Persistence.GetPersistentProperties(this.GetType(), true).Where(p => !p.IsDefined(typeof(IgnoreConfigurationDriftAttribute), true)))
            {
                var x = property.GetValue(this);
                var y = property.GetValue(other);
                if (x != null && !Equals(x, y))
                    differences.Add(new Difference(property.Name, x, y));
            }

            return Task.FromResult(new ComparisonResult(differences));
        }

        /// <summary>Stores this configuration as persisted XML under its type name and key.</summary>
        public virtual void Persist(ConfigurationPersistenceContext context)
        {
            if (context == null)
                throw new ArgumentNullException(nameof(context));

            context.StoreConfigurationValueAsync(this.GetType().Name, this.ConfigurationKey, Persistence.SerializeToPersistedObjectXml(this)).GetAwaiter().GetResult();
        }
    }

    /// <summary>Where collected configurations go for one server, execution and role.</summary>
    public abstract class ConfigurationPersistenceContext
    {
        protected ConfigurationPersistenceContext(int serverId, int executionId, int? serverRoleId, ILogSink logger)
        {
            this.ServerId = serverId;
            this.ExecutionId = executionId;
            this.ServerRoleId = serverRoleId;
            this.Logger = logger ?? throw new ArgumentNullException(nameof(logger));
        }

        public int ServerId { get; }
        public int ExecutionId { get; }
        public int? ServerRoleId { get; }
        public ILogSink Logger { get; }

        public abstract Task SetConfigurationStatusAsync(string typeName, string key, ConfigurationStatus status);
        public abstract Task StoreConfigurationValueAsync(string typeName, string key, string value);
    }
}
