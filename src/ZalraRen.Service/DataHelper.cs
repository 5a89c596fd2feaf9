using System;
using System.Linq;

namespace ZalraRen.Service
{
    /// <summary>Checks on the data of any entity, named by its table (class) and field (property).</summary>
    public static class DataHelper
    {
        /// <summary>
        /// Whether a row of the table already has this value in the field. Table and field must be a
        /// mapped entity and one of its properties; the value goes in as a parameter.
        /// </summary>
        public static bool CheckFieldUnique(string table, string field, string value)
        {
            var meta = Db.Factory.GetAllClassMetadata().Values.FirstOrDefault(m => string.Equals(m.MappedClass.Name, (table ?? "").Trim(), StringComparison.OrdinalIgnoreCase));
            if (meta == null) throw new ArgumentException("no such table " + table);
            var type = meta.MappedClass;
            var bll = Activator.CreateInstance(typeof(BaseBll<>).MakeGenericType(type));
            var check = bll.GetType().GetMethod("CheckFieldValueExist").MakeGenericMethod(type);
            return (bool)check.Invoke(bll, new object[] { field, value });
        }
    }
}
