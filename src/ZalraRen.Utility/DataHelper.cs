using System;
using System.Linq;
using ZalraRen.Service;

namespace ZalraRen.Utility
{
    public static class DataHelper
    {
        /// <summary>Whether a row of the entity table has this value in the field (false for a table or field that is not mapped).</summary>
        public static bool CheckFieldUnique(string table, string field, string value)
        {
            var s = Db.Session;
            var meta = s.SessionFactory.GetClassMetadata("ZalraRen.Data." + (table ?? "").Trim());
            if (meta == null || !meta.PropertyNames.Contains((field ?? "").Trim()) || meta.GetPropertyType(field.Trim()).ReturnedClass != typeof(string)) return false;
            return Convert.ToInt64(s.CreateQuery("select count(*) from " + meta.EntityName + " x where x." + field.Trim() + " = :v")
                .SetParameter("v", value ?? "").UniqueResult()) > 0;
        }
    }
}
