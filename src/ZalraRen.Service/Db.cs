/*
 * Builds the NHibernate session factory over MySQL once, maps each ZalraRen.Data class for which
 * IdOf finds an id, and brings the database schema up to date first. Mapping events set table
 * names, id generation, column types, and eager references without constraints. Each HTTP request
 * gets its own session, bound on first use through Session and disposed by CloseSession.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;
using NHibernate;
using NHibernate.Cfg;
using NHibernate.Context;
using NHibernate.Dialect;
using NHibernate.Driver.MySqlConnector;
using NHibernate.Mapping.ByCode;
using NHibernate.Tool.hbm2ddl;

namespace ZalraRen.Service
{
    /// <summary>
    /// The NHibernate session factory: every class of ZalraRen.Data with an id is an entity
    /// (table = class, column = property); one session per HTTP request.
    /// </summary>
    public static class Db
    {
        /// <summary>
        /// Lazy runs Build on the first access to Factory, and only once even across threads. If
        /// Build throws, the same exception is thrown on every later access.
        /// </summary>
        static readonly Lazy<ISessionFactory> factory = new Lazy<ISessionFactory>(Build);
        public static ISessionFactory Factory { get { return factory.Value; } }

        /// <summary>The id of an entity: its property marked [Key], else &lt;Entity&gt;OID.</summary>
        public static System.Reflection.PropertyInfo IdOf(Type t)
        {
            // A [Key] property wins. Otherwise IdOf takes the class name plus OID, so TRoleUserMap
            // gives TRoleUserMapOID. It returns null when neither exists.
            return t.GetProperties().FirstOrDefault(p => p.IsDefined(typeof(System.ComponentModel.DataAnnotations.KeyAttribute), false)) ?? t.GetProperty(t.Name + "OID");
        }

        static ISessionFactory Build()
        {
            var types = typeof(ZalraRen.Data.TUser).Assembly.GetExportedTypes()
                .Where(t => t.Namespace == "ZalraRen.Data" && t.IsClass && IdOf(t) != null).ToArray();
            var mapper = new ConventionModelMapper();
            mapper.IsEntity((t, declared) => types.Contains(t));
            mapper.IsRootEntity((t, declared) => types.Contains(t));
            mapper.IsPersistentId((m, declared) => m == IdOf(m.DeclaringType));
            mapper.BeforeMapClass += (insp, type, cls) =>
            {
                cls.Table(type.Name);
                cls.Lazy(false);
                var id = IdOf(type);
                cls.Id(id, m =>
                {
                    // Int ids are generated by the database and all other ids are assigned. The
                    // undefined unsaved value makes NHibernate check the database to choose
                    // between insert and update.
                    if (id.PropertyType == typeof(int)) m.Generator(Generators.Native);
                    else { m.Generator(Generators.Assigned); m.UnsavedValue("undefined"); }
                });
            };
            mapper.BeforeMapProperty += (insp, member, prop) =>
            {
                var t = member.LocalMember.GetPropertyOrFieldType();
                // Every string becomes a CLOB of length 1000000, so text columns have no short
                // size limit.
                if (t == typeof(string)) { prop.Type(NHibernateUtil.StringClob); prop.Length(1000000); }
                if (t == typeof(byte[])) prop.Type(NHibernateUtil.BinaryBlob);
                if (t == typeof(decimal) || t == typeof(decimal?)) { prop.Precision(18); prop.Scale(4); }
            };
            mapper.BeforeMapManyToOne += (insp, member, m2o) =>
            {
                m2o.Lazy(LazyRelation.NoLazy);
                // A reference to a missing row loads as null instead of failing, and "none" keeps
                // the schema update from creating a foreign-key constraint.
                m2o.NotFound(NotFoundMode.Ignore);
                m2o.ForeignKey("none");
            };
            var cfg = new Configuration();
            cfg.DataBaseIntegration(db =>
            {
                db.Dialect<MySqlDialect>();
                db.Driver<MySqlConnectorDriver>();
                db.KeywordsAutoImport = Hbm2DDLKeyWords.AutoQuote;
                // When DB_PORT is set, for example to 3307, ";Port=3307" is appended to the mysql
                // connection string.
                db.ConnectionString = System.Configuration.ConfigurationManager.ConnectionStrings["mysql"].ConnectionString
                    + (System.Environment.GetEnvironmentVariable("DB_PORT") != null ? ";Port=" + System.Environment.GetEnvironmentVariable("DB_PORT") : "");
            });
            // Ties the current session to the HTTP context, so Session works only inside a
            // request.
            cfg.CurrentSessionContext<WebSessionContext>();
            cfg.AddMapping(mapper.CompileMappingFor(types));
            var update = new SchemaUpdate(cfg);
            // Adds missing tables and columns without printing a script. The first error aborts
            // the build, so no factory runs on a schema that failed to update.
            update.Execute(false, true);
            if (update.Exceptions.Count > 0) throw update.Exceptions[0];
            return cfg.BuildSessionFactory();
        }

        /// <summary>MySQL 5.7 whose schema reader skips foreign keys and indexes (MySqlConnector has no such schema collections), so SchemaUpdate can add tables and columns.</summary>
        public class MySqlDialect : MySQL57Dialect
        {
            public override NHibernate.Dialect.Schema.IDataBaseSchema GetDataBaseSchema(System.Data.Common.DbConnection connection)
            {
                return new Schema(connection);
            }

            class Schema : NHibernate.Dialect.Schema.MySQLDataBaseSchema
            {
                public Schema(System.Data.Common.DbConnection connection) : base(connection) { }
                public override System.Data.DataTable GetForeignKeys(string catalog, string schema, string table) { return new System.Data.DataTable(); }
                public override System.Data.DataTable GetIndexInfo(string catalog, string schema, string table) { return new System.Data.DataTable(); }
            }
        }

        /// <summary>The session of the current request, opened on first use.</summary>
        public static ISession Session
        {
            get
            {
                // The first use in a request opens a session and binds it; later uses in the same
                // request get that same session.
                if (!CurrentSessionContext.HasBind(Factory)) CurrentSessionContext.Bind(Factory.OpenSession());
                return Factory.GetCurrentSession();
            }
        }

        /// <summary>Closes the request's session (EndRequest).</summary>
        public static void CloseSession()
        {
            // A request that never touched the database returns here without building the factory
            // and running the schema update.
            if (!factory.IsValueCreated) return;
            var s = CurrentSessionContext.Unbind(Factory);
            if (s != null) s.Dispose();
        }
    }
}
