using System;
using System.Data;
using System.IO;
using System.Linq;
using System.Reflection;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Wrench_Shared;

namespace Example
{
    /// <summary>
    /// The start: does the part of the service layer that calls the library. The JSON file gives the arguments (an array,
    /// or one value: a gateway's request); the overload of the method that they fit is called. A gateway method
    /// (PelvaNix.GateWay.X) is called as it is; a business class with no gateway, or one named in full (PelvaNix.X), is created on a new baton
    /// after ManageLogin with the token, as a gateway would, and a DataSet argument is built on the shape that the class's
    /// own schema method for the entry gives (GetSchema&lt;Entry&gt;, GetInputSchema&lt;Entry&gt;, or GetInputSchema by the
    /// entry's operation), its rows filled from the JSON tables with each value converted to its column's type.
    /// With "guest" after the token, the token is a guest's (GuestLogin's) and ManageLogin opens a guest session.
    /// </summary>
    public static class Program
    {
        public static int Main(string[] args)
        {
            // Under Mono, System.Web's HttpUtility first reads its encoder from the web configuration, which puts that
            // configuration in place of this host's (connection string, settings): the host sets the plain encoder.
            System.Web.Util.HttpEncoder.Current = new System.Web.Util.HttpEncoder();
            if (args.Length < 3)
            {
                Console.Error.WriteLine("usage: Example.exe <class> <method> <request.json> [token [guest]]");
                return 2;
            }
            JToken oInput = JToken.Parse(File.ReadAllText(args[2]));
            JArray oArguments = oInput as JArray ?? new JArray(oInput);
            string sToken = args.Length > 3 ? args[3] : null;
            Assembly oLibrary = typeof(CBaton).Assembly;
            // A class named in full (PelvaNix.CCost) is the business class even where a gateway has its name: a licensed
            // module's business entry, run behind its gateway's licence check as the tests run it.
            bool bBusiness = args[0].StartsWith("PelvaNix.");
            Type oGateway = bBusiness ? null : oLibrary.GetType("PelvaNix.GateWay." + args[0]);
            MethodInfo oMethod = Pick(oGateway, args[1], oArguments);
            if (oMethod != null)
            {
                Print(oMethod.Invoke(Activator.CreateInstance(oGateway), Values(oMethod, oArguments, null)));
                return 0;
            }
            Type oClass = oLibrary.GetType(bBusiness ? args[0] : "PelvaNix." + args[0], true);
            oMethod = Pick(oClass, args[1], oArguments) ?? throw new MissingMethodException(args[0], args[1]);
            CBaton oBaton = new CBaton();
            if (sToken != null)
            {
                bool bIdle = false;
                if (new PelvaNix.CAccessControl(ref oBaton).ManageLogin(sToken, ref bIdle, bIsGuestUser: args.Length > 4 && args[4] == "guest") != CEnumerator.ReturnCode.Success)
                {
                    Print(new { Result = "login refused", Messages = oBaton.Messages.Select(m => m.ToString()) });
                    return 1;
                }
            }
            object oBusiness = Activator.CreateInstance(oClass, new object[] { oBaton });
            object[] oValues = Values(oMethod, oArguments, oBusiness);
            object oResult = oMethod.Invoke(oBusiness, oValues);
            Print(new { Result = oResult, Arguments = oValues, oBaton.Messages.ProcessStatus, Messages = oBaton.Messages.Select(m => m.ToString()) });
            return 0;
        }

        /// <summary>
        /// The first public overload named sName whose parameters the JSON arguments fit: first one whose request types
        /// have every member the JSON objects name (so a WindowsLoginRequest is not read as a SAMLLoginRequest), else any.
        /// </summary>
        private static MethodInfo Pick(Type oType, string sName, JArray oArguments)
        {
            return Pick(oType, sName, oArguments, MissingMemberHandling.Error, false) ?? Pick(oType, sName, oArguments, MissingMemberHandling.Ignore, false)
                ?? Pick(oType, sName, oArguments, MissingMemberHandling.Error, true) ?? Pick(oType, sName, oArguments, MissingMemberHandling.Ignore, true);
        }

        /// <summary>An overload whose parameters after the JSON's are optional, or (bResponses) also by-ref: the response the call fills.</summary>
        private static MethodInfo Pick(Type oType, string sName, JArray oArguments, MissingMemberHandling eMembers, bool bResponses)
        {
            return oType?.GetMethods().FirstOrDefault(m => m.Name == sName && m.GetParameters().Length >= oArguments.Count
                && m.GetParameters().Skip(oArguments.Count).All(p => p.IsOptional || bResponses && p.ParameterType.IsByRef)
                && m.GetParameters().Take(oArguments.Count).Select((p, i) => Fits(oArguments[i], Plain(p.ParameterType), eMembers)).All(b => b));
        }

        private static bool Fits(JToken oValue, Type oType, MissingMemberHandling eMembers)
        {
            if (oType == typeof(DataSet))
            {
                return oValue.Type == JTokenType.Null || oValue is JObject oTables && oTables.PropertyValues().All(t => t is JArray);
            }
            try
            {
                oValue.ToObject(oType, JsonSerializer.Create(new JsonSerializerSettings { MissingMemberHandling = eMembers }));
                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }

        private static Type Plain(Type oType)
        {
            return oType.IsByRef ? oType.GetElementType() : oType;
        }

        /// <summary>The arguments converted to the parameters' types; a business entry's DataSet on its class's schema.</summary>
        private static object[] Values(MethodInfo oMethod, JArray oArguments, object oBusiness)
        {
            ParameterInfo[] oParameters = oMethod.GetParameters();
            bool[] bTables = oParameters.Select((p, i) => i < oArguments.Count && oArguments[i] is JObject && Plain(p.ParameterType) == typeof(DataSet)).ToArray();
            object[] oValues = oParameters.Select((p, i) => i >= oArguments.Count ? Type.Missing : bTables[i] ? null : oArguments[i].ToObject(Plain(p.ParameterType))).ToArray();
            for (int i = 0; i < oArguments.Count; i++)
            {
                DataSet oSchema = bTables[i] && oBusiness != null ? Schema(oBusiness, oMethod, oValues) : null;
                oValues[i] = oSchema != null ? Fill(oSchema, (JObject)oArguments[i]) : bTables[i] ? oArguments[i].ToObject<DataSet>() : oValues[i];
            }
            // What the JSON leaves out, as a service layer passes it: an optional parameter's default, a response a new one of its type.
            return oValues.Select((v, i) => i < oArguments.Count ? v : oParameters[i].HasDefaultValue ? oParameters[i].DefaultValue : New(Plain(oParameters[i].ParameterType))).ToArray();
        }

        private static object New(Type oType)
        {
            return oType.IsValueType || oType.GetConstructor(Type.EmptyTypes) != null ? Activator.CreateInstance(oType) : null;
        }

        /// <summary>
        /// The input shape the entry's class gives for it: GetSchema&lt;Entry&gt; (an entry Get&lt;X&gt;, Manage&lt;X&gt; or Update&lt;X&gt; also
        /// GetSchema&lt;X&gt;, an entry Search&lt;X&gt; also GetSchema&lt;X&gt;Search, an entry &lt;X&gt;Bulk, which runs &lt;X&gt; on each row, also GetSchema&lt;X&gt; and GetInputSchema&lt;X&gt;,
        /// an entry Add&lt;X&gt; or Remove&lt;X&gt; that Manage&lt;X&gt; runs also GetSchemaManage&lt;X&gt;, a DataSet parameter oDs&lt;Y&gt; also GetSchema&lt;Y&gt;) or
        /// GetInputSchema&lt;Entry&gt;, whose other parameters take the entry's arguments of their type; else the class's
        /// GetInputSchema for the entry's operation. Null where the class has none.
        /// </summary>
        private static DataSet Schema(object oBusiness, MethodInfo oEntry, object[] oValues)
        {
            string sEntry = oEntry.Name;
            string sBulkOf = sEntry.EndsWith("Bulk") ? sEntry.Substring(0, sEntry.Length - 4) : null;
            ParameterInfo[] oEntryParameters = oEntry.GetParameters();
            string[] sNames = new[] { "GetSchema" + sEntry, "GetInputSchema" + sEntry, sEntry.StartsWith("Get") ? "GetSchema" + sEntry.Substring(3) : null,
                sEntry.StartsWith("Search") ? "GetSchema" + sEntry.Substring(6) + "Search" : null,
                sBulkOf == null ? null : "GetSchema" + sBulkOf, sBulkOf == null ? null : "GetInputSchema" + sBulkOf,
                sEntry.StartsWith("Manage") ? "GetSchema" + sEntry.Substring(6) : null, sEntry.StartsWith("Update") ? "GetSchema" + sEntry.Substring(6) : null,
                sEntry.StartsWith("Add") ? "GetSchemaManage" + sEntry.Substring(3) : null, sEntry.StartsWith("Remove") ? "GetSchemaManage" + sEntry.Substring(6) : null,
                sEntry.StartsWith("Bulk") ? "GetSchemaBulkOperation" : null }
                // A DataSet parameter named after its schema (oDsManageBetaDistribution: GetSchemaManageBetaDistribution).
                .Concat(oEntryParameters.Where(p => Plain(p.ParameterType) == typeof(DataSet) && p.Name.StartsWith("oDs")).Select(p => "GetSchema" + p.Name.Substring(3)))
                .Concat(new[] { "GetInputSchema" }).ToArray();
            foreach (MethodInfo oSchema in sNames.SelectMany(s => oBusiness.GetType().GetMethods().Where(m => string.Equals(m.Name, s, StringComparison.OrdinalIgnoreCase))))
            {
                ParameterInfo[] oParameters = oSchema.GetParameters();
                object[] oArguments = new object[oParameters.Length];
                bool bMatched = true;
                for (int i = 0; i < oParameters.Length; i++)
                {
                    Type oType = Plain(oParameters[i].ParameterType);
                    int iEntry = Array.FindIndex(oEntryParameters, p => Plain(p.ParameterType) == oType && oType != typeof(DataSet));
                    if (iEntry >= 0 && oValues[iEntry] != Type.Missing)
                    {
                        oArguments[i] = oValues[iEntry];
                    }
                    else if (oType != typeof(DataSet))
                    {
                        bMatched = false;
                        oArguments[i] = oParameters[i].IsOptional ? oParameters[i].DefaultValue
                            : oType.IsArray ? Array.CreateInstance(oType.GetElementType(), 0) : oType.IsValueType ? Activator.CreateInstance(oType) : null;
                    }
                }
                if (!bMatched && oSchema.Name == "GetInputSchema")
                {
                    continue;
                }
                DataSet oShape = oSchema.Invoke(oBusiness, oArguments) as DataSet ?? oArguments.OfType<DataSet>().FirstOrDefault();
                if (oShape != null && oShape.Tables.Count > 0)
                {
                    return oShape;
                }
            }
            return null;
        }

        /// <summary>Adds the JSON tables' rows to the schema, each value converted to its column's type; a table or column the schema lacks is added as the JSON gives it.</summary>
        private static DataSet Fill(DataSet oSchema, JObject oTables)
        {
            foreach (JProperty oTable in oTables.Properties())
            {
                DataTable oDataTable = oSchema.Tables[oTable.Name] ?? oSchema.Tables.Add(oTable.Name);
                foreach (JObject oRow in oTable.Value.Children<JObject>())
                {
                    DataRow oDataRow = oDataTable.NewRow();
                    foreach (JProperty oCell in oRow.Properties())
                    {
                        DataColumn oColumn = oDataTable.Columns[oCell.Name] ?? oDataTable.Columns.Add(oCell.Name, (oCell.Value as JValue)?.Value?.GetType() ?? typeof(string));
                        oDataRow[oColumn] = oCell.Value.Type == JTokenType.Null ? DBNull.Value : oCell.Value.ToObject(oColumn.DataType);
                    }
                    oDataTable.Rows.Add(oDataRow);
                }
            }
            return oSchema;
        }

        private static void Print(object oValue)
        {
            Console.WriteLine(JsonConvert.SerializeObject(oValue, Formatting.Indented));
        }
    }
}
