/*
 * Saves and deletes level one and level two training signatures through the shared NHibernate
 * session. Each public method hands its session action to one helper, which runs the action in its
 * own transaction and flushes. The helper returns the outcome as a boolean and logs any failure
 * instead of throwing it.
 */
using System;
using NHibernate;
using Torratra.Common;
using Torratra.Compliance.Sql;
using Torratra.DataTypes.VirtualObjects.Signatures;

namespace Torratra.Compliance.SQL
{
    public class TrainingSignatureQuery : QueryBase
    {
        private readonly EventsQuery _eventsQuery;
        internal readonly string Logger = "Torratra.Compliance.Sql.TrainingSignatureQuery";

        internal TrainingSignatureQuery(IDatabaseConnection dbConnection, EventsQuery eventsQuery)
            : base(dbConnection)
        {
            _eventsQuery = eventsQuery;
        }

        public bool AddLevelOne(DbTrainingLevelOneSignature signature)
        {
            return Execute(session => session.Save(signature), "Add Level One", signature.SignatureId);
        }

        public bool AddLevelTwo(DbTrainingLevelTwoSignature signature)
        {
            return Execute(session => session.Save(signature), "Add Level Two", signature.SignatureId);
        }

        public bool RemoveLevelOne(DbTrainingLevelOneSignature signature)
        {
            return Execute(session => session.Delete(signature), "Remove Level One", signature.SignatureId);
        }

        public bool RemoveLevelTwo(DbTrainingLevelTwoSignature signature)
        {
            return Execute(session => session.Delete(signature), "Remove Level Two", signature.SignatureId);
        }

        /// <summary>
        /// Returns true only when the action, the commit and the flush that follows all succeed.
        /// </summary>
        private bool Execute(Action<ISession> action, string operation, Guid signatureId)
        {
            bool returnValue = false;
            try
            {
                // If the action or Commit throws, the transaction is disposed uncommitted and the
                // method returns false.
                using (var transaction = Connection.Session.BeginTransaction())
                {
                    action(Connection.Session);
                    transaction.Commit();
                }

                Connection.Session.Flush();
                returnValue = true;
            }
            catch (Exception ex)
            {
                // The location names the operation and the signature id, so the log shows which of
                // the four calls failed and on which signature.
                SystemLogger.Exception(Logger, string.Format("{0} failed [{1}]", operation, signatureId), ex);
            }

            return returnValue;
        }
    }
}
