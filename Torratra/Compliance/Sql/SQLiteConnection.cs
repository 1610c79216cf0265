using System;
using System.Collections.Generic;
using System.Linq;
using System.IO;
using System.Reflection;
using FluentNHibernate;
using FluentNHibernate.Cfg;
using FluentNHibernate.Cfg.Db;
using SessionFactory = FluentNHibernate.Cfg.FluentConfiguration;
using NHibernate;
using Torratra.Common;
using ISession = NHibernate.ISession;

namespace Torratra.Compliance.SQL
{
    /// <summary>
    /// Opens a SQLite file through NHibernate and, the first time the file is used, creates its
    /// tables.
    /// </summary>
    public class SQLiteConnection : DatabaseConnection
    {
        private SessionFactory _configuation;
        private readonly string _file;
        private readonly bool _encrypt;
        private string _logger = "Torratra.Compliance.Sql.SQLiteConnection";

        public SQLiteConnection(string file, bool encrypt)
        {
            _file = file;
            _encrypt = encrypt;
            // Fixed here, before Connect opens the file, so a file that opening creates still
            // counts as new and gets its tables.
            IsNew = !File.Exists(_file);
        }

        public override bool Connect()
        {
            bool returnValue;
            try
            {
                SQLiteConfiguration sqliteConfig = SQLiteConfiguration.Standard;
                if (_encrypt)
                {
                    sqliteConfig.UsingFileWithPassword(_file, SqlStrings.DatabasePassword);
                }
                else
                {
                    sqliteConfig.UsingFile(_file);
                }
                Assembly assembly = Assembly.GetExecutingAssembly();
                _configuation = Fluently.Configure().Database(sqliteConfig).Mappings(
                    (m) =>
                    {
                        // Every concrete mapping class in this assembly is registered, so a new
                        // mapping needs no entry here.
                        MappingTypes(assembly).ForEach(t => m.FluentMappings.Add(t));
                    });

                Factory = _configuation.BuildSessionFactory();
                // An existing file is taken as ready. Only a new one runs table creation, and that
                // result becomes the return value.
                returnValue = IsNew ? ConfigureInitialDatabase() : true;
            }
            catch (Exception ex)
            {
                // A failure in building the factory or in creating tables is logged and returned
                // as false; nothing is thrown.
                SystemLogger.Exception(_logger, "Failed to configure the database.", ex);
                returnValue = false;
            }

            return returnValue;
        }


        /// <summary>
        /// The mappings of the assembly. Its WPF types can't be loaded where WPF is missing (Mono): they are passed over.
        /// </summary>
        private static List<Type> MappingTypes(Assembly assembly)
        {
            Type[] types;
            try
            {
                types = assembly.GetTypes();
            }
            catch (ReflectionTypeLoadException ex)
            {
                // Types that failed to load are null in this array and are dropped below.
                types = ex.Types;
            }

            return types.Where(t => t != null && IsMapping(t)).ToList();
        }

        private static bool IsMapping(Type type)
        {
            try
            {
                return !type.IsAbstract && typeof(IMappingProvider).IsAssignableFrom(type);
            }
            catch (TypeLoadException)
            {
                // Inspecting a type whose base or interfaces can't load throws here, so such a
                // type is treated as not a mapping.
                return false;
            }
        }

        private bool ConfigureInitialDatabase()
        {
            return BulkExecute(SqlStrings.DatabaseTablesCreationString());
        }

        public override bool UpdateSchema()
        {
            return BulkExecute(SqlStrings.UpdateSchema());
        }
    }
}
