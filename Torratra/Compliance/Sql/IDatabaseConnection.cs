/*
 * Contract for a database connection that exposes its NHibernate session, with flush, clear, bulk
 * SQL execution and schema update.
 */
using NHibernate;
using System.Collections.Generic;

namespace Torratra.Compliance.SQL
{
    public interface IDatabaseConnection
    {
        bool Connect();
        bool Disconnect();
        bool IsConnected { get; }
        bool IsNew { get; }
        ISession Session { get; }
        void Flush();
        void Clear();
        bool BulkExecute(List<string> sqlCommands);
        bool UpdateSchema();
    }
}
