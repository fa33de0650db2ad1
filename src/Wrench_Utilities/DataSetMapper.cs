using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Reflection;

namespace Wrench_Utilities
{
    /// <summary>
    /// Maps data contract objects to data set rows and back, by matching column names with property names.
    /// </summary>
    public class DataSetMapper
    {
        #region Methods

        /// <summary>
        /// Fills the tables of a schema data set from a contract object. Each table takes its rows from the part
        /// of the object (the object itself, one of its objects, or the items of one of its lists) whose properties
        /// match the most of its columns; one row per item.
        /// </summary>
        /// <param name="oSource">The contract object.</param>
        /// <param name="oDsSchema">The data set with the tables and columns to fill.</param>
        /// <returns>The filled data set.</returns>
        public DataSet MakeDataSet<T>(T oSource, DataSet oDsSchema)
        {
            if (oSource == null || oDsSchema == null)
            {
                return oDsSchema;
            }
            List<List<object>> oGroups = new List<List<object>> { new List<object> { oSource } };
            foreach (PropertyInfo oProperty in Readable(oSource.GetType()))
            {
                object oValue = oProperty.GetValue(oSource);
                if (oValue == null || oValue is string || oProperty.PropertyType.IsValueType)
                {
                    continue;
                }
                oGroups.Add(oValue is IEnumerable oItems ? oItems.Cast<object>().Where(o => o != null).ToList() : new List<object> { oValue });
            }
            foreach (DataTable oTable in oDsSchema.Tables)
            {
                List<object> oBest = null;
                int iBest = 0;
                foreach (List<object> oGroup in oGroups.Where(g => g.Count > 0))
                {
                    int iScore = oTable.Columns.Cast<DataColumn>().Count(c => FindProperty(oGroup[0].GetType(), c.ColumnName) != null);
                    if (iScore > iBest)
                    {
                        iBest = iScore;
                        oBest = oGroup;
                    }
                }
                foreach (object oItem in oBest ?? new List<object>())
                {
                    DataRow oRow = oTable.NewRow();
                    foreach (DataColumn oColumn in oTable.Columns)
                    {
                        PropertyInfo oProperty = FindProperty(oItem.GetType(), oColumn.ColumnName);
                        object oValue = oProperty == null ? null : oProperty.GetValue(oItem);
                        oRow[oColumn] = oValue == null ? DBNull.Value : ConvertTo(oValue, oColumn.DataType);
                    }
                    oTable.Rows.Add(oRow);
                }
            }
            return oDsSchema;
        }

        /// <summary>
        /// Builds contract objects from a table, one item per row (an empty list when there are no rows).
        /// </summary>
        public List<T> GetObjectFromTable<T>(DataTable oDtSource)
        {
            List<T> oList = new List<T>();
            if (oDtSource == null)
            {
                return oList;
            }
            foreach (DataRow oRow in oDtSource.Rows)
            {
                oList.Add((T)FromRow(typeof(T), oRow));
            }
            return oList;
        }

        /// <summary>
        /// An object of the type with the properties that the row has columns for.
        /// </summary>
        private static object FromRow(Type oType, DataRow oRow)
        {
            object oItem = Activator.CreateInstance(oType);
            foreach (DataColumn oColumn in oRow.Table.Columns)
            {
                PropertyInfo oProperty = FindProperty(oType, oColumn.ColumnName);
                if (oProperty != null && oProperty.CanWrite && oRow[oColumn] != DBNull.Value)
                {
                    oProperty.SetValue(oItem, ConvertTo(oRow[oColumn], oProperty.PropertyType));
                }
            }
            return oItem;
        }

        /// <summary>
        /// The readable, non-indexed properties of a type.
        /// </summary>
        private static IEnumerable<PropertyInfo> Readable(Type oType)
        {
            return oType.GetProperties(BindingFlags.Public | BindingFlags.Instance).Where(p => p.CanRead && p.GetIndexParameters().Length == 0);
        }

        /// <summary>
        /// The property that a column stands for (same name, case and underscores aside).
        /// </summary>
        private static PropertyInfo FindProperty(Type oType, string sColumn)
        {
            string sKey = sColumn.Replace("_", string.Empty);
            return Readable(oType).FirstOrDefault(p => string.Equals(p.Name.Replace("_", string.Empty), sKey, StringComparison.OrdinalIgnoreCase)
                && (p.PropertyType.IsValueType || p.PropertyType == typeof(string) || p.PropertyType == typeof(object)));
        }

        /// <summary>
        /// The value converted to the type (nullable and enum types included).
        /// </summary>
        private static object ConvertTo(object oValue, Type oType)
        {
            Type oTarget = Nullable.GetUnderlyingType(oType) ?? oType;
            if (oTarget.IsInstanceOfType(oValue) || oTarget == typeof(object))
            {
                return oValue;
            }
            if (oTarget.IsEnum)
            {
                return Enum.ToObject(oTarget, Convert.ToInt32(oValue));
            }
            if (oValue.GetType().IsEnum)
            {
                oValue = Convert.ToInt32(oValue);
            }
            return Convert.ChangeType(oValue, oTarget);
        }

        #endregion
    }
}
