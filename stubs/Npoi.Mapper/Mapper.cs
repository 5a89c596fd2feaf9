// Stand-in for the Npoi.Mapper package (not served by NuGet here): maps the rows of the first
// sheet of an Excel workbook to objects by their header names and writes objects back as rows,
// on NPOI. Only the members that the controllers call.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using NPOI.HSSF.UserModel;
using NPOI.SS.UserModel;
using NPOI.XSSF.UserModel;

namespace Npoi.Mapper
{
    /// <summary>What a column maps to.</summary>
    public class ColumnAttribute
    {
        public string Name { get; set; }
        public int Index { get; set; }
        public string PropertyName { get; set; }
        public PropertyInfo Property { get; set; }
        public Func<IColumnInfo, object, bool> TryTake { get; set; }
    }

    public interface IColumnInfo
    {
        ColumnAttribute Attribute { get; }
        /// <summary>The cell's value, converted to the property's type (null for an empty cell).</summary>
        object CurrentValue { get; set; }
    }

    public class ColumnInfo : IColumnInfo
    {
        public ColumnAttribute Attribute { get; set; }
        public object CurrentValue { get; set; }
    }

    /// <summary>One row read: its object, its row number and the first column that could not be read (-1: none).</summary>
    public class RowInfo<T>
    {
        public T Value { get; set; }
        public int RowNumber { get; set; }
        public int ErrorColumnIndex { get; set; }
        public string ErrorMessage { get; set; }
    }

    public class Mapper
    {
        readonly IWorkbook workbook;
        readonly Dictionary<Type, Dictionary<string, ColumnAttribute>> maps = new Dictionary<Type, Dictionary<string, ColumnAttribute>>();
        readonly Dictionary<Type, HashSet<string>> ignored = new Dictionary<Type, HashSet<string>>();

        public Mapper() { }

        public Mapper(Stream stream) { workbook = WorkbookFactory.Create(stream); }

        public Mapper(IWorkbook workbook) { this.workbook = workbook; }

        public IWorkbook Workbook { get { return workbook; } }

        /// <summary>The column headed columnName goes to propertyName; tryTake (when given) sets it and says whether it could.</summary>
        public Mapper Map<T>(string columnName, string propertyName, Func<IColumnInfo, object, bool> tryTake = null, Func<object, object> tryPut = null)
        {
            var pi = typeof(T).GetProperty(propertyName);
            if (pi == null) throw new ArgumentException(typeof(T).Name + " has no property " + propertyName);
            // The tryPut converter is not kept, so Save writes each property's own value. In
            // Npoi.Mapper, tryPut converts the value before it goes into the cell on export.
            MapOf(typeof(T))[propertyName] = new ColumnAttribute { Name = columnName, PropertyName = propertyName, Property = pi, TryTake = tryTake };
            return this;
        }

        public Mapper Ignore<T>(params string[] propertyNames)
        {
            HashSet<string> set;
            if (!ignored.TryGetValue(typeof(T), out set)) ignored[typeof(T)] = set = new HashSet<string>();
            foreach (var n in propertyNames) set.Add(n);
            return this;
        }

        Dictionary<string, ColumnAttribute> MapOf(Type t)
        {
            Dictionary<string, ColumnAttribute> m;
            if (!maps.TryGetValue(t, out m)) maps[t] = m = new Dictionary<string, ColumnAttribute>();
            return m;
        }

        /// <summary>The properties of T that take part, with their column names, in declaration order.</summary>
        List<ColumnAttribute> Columns(Type t)
        {
            HashSet<string> ign;
            ignored.TryGetValue(t, out ign);
            var map = MapOf(t);
            var list = new List<ColumnAttribute>();
            foreach (var p in t.GetProperties(BindingFlags.Public | BindingFlags.Instance))
            {
                if (!p.CanRead || !p.CanWrite || !IsSimple(p.PropertyType)) continue;
                if (ign != null && ign.Contains(p.Name)) continue;
                ColumnAttribute a;
                list.Add(map.TryGetValue(p.Name, out a) ? a : new ColumnAttribute { Name = p.Name, PropertyName = p.Name, Property = p });
            }
            return list;
        }

        static bool IsSimple(Type t)
        {
            t = Nullable.GetUnderlyingType(t) ?? t;
            return t.IsPrimitive || t.IsEnum || t == typeof(string) || t == typeof(decimal) || t == typeof(DateTime) || t == typeof(Guid);
        }

        /// <summary>The rows of the sheet as objects of T: the first row holds the headers.</summary>
        public IEnumerable<RowInfo<T>> Take<T>(int sheetIndex = 0, int maxErrorRows = 10) where T : class
        {
            var result = new List<RowInfo<T>>();
            if (workbook == null || workbook.NumberOfSheets <= sheetIndex) return result;
            var sheet = workbook.GetSheetAt(sheetIndex);
            var header = sheet.GetRow(sheet.FirstRowNum);
            if (header == null) return result;
            var byName = Columns(typeof(T)).ToDictionary(c => c.Name, c => c);
            var columns = new List<ColumnAttribute>();
            for (int i = header.FirstCellNum; i >= 0 && i < header.LastCellNum; i++)
            {
                var h = header.GetCell(i);
                ColumnAttribute a;
                if (h != null && byName.TryGetValue(h.ToString().Trim(), out a))
                    columns.Add(new ColumnAttribute { Name = a.Name, Index = i, PropertyName = a.PropertyName, Property = a.Property, TryTake = a.TryTake });
            }
            int errors = 0;
            for (int r = sheet.FirstRowNum + 1; r <= sheet.LastRowNum; r++)
            {
                var row = sheet.GetRow(r);
                if (row == null || row.Cells.All(c => c.CellType == CellType.Blank || c.ToString().Trim() == "")) continue;
                var obj = Activator.CreateInstance<T>();
                var info = new RowInfo<T> { Value = obj, RowNumber = r, ErrorColumnIndex = -1 };
                foreach (var col in columns)
                {
                    var ci = new ColumnInfo { Attribute = col };
                    try
                    {
                        ci.CurrentValue = Read(row.GetCell(col.Index), col.Property.PropertyType);
                        if (col.TryTake != null)
                        {
                            if (!col.TryTake(ci, obj)) throw new FormatException("not taken");
                        }
                        else
                        {
                            col.Property.SetValue(obj, ci.CurrentValue);
                        }
                    }
                    catch (Exception ex)
                    {
                        if (info.ErrorColumnIndex < 0) { info.ErrorColumnIndex = col.Index; info.ErrorMessage = ex.Message; }
                    }
                }
                result.Add(info);
                if (info.ErrorColumnIndex > -1 && ++errors >= maxErrorRows) break;
            }
            return result;
        }

        /// <summary>A cell's value as the type (null for an empty cell); throws when it is not one.</summary>
        static object Read(ICell cell, Type type)
        {
            var t = Nullable.GetUnderlyingType(type) ?? type;
            if (cell == null || cell.CellType == CellType.Blank) return null;
            var kind = cell.CellType == CellType.Formula ? cell.CachedFormulaResultType : cell.CellType;
            string text = kind == CellType.String ? cell.StringCellValue : cell.ToString();
            if (text == null || text.Trim() == "") return null;
            text = text.Trim();
            if (t == typeof(string)) return kind == CellType.Numeric && !DateUtil.IsCellDateFormatted(cell) ? cell.NumericCellValue.ToString(CultureInfo.InvariantCulture) : text;
            if (t == typeof(DateTime))
            {
                if (kind == CellType.Numeric) return cell.DateCellValue;
                return DateTime.Parse(text, CultureInfo.CurrentCulture);
            }
            if (t == typeof(bool))
            {
                if (kind == CellType.Boolean) return cell.BooleanCellValue;
                if (text == "1" || text == "是") return true;
                if (text == "0" || text == "否") return false;
                return bool.Parse(text);
            }
            if (t == typeof(Guid)) return text;
            if (t.IsEnum) return Enum.Parse(t, text);
            if (kind == CellType.Numeric) return Convert.ChangeType(cell.NumericCellValue, t, CultureInfo.InvariantCulture);
            return Convert.ChangeType(text, t, CultureInfo.InvariantCulture);
        }

        /// <summary>Writes the objects as a sheet (headers first) of a new xlsx (or xls) workbook into the stream.</summary>
        public void Save<T>(Stream stream, IEnumerable<T> objects, int sheetIndex = 0, bool overwrite = true, bool xlsx = true)
        {
            // Npoi.Mapper puts the rows into the mapper's own workbook, creating one only when
            // there is none, and heeds overwrite. This stub ignores both the workbook it was made
            // with and overwrite. It always writes a new workbook whose only sheet is named from
            // sheetIndex.
            IWorkbook wb = xlsx ? (IWorkbook)new XSSFWorkbook() : new HSSFWorkbook();
            var sheet = wb.CreateSheet("sheet" + (sheetIndex + 1));
            var columns = Columns(typeof(T));
            var dateStyle = wb.CreateCellStyle();
            dateStyle.DataFormat = wb.CreateDataFormat().GetFormat("yyyy-mm-dd hh:mm:ss");
            var header = sheet.CreateRow(0);
            for (int i = 0; i < columns.Count; i++) header.CreateCell(i).SetCellValue(columns[i].Name);
            int r = 1;
            foreach (var obj in objects ?? Enumerable.Empty<T>())
            {
                var row = sheet.CreateRow(r++);
                for (int i = 0; i < columns.Count; i++)
                {
                    var v = columns[i].Property.GetValue(obj);
                    if (v == null) continue;
                    var cell = row.CreateCell(i);
                    if (v is DateTime) { cell.SetCellValue((DateTime)v); cell.CellStyle = dateStyle; }
                    else if (v is bool) cell.SetCellValue((bool)v);
                    else if (v is string || v is Guid || v is Enum) cell.SetCellValue(v.ToString());
                    else cell.SetCellValue(Convert.ToDouble(v, CultureInfo.InvariantCulture));
                }
            }
            wb.Write(stream, true);
        }

        public void Save<T>(string path, IEnumerable<T> objects, int sheetIndex = 0, bool overwrite = true, bool xlsx = true)
        {
            using (var fs = File.Create(path)) Save(fs, objects, sheetIndex, overwrite, xlsx);
        }
    }
}
