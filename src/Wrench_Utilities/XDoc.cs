using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Xml.Linq;
using Wrench_Shared;
using SQL = Wrench_DataContract.Utilities.SQL;

namespace Wrench_Utilities
{
    /// <summary>
    /// An XML document built from a record (one element per simple property) that is handed to a
    /// stored procedure: AppendProc queues the call on a CDBManager, which runs it with its queue.
    /// </summary>
    public class XDoc
    {
        #region Private Members

        private CBaton moBaton;
        private XDocument moDocument = new XDocument();

        #endregion

        #region Constructor

        /// <summary>An empty document on the baton's session.</summary>
        public XDoc(ref CBaton roBaton)
        {
            moBaton = roBaton;
        }

        #endregion

        #region Public Methods

        /// <summary>
        /// Starts the document over for a record: its root element takes the record's type name.
        /// bClear drops the elements the document held; else they move under the new root.
        /// </summary>
        public void ResetDoc(object poData, bool bClear)
        {
            XElement oRoot = new XElement(poData.GetType().Name);
            if (!bClear && moDocument.Root != null)
            {
                oRoot.Add(moDocument.Root.Elements());
            }
            moDocument = new XDocument(oRoot);
        }

        /// <summary>
        /// Writes a record into the element at a path below the root ("." is the root, ".XMLDATA" its
        /// child XMLDATA; missing elements are made): one child per property of a simple type that
        /// has a value, in invariant text. Gives that element.
        /// </summary>
        public XEle SetEle(object poData, string psPath)
        {
            if (moDocument.Root == null)
            {
                ResetDoc(poData, true);
            }
            XElement oElement = moDocument.Root;
            foreach (string sName in psPath.Split(new[] { '.' }, StringSplitOptions.RemoveEmptyEntries))
            {
                XElement oChild = oElement.Element(sName);
                if (oChild == null)
                {
                    oChild = new XElement(sName);
                    oElement.Add(oChild);
                }
                oElement = oChild;
            }
            foreach (PropertyInfo oProperty in poData.GetType().GetProperties(BindingFlags.Public | BindingFlags.Instance).Where(p => p.CanRead && p.GetIndexParameters().Length == 0))
            {
                Type oType = Nullable.GetUnderlyingType(oProperty.PropertyType) ?? oProperty.PropertyType;
                object oValue = oProperty.GetValue(poData);
                if (oValue == null || !(oType.IsPrimitive || oType.IsEnum || oType == typeof(string) || oType == typeof(decimal) || oType == typeof(DateTime)))
                {
                    continue;
                }
                oElement.SetElementValue(oProperty.Name, oValue is DateTime ? ((DateTime)oValue).ToString("o", CultureInfo.InvariantCulture) : Convert.ToString(oValue, CultureInfo.InvariantCulture));
            }
            return new XEle(this, oElement);
        }

        /// <summary>
        /// Queues on the manager the call of the stored procedure (a PostgreSQL procedure) with this
        /// document and the operation mode as its arguments; the manager runs it with its queue.
        /// </summary>
        public void AppendProc(ref CDBManager roDBManager, CEnumerator.DBOperationMode eMode, string psProcName)
        {
            roDBManager.Queue.Add(new SQL
            {
                Query = "CALL " + psProcName + "({0}, {1})",
                Parameter = new List<string> { moDocument.ToString(SaveOptions.DisableFormatting), eMode.ToString() }
            });
        }

        /// <summary>The document as XML text.</summary>
        public override string ToString()
        {
            return moDocument.ToString(SaveOptions.DisableFormatting);
        }

        #endregion
    }
}
