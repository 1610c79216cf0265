/*
 * Holds an NHibernate session factory and one lazily opened session that all query classes built
 * on this connection share. A subclass's Connect sets Factory. Session then opens a session on
 * first use and reuses it until Clear flushes, closes and drops it. Disconnect disposes the
 * factory, so IsConnected turns false and no new session can be opened. BulkExecute runs raw SQL
 * on a separate stateless session.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using FluentNHibernate.Cfg;
using SessionFactory = FluentNHibernate.Cfg.FluentConfiguration;
using NHibernate;
using Torratra.Common;
using ISession = NHibernate.ISession;

namespace Torratra.Compliance.SQL
{
    public abstract class DatabaseConnection : IDatabaseConnection
    {
        private ISession _session;
        private string _logger = "Torratra.Compliance.Sql.DatabaseConnection";

        public DatabaseConnection()
        {
            Factory = null;
            _session = null;
            IsNew = false;
        }

        public bool Disconnect()
        {
            if (Factory is not null)
            {
                Factory.Dispose();
                Factory = null;
            }

            return true;
        }

        public bool IsConnected
        {
            get { return Factory is not null; }
        }

        public bool IsNew { get; protected set; }

        public ISession Session
        {
            get
            {
                var session = _session;
                // When not connected, the getter returns null, so a caller's BeginTransaction
                // throws and the caller's catch block logs the failure.
                if (_session is null && IsConnected)
                {
                    _session = session = Factory.OpenSession();
                }

                return session;
            }
        }

        public void Flush()
        {
            if (_session is not null)
            {
                _session.Flush();
            }
        }

        public void Clear()
        {
            if (_session is not null)
            {
                // Flushing before Close writes pending changes that would otherwise be discarded
                // along with the session.
                _session.Flush();
                _session.Close();
                _session.Dispose();
                // Setting the field to null makes the next read of Session open a fresh session
                // from the factory.
                _session = null;
            }
        }

        protected ISessionFactory Factory { get; set; }

        public abstract bool Connect();

        public bool BulkExecute(List<string> sqlCommands)
        {
            bool result;
            try
            {
                // The stateless session bypasses the shared _session and its cache. All commands
                // share one transaction, so if any of them throws, Commit is skipped and disposal
                // rolls the whole batch back. A null Factory also throws here, and the method then
                // returns false.
                using (IStatelessSession session = Factory.OpenStatelessSession())
                {
                    using (ITransaction transaction = session.BeginTransaction())
                    {
                        System.Globalization.CultureInfo culture = System.Globalization.CultureInfo.CreateSpecificCulture("en-US");

                        foreach (var sql in sqlCommands)
                        {
                            session.CreateSQLQuery(sql.ToString(culture)).ExecuteUpdate();
                        }
                        transaction.Commit();
                    }
                }

                result = true;
            }
            catch (Exception ex)
            {
                SystemLogger.Exception(_logger, "Failed to BulkExecute.", ex);
                result = false;
            }

            return result;
        }

        public abstract bool UpdateSchema();
    }
}
