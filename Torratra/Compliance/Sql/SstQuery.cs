/*
 * Stores and reads suitability-test records. Add(SuitabilityTest) copies the indexed fields into a
 * DbSst row and keeps the whole test as JSON, and GetObject turns that JSON back into a
 * SuitabilityTest. Failures are logged and returned as false, null or an empty list instead of
 * being thrown.
 */
using Torratra.Common;
using Torratra.Compliance.ORM.VirtualObjects;
using Torratra.DataTypes;
using Torratra.DataTypes.VirtualObjects;
using System;
using System.Collections.Generic;
using System.Linq;
namespace Torratra.Compliance.SQL
{
	public class SstQuery : QueryBase
	{
		private readonly string Logger = "Torratra.Compliance.Sql.SstQuery";

		internal SstQuery(IDatabaseConnection dbConnection)
			: base(dbConnection)
		{
		}

		public bool Add(SuitabilityTest sst)
		{
			DbSst dbSst = new DbSst();
			dbSst.SstId = sst.SstId;
			// Created holds the Unix time of the timestamp after it is converted to local time.
			GlobalDateTime globalDateTime = new GlobalDateTime(sst.Timestamp.ToLocalTime());
			dbSst.Created = globalDateTime.UnixTime;
			dbSst.DeviceSerialNum = sst.DeviceSerialNum;
			dbSst.UserName = sst.UserName;
			dbSst.Passed = sst.Passed;
			dbSst.Json = JsonTools.Serialize(sst);
			return Add(dbSst);
		}

		public bool Add(DbSst dbSst)
		{
			bool result = false;
			try
			{
				using (NHibernate.ITransaction transaction = base.Connection.Session.BeginTransaction())
				{
					// Merge inserts when no row has this SstId and otherwise overwrites the
					// existing row, so adding the same test twice replaces it.
					base.Connection.Session.Merge(dbSst);
					transaction.Commit();
				}
				base.Connection.Session.Flush();
				result = true;
			}
			catch (Exception ex)
			{
				SystemLogger.Exception(Logger, string.Format("Add failed [{0}]", dbSst.SstId), ex);
			}
			return result;
		}

		public DbSst Get(Guid sstId)
		{
			DbSst result = null;
			try
			{
				// A null result covers both a missing row and a failed query. The SstId primary
				// key means SingleOrDefault can match at most one row.
				result = base.Connection.Session.QueryOver<DbSst>().Where((DbSst x) => x.SstId == sstId).SingleOrDefault();
			}
			catch (Exception ex)
			{
				SystemLogger.Exception(Logger, string.Format("Get SST [{0}] failed", sstId), ex);
			}
			return result;
		}

		public SuitabilityTest GetObject(Guid sstId)
		{
			SuitabilityTest result = null;
			DbSst dbSst = Get(sstId);
			if (dbSst != null)
			{
				result = JsonTools.Deserialize<SuitabilityTest>(dbSst.Json);
			}
			return result;
		}

		public List<DbSst> GetAll()
		{
			List<DbSst> list = null;
			try
			{
				list = base.Connection.Session.QueryOver<DbSst>().List().ToList();
			}
			catch (Exception ex)
			{
				SystemLogger.Exception(Logger, "Get All failed", ex);
				list = new List<DbSst>();
			}
			return list;
		}
	}
}
