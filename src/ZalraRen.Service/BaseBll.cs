/*
 * Serves as the shared NHibernate data access for every entity service: it loads, saves and
 * deletes by id and answers jqGrid list requests. Lists are built as a Filter, an HQL where clause
 * plus named parameters, made by Where (property, value and operator arrays) or KeyWords (a like
 * match across text columns). Find turns the Filter into HQL, orders it by jqGrid's sidx and sord,
 * and can page it, writing records, total and page back into the JqGridParam passed by ref.
 * Property names are checked against the session factory's class metadata before they go into HQL
 * text. Each write flushes the session at once.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using NHibernate;
using NHibernate.Linq;
using NHibernate.Type;
using ZalraRen.Utility;

namespace ZalraRen.Service
{
    /// <summary>
    /// The methods every service shares, on the request's NHibernate session.
    /// </summary>
    public interface IBaseBll<T> where T : class
    {
        T LoadFromId(object id);
        T FindEntityByGet(object id);
        T Get(object id);
        void Save(T entity);
        void Update(T entity);
        void SaveOrUpdate(T entity);
        void Delete(object id);
        /// <summary>
        /// Returns how many of the listed ids had a row that was deleted.
        /// </summary>
        int IListDelete(string ids);
        IList<T> FindListById(object id);
        IList<T> FindListByPropertyHql(string[] propertyNames, string[] values, string[] operators, string orderBy);
        IList<T> FindListByPropertyHql(string[] propertyNames, string[] values, string[] operators);
        /// <summary>
        /// The JqGridParam is passed by ref because paging writes records, total and page back into
        /// it, and may replace a null one.
        /// </summary>
        IList<T> FindListByPropertyHql(ref JqGridParam jqgridparam, string[] propertyNames, string[] values, string[] operators);
        IList<T> FindListByKeyWords(ref JqGridParam jqgridparam, string keywords);
        IList<T> FindListByForeignKeys(ref JqGridParam jqgridparam, string keywords);
        IList<T> FindSelfUnstartInfo(ref JqGridParam jqgridparam, string keywords);
        IQueryable<T> FindAll();
        int FindCount();
        int FindCount(string propertyName, string value);
        object FindMax<TE>(string propertyName);
        bool CheckFieldValueExist<TE>(string propertyName, string value);
        bool CheckFieldValueExistInScrop<TE>(string propertyName, string value, string scopeName, string scopeValue, string keyValue);
    }

    public class BaseBll<T> : IBaseBll<T> where T : class
    {
        /// <summary>
        /// Read from Db.Session on every access, so all methods work on whatever session Db
        /// supplies at that moment.
        /// </summary>
        protected ISession Session { get { return Db.Session; } }

        protected static System.Reflection.PropertyInfo IdProperty { get { return Db.IdOf(typeof(T)); } }

        /// <summary>Converts an id given as text, Guid or number to the entity's id type.</summary>
        protected static object ToId(object id)
        {
            // Example: "42" for an int id gives Convert.ChangeType("42", int) = 42; Guid text goes
            // through Guid.Parse, which throws FormatException on bad text; null and values
            // already of the id type pass through unchanged.
            var t = IdProperty.PropertyType;
            if (id == null || t.IsInstanceOfType(id)) return id;
            if (t == typeof(Guid)) return Guid.Parse(id.ToString());
            return Convert.ChangeType(id.ToString(), t);
        }

        public virtual T LoadFromId(object id) { return Get(id); }
        public virtual T FindEntityByGet(object id) { return Get(id); }
        /// <summary>
        /// A null id returns null without querying.
        /// </summary>
        public virtual T Get(object id) { return id == null ? null : Session.Get<T>(ToId(id)); }

        /// <summary>
        /// Save and Update both go through SaveOrUpdate, so a Save on an entity whose id already
        /// has a row updates that row.
        /// </summary>
        public virtual void Save(T entity) { SaveOrUpdate(entity); }
        public virtual void Update(T entity) { SaveOrUpdate(entity); }

        /// <summary>Inserts the entity (a new Guid id when it has none) or updates the row with its id.</summary>
        public virtual void SaveOrUpdate(T entity)
        {
            var id = IdProperty.GetValue(entity);
            // An empty Guid gets a fresh one before the new-or-existing test, so Session.Get finds
            // no row and the entity is inserted.
            if (id is Guid && (Guid)id == Guid.Empty) IdProperty.SetValue(entity, id = Guid.NewGuid());
            if (!Session.Contains(entity))
            {
                // A detached entity counts as new when its id is null, an int 0, or has no row;
                // otherwise Merge copies its state onto the persistent instance and the passed
                // object stays detached.
                bool isNew = id == null || (id is int && (int)id == 0) || Session.Get<T>(id) == null;
                if (isNew) Session.Save(entity); else Session.Merge(entity);
            }
            // Flushing here sends the insert or update to the database before the method returns.
            Session.Flush();
        }

        /// <summary>Deletes an entity, or the rows with the given id or comma-separated ids.</summary>
        public virtual void Delete(object id)
        {
            // An entity instance is deleted directly; anything else is taken as id text.
            if (id is T) { Session.Delete(id); Session.Flush(); return; }
            IListDelete(id == null ? "" : id.ToString());
        }

        public virtual int IListDelete(string ids)
        {
            int n = 0;
            // Example: "3,7,,9" where 7 has no row deletes 3 and 9 and returns 2; the empty piece
            // is dropped by RemoveEmptyEntries.
            foreach (var id in (ids ?? "").Split(new[] { ',' }, StringSplitOptions.RemoveEmptyEntries))
            {
                var e = Get(id.Trim());
                if (e != null) { Session.Delete(e); n++; }
            }
            // One flush after the loop sends all the deletes together.
            Session.Flush();
            return n;
        }

        public virtual IList<T> FindListById(object id)
        {
            var e = Get(id);
            return e == null ? new List<T>() : new List<T> { e };
        }

        public virtual IList<T> FindListByPropertyHql(string[] propertyNames, string[] values, string[] operators, string orderBy)
        {
            // The order text goes through sidx, so "OrderNo asc" becomes "order by x.OrderNo asc";
            // unpaged, so no count query runs.
            var jq = new JqGridParam { sidx = orderBy };
            return Find(ref jq, false, Where(propertyNames, values, operators));
        }

        public virtual IList<T> FindListByPropertyHql(string[] propertyNames, string[] values, string[] operators)
        {
            // An empty order text leaves the list unordered.
            return FindListByPropertyHql(propertyNames, values, operators, "");
        }

        public virtual IList<T> FindListByPropertyHql(ref JqGridParam jqgridparam, string[] propertyNames, string[] values, string[] operators)
        {
            return Find(ref jqgridparam, true, Where(propertyNames, values, operators));
        }

        public virtual IList<T> FindListByKeyWords(ref JqGridParam jqgridparam, string keywords)
        {
            return Find(ref jqgridparam, true, KeyWords(keywords));
        }

        public virtual IList<T> FindListByForeignKeys(ref JqGridParam jqgridparam, string keywords)
        {
            // Here this is the same keyword search; services with real foreign keys add their own
            // overloads.
            return FindListByKeyWords(ref jqgridparam, keywords);
        }

        /// <summary>
        /// The signed-in user's own rows (Sys_Creater, else CreateUserId) whose process has not been started
        /// (StartFlowFlag not true), with the keywords.
        /// </summary>
        public virtual IList<T> FindSelfUnstartInfo(ref JqGridParam jqgridparam, string keywords)
        {
            var f = KeyWords(keywords);
            var names = Session.SessionFactory.GetClassMetadata(typeof(T)).PropertyNames;
            // Sys_Creater is preferred over CreateUserId; when T has neither, no restriction to
            // the user is added.
            var creator = names.Contains("Sys_Creater") ? "Sys_Creater" : names.Contains("CreateUserId") ? "CreateUserId" : null;
            if (creator != null) f.And("x." + creator + " = :me", "me", PublicController.LoginUserId);
            // A null flag counts as not started; without a StartFlowFlag property every row passes
            // this step.
            if (names.Contains("StartFlowFlag")) f.And("(x.StartFlowFlag is null or x.StartFlowFlag = false)", null, null);
            return Find(ref jqgridparam, true, f);
        }

        /// <summary>
        /// Deferred LINQ query; nothing runs until it is enumerated.
        /// </summary>
        public virtual IQueryable<T> FindAll() { return Session.Query<T>(); }

        public virtual int FindCount() { return FindAll().Count(); }

        public virtual int FindCount(string propertyName, string value)
        {
            var jq = new JqGridParam();
            // The matching rows are loaded unpaged and counted in memory; an empty value drops its
            // condition, so every row is counted.
            return Find(ref jq, false, Where(new[] { propertyName }, new[] { value }, new[] { "=" })).Count;
        }

        public virtual object FindMax<TE>(string propertyName)
        {
            // Returns the database's max, which is null when TE has no rows; the entity name used
            // is the CLR type name.
            return Session.CreateQuery("select max(x." + Checked(typeof(TE), propertyName) + ") from " + typeof(TE).Name + " x").UniqueResult();
        }

        public virtual bool CheckFieldValueExist<TE>(string propertyName, string value)
        {
            // No scope and no row to exclude.
            return CheckFieldValueExistInScrop<TE>(propertyName, value, null, null, null);
        }

        /// <summary>
        /// Whether another row of TE (not the one whose id is keyValue) has this value, within the rows
        /// whose scopeName equals scopeValue when a scope is given.
        /// </summary>
        public virtual bool CheckFieldValueExistInScrop<TE>(string propertyName, string value, string scopeName, string scopeValue, string keyValue)
        {
            var names = new List<string> { propertyName };
            var values = new List<string> { value };
            var ops = new List<string> { "=" };
            // Example: ("Code","A1","ParentId","5") gives "1=1 and x.Code = :p0 and x.ParentId =
            // :p1"; an empty value drops its condition, so the check then counts any row in scope.
            if (!string.IsNullOrEmpty(scopeName)) { names.Add(scopeName); values.Add(scopeValue); ops.Add("="); }
            var where = Where(typeof(TE), names.ToArray(), values.ToArray(), ops.ToArray());
            var id = Db.IdOf(typeof(TE));
            // Leaving out the row with keyValue lets an edited row keep its own value without
            // finding itself; the key text is parsed to the type NHibernate guesses for the id's
            // CLR type.
            if (!string.IsNullOrEmpty(keyValue))
            {
                where.Hql += " and x." + id.Name + " <> :key";
                where.Params["key"] = Parse(keyValue, NHibernateUtil.GuessType(id.PropertyType));
            }
            var q = Session.CreateQuery("select count(*) from " + typeof(TE).Name + " x where " + where.Hql);
            foreach (var p in where.Params) q.SetParameter(p.Key, p.Value);
            return Convert.ToInt64(q.UniqueResult()) > 0;
        }

        /// <summary>A where clause with its named parameters.</summary>
        protected class Filter
        {
            /// <summary>
            /// Starting from "1=1" lets each And prefix " and " even as the first condition.
            /// </summary>
            public string Hql = "1=1";
            public Dictionary<string, object> Params = new Dictionary<string, object>();
            public Filter And(string hql, string name, object value)
            {
                Hql += " and " + hql;
                // A null name adds condition text with no parameter; a repeated name overwrites
                // the earlier value.
                if (name != null) Params[name] = value;
                return this;
            }
        }

        protected Filter Where(string[] propertyNames, string[] values, string[] operators)
        {
            return Where(typeof(T), propertyNames, values, operators);
        }

        /// <summary>
        /// names[i] op values[i], all joined with and; a reference is compared by its id, "like" matches
        /// anywhere in the text, "in" takes a list of quoted values ('a','b'), and a filter whose value is empty (left blank on the page) is left out,
        /// but an empty id matches nothing.
        /// </summary>
        protected Filter Where(Type entityType, string[] propertyNames, string[] values, string[] operators)
        {
            var f = new Filter();
            if (propertyNames == null) return f;
            var meta = Session.SessionFactory.GetClassMetadata(entityType);
            for (int i = 0; i < propertyNames.Length; i++)
            {
                string name = Checked(entityType, propertyNames[i]);
                // A missing operator defaults to "="; operators are trimmed and lowered, so " LIKE
                // " works.
                string op = (operators == null || operators.Length <= i ? "=" : operators[i]).Trim().ToLower();
                string value = values[i];
                IType type = name == meta.IdentifierPropertyName ? meta.IdentifierType : meta.GetPropertyType(name);
                string path = "x." + name;
                // A reference is compared by its id, and its value is parsed with the associated
                // entity's identifier type.
                if (type.IsEntityType)
                {
                    path += ".id";
                    type = Session.SessionFactory.GetClassMetadata(((EntityType)type).GetAssociatedEntityName()).IdentifierType;
                }
                // An empty value drops its filter, except on the identifier, where "1=0" makes the
                // whole query match nothing.
                if (string.IsNullOrEmpty(value)) { if (name == meta.IdentifierPropertyName) f.And("1=0", null, null); continue; }
                // Parameters are named by position (p0, p1 ...) so two filters on one property
                // don't collide.
                string p = "p" + i;
                if (op == "like")
                    f.And("str(" + path + ") like :" + p, p, value.Contains("%") ? value : "%" + value + "%");
                else if (op == "in")
                {
                    // a list of quoted values, as 'a','b' (a quote inside doubled)
                    var items = value.Split(',').Select(v => v.Trim().Trim('\'').Replace("''", "'")).ToList();
                    // Example: "'a','b''c'" gives items a and b'c and "x.Name in (:p1_0, :p1_1)"
                    // when it is the second filter.
                    f.And(path + " in (" + string.Join(", ", items.Select((v, j) => ":" + p + "_" + j)) + ")", null, null);
                    for (int j = 0; j < items.Count; j++) f.Params[p + "_" + j] = Parse(items[j], type);
                }
                else
                    f.And(path + " " + op + " :" + p, p, Parse(value, type));
            }
            return f;
        }

        /// <summary>Text to the value of an NHibernate type (Guid, number, bool, date ...).</summary>
        protected static object Parse(string value, IType type)
        {
            var t = Nullable.GetUnderlyingType(type.ReturnedClass) ?? type.ReturnedClass;
            // Text is returned even when empty; for every other type "" becomes null.
            if (t == typeof(string)) return value;
            if (value == "") return null;
            if (t == typeof(Guid)) return Guid.Parse(value);
            // Only "1" or "true" in any case give true; any other text gives false.
            if (t == typeof(bool)) return value == "1" || value.Equals("true", StringComparison.OrdinalIgnoreCase);
            // DateTime.Parse reads the text in the current culture.
            if (t == typeof(DateTime)) return DateTime.Parse(value);
            // Example: "12" for an int property gives 12.
            return Convert.ChangeType(value, t);
        }

        /// <summary>Any text column of T contains the keywords.</summary>
        protected Filter KeyWords(string keywords)
        {
            var f = new Filter();
            if (string.IsNullOrEmpty(keywords)) return f;
            var meta = Session.SessionFactory.GetClassMetadata(typeof(T));
            // Only properties that return string take part, all sharing the one :kw parameter.
            var ors = meta.PropertyNames.Where(n => meta.GetPropertyType(n).ReturnedClass == typeof(string)).Select(n => "x." + n + " like :kw").ToList();
            // Example: "abc" gives "(x.Name like :kw or x.Code like :kw)" with "%abc%"; an entity
            // without text columns gets no condition and every row matches.
            return ors.Count == 0 ? f : f.And("(" + string.Join(" or ", ors) + ")", "kw", "%" + keywords + "%");
        }

        /// <summary>The property name if T has it (jqGrid may send any column name), else null.</summary>
        protected string Checked(Type entityType, string name)
        {
            if (string.IsNullOrEmpty(name)) return null;
            var meta = Session.SessionFactory.GetClassMetadata(entityType);
            name = name.Trim();
            // An unknown name throws ArgumentException instead of reaching the HQL text.
            if (name == meta.IdentifierPropertyName || meta.PropertyNames.Contains(name)) return name;
            throw new ArgumentException(entityType.Name + " has no property " + name);
        }

        /// <summary>
        /// Runs the filter on T, ordered by jqGrid's sidx / sord (or an "Name desc" order text); paged by
        /// page / rows when paged, and then records and total are set.
        /// </summary>
        protected IList<T> Find(ref JqGridParam jq, bool paged, Filter filter)
        {
            // A null param is replaced, and through ref the caller receives the new one.
            jq = jq ?? new JqGridParam();
            string hql = "from " + typeof(T).Name + " x where " + filter.Hql;
            string order = "";
            var sidx = (jq.sidx ?? "").Trim();
            if (sidx != "")
            {
                // "Name desc" and "Name,desc" both split into name and direction.
                var parts = sidx.Split(new[] { ' ', ',' }, StringSplitOptions.RemoveEmptyEntries);
                var meta = Session.SessionFactory.GetClassMetadata(typeof(T));
                // A sidx that is not a property of T is ignored without error and the list comes
                // back unordered.
                if (parts[0] == meta.IdentifierPropertyName || meta.PropertyNames.Contains(parts[0]))
                {
                    string dir = parts.Length > 1 ? parts[1] : jq.sord;
                    // A direction in sidx wins over sord; anything but "desc" sorts ascending.
                    order = " order by x." + parts[0] + ("desc".Equals((dir ?? "").Trim(), StringComparison.OrdinalIgnoreCase) ? " desc" : " asc");
                }
            }
            var q = Session.CreateQuery(hql + order);
            foreach (var p in filter.Params) q.SetParameter(p.Key, p.Value);
            if (paged)
            {
                // The count query reuses the same where clause and parameters, without the order.
                var c = Session.CreateQuery("select count(*) " + hql);
                foreach (var p in filter.Params) c.SetParameter(p.Key, p.Value);
                jq.records = Convert.ToInt32(c.UniqueResult());
                if (jq.rows > 0)
                {
                    if (jq.page < 1) jq.page = 1;
                    // Example: 23 records at 10 rows give total (23+9)/10 = 3; page 3 skips 20 and
                    // takes at most 10.
                    jq.total = (jq.records + jq.rows - 1) / jq.rows;
                    q.SetFirstResult((jq.page - 1) * jq.rows).SetMaxResults(jq.rows);
                }
                else { jq.page = 1; jq.total = 1; }
            }
            return q.List<T>();
        }

        /// <summary>
        /// FindListRelativeMySelf: the rows with the keywords that the user created (creator property) or that have a
        /// work item of the entity type done or to do by the user.
        /// </summary>
        protected IList<T> FindRelativeTo(ref JqGridParam jq, string creator, string userId, string entityTypeOid, string keywords)
        {
            // The creator name is put into the HQL unchecked; :me serves both the creator test and
            // the work-item subquery.
            var f = KeyWords(keywords).And("(x." + creator + " = :me or x." + IdProperty.Name + " in (select w.Entity from TEntityWorkItem w where w.OpePerson = :me and w.EntityType.id = :type))", "me", Guid.Parse(userId));
            // userId and entityTypeOid must be Guid text; Guid.Parse throws FormatException
            // otherwise.
            f.Params["type"] = Guid.Parse(entityTypeOid);
            return Find(ref jq, true, f);
        }

        /// <summary>The rows whose reference navigation has the id fkValue (FindListByFK&lt;Nav&gt;Keys).</summary>
        protected IList<T> FindListByFK(ref JqGridParam jq, string navigation, string fkValue)
        {
            // Compared by the reference's id through Where; an empty fkValue drops the filter, so
            // every row of T is returned.
            return Find(ref jq, true, Where(new[] { navigation }, new[] { fkValue }, new[] { "=" }));
        }
    }
}
