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
        /// <summary>Id property names that do not follow the &lt;Entity&gt;OID rule.</summary>
        static readonly Dictionary<string, string> Keys = new Dictionary<string, string>
        {
            { "TEntityWorkItem", "id" },
            { "TEntityWorkItemStatus", "EntityWorkItemStatusCode" },
            { "TRoleEntityMap", "TRoleModuleMapOID" },
        };

        static readonly Lazy<ISessionFactory> factory = new Lazy<ISessionFactory>(Build);
        public static ISessionFactory Factory { get { return factory.Value; } }

        public static System.Reflection.PropertyInfo IdOf(Type t)
        {
            string name;
            if (!Keys.TryGetValue(t.Name, out name)) name = t.Name + "OID";
            return t.GetProperty(name);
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
                    if (id.PropertyType == typeof(int)) m.Generator(Generators.Native);
                    else { m.Generator(Generators.Assigned); m.UnsavedValue("undefined"); }
                });
            };
            mapper.BeforeMapProperty += (insp, member, prop) =>
            {
                var t = member.LocalMember.GetPropertyOrFieldType();
                if (t == typeof(string)) prop.Type(NHibernateUtil.StringClob);
                if (t == typeof(byte[])) prop.Type(NHibernateUtil.BinaryBlob);
                if (t == typeof(decimal) || t == typeof(decimal?)) { prop.Precision(18); prop.Scale(4); }
            };
            mapper.BeforeMapManyToOne += (insp, member, m2o) =>
            {
                m2o.Lazy(LazyRelation.NoLazy);
                m2o.NotFound(NotFoundMode.Ignore);
                m2o.ForeignKey("none");
            };
            var cfg = new Configuration();
            cfg.DataBaseIntegration(db =>
            {
                db.Dialect<MySQL57Dialect>();
                db.Driver<MySqlConnectorDriver>();
                db.ConnectionString = System.Configuration.ConfigurationManager.ConnectionStrings["mysql"].ConnectionString;
            });
            cfg.CurrentSessionContext<WebSessionContext>();
            cfg.AddMapping(mapper.CompileMappingFor(types));
            new SchemaUpdate(cfg).Execute(false, true);
            return cfg.BuildSessionFactory();
        }

        /// <summary>The session of the current request, opened on first use.</summary>
        public static ISession Session
        {
            get
            {
                if (!CurrentSessionContext.HasBind(Factory)) CurrentSessionContext.Bind(Factory.OpenSession());
                return Factory.GetCurrentSession();
            }
        }

        /// <summary>Closes the request's session (EndRequest).</summary>
        public static void CloseSession()
        {
            if (!factory.IsValueCreated) return;
            var s = CurrentSessionContext.Unbind(Factory);
            if (s != null) s.Dispose();
        }
    }
}
