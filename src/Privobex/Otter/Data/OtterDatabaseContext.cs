using System.ComponentModel;
using Privobex.Data;
using Inedo.Security;
using DBT = Privobex.Otter.Data.Tables;

namespace Privobex.Otter.Data
{
    /// <summary>
    /// Hidden from editor completion lists, though subclasses can still derive from it.
    /// </summary>
    [EditorBrowsable(EditorBrowsableState.Never)]
    public abstract class OtterDatabaseContext : SqlServerDatabaseContext
    {
        /// <summary>
        /// Initializes a new <see cref="OtterDatabaseContext"/> instance, using the current User Context
        /// which may be managed using <see cref="UserContext.SetContext(IUserContext)"/>.
        /// </summary>
        protected OtterDatabaseContext()
            : this(true)
        {
        }
        /// <summary>
        /// Initializes a new <see cref="OtterDatabaseContext"/> instance, using the current User Context
        /// which may be managed using <see cref="UserContext.SetContext(IUserContext)"/>.
        /// </summary>
        /// <param name="keepConnection">True if the connection should open once and be opened and closed automatically by commands,
        /// or false if you want to take care of opening and closing the connection.</param>
        protected OtterDatabaseContext(bool keepConnection)
            : base(keepConnection)
        {
        }

        /// <summary>
        /// Null when no user context is set or it has no user info, so no name is recorded.
        /// </summary>
        public override string UserName => UserContext.Current?.UserInfo?.Name;

        /// <summary>
        /// A connection string supplied by the base class takes precedence; the shared
        /// configuration is used only when the base returns null.
        /// </summary>
        protected override string GetConnectionString() => base.GetConnectionString() ?? SharedConfig.ConnectionString;
    }
}
