// Part of the stand-in for the product's Web API: the exchange service behind the routes Enrollment/* and
// Xchange/*. It keeps in memory what the systems post - enrolments (by rowKey, the system id), exchange requests
// (XchangeInfo, by partitionKey and rowKey), their files (XchangeFileInfo) and recipients (XchangeMoreInfo) - and
// answers the lists from it as DataResponse tables (one row a list of FieldName/Value/ValueType, ValueType the
// library's kinds: 1 Int32, 2 Decimal, 3 String, 4 DateTime, 6 Boolean). Our own code, written from the callers
// (CWrenchXchange.FetchXChangeInbox, .FetchXChangeInboxItemDetails, .UpdateXChangeReceiptDetails, .CreateXchangeRequest, .EnrollWrenchXchange, .GetWrenchXchange, .ManageXChangeFiles).
using System;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json.Linq;
using Wrench_DataContract.Utilities;

namespace PelvaNix.StandIns
{
    /// <summary>
    /// What the enrolled systems have posted to the exchange service.
    /// </summary>
    internal sealed class CXchangeStore
    {
        #region Members
        /// <summary>Status of an enrolment the operator approved (CreateXchangeRequest sends only to these).</summary>
        private const int APPROVED = 2;
        /// <summary>Status of a posted enrolment request.</summary>
        private const int REQUESTED = 1;
        /// <summary>The address of the exchange operator the enrolment mail goes to.</summary>
        private const string OPERATOR_MAIL = "xchange-operator@localhost";

        private readonly object moLock = new object();
        private readonly List<JObject> moEnrolments = new List<JObject>();
        private readonly List<JObject> moRequests = new List<JObject>();
        private readonly List<JObject> moFiles = new List<JObject>();
        private readonly List<JObject> moMoreInfo = new List<JObject>();
        #endregion

        #region Routes
        /// <summary>
        /// Enrollment/EnrollWrenchXchange and ManageWrenchXchangeEnrollment: keeps each xchangeEnrollment by its rowKey;
        /// a request (status 1) is approved at once.
        /// </summary>
        public ProcessResponse Enrol(JObject oRequest)
        {
            lock (moLock)
            {
                foreach (JObject oItem in Items(oRequest, "xchangeEnrollment"))
                {
                    JObject oEnrolment = (JObject)oItem.DeepClone();
                    if ((int?)oEnrolment["status"] == REQUESTED)
                    {
                        oEnrolment["status"] = APPROVED;
                    }
                    Upsert(moEnrolments, oEnrolment, false);
                }
            }
            return Done(oRequest);
        }

        /// <summary>
        /// Enrollment/GetWrenchXchangeEnrollmentDetails: the enrolments the filter selects, as XchangeEnrollments
        /// (rowKey, status, ...: the callers read the status in column 1); no table when none.
        /// </summary>
        public DataResponse Enrolments(JObject oRequest)
        {
            DataResponse oResponse = Done(oRequest);
            lock (moLock)
            {
                List<JObject> oFound = Filter(moEnrolments, oRequest).Select(e => Ordered(e, "rowKey", "status")).ToList();
                if (oFound.Count > 0)
                {
                    oResponse.DataList.Add("XchangeEnrollments", Table(oFound));
                }
            }
            return oResponse;
        }

        /// <summary>
        /// Enrollment/GetXchangeServerConfiguration: the operator's address (XchangeConfig) and the storage account
        /// (StorageAccount: none here; files are shared through the library's file manager).
        /// </summary>
        public DataResponse ServerConfiguration(JObject oRequest)
        {
            DataResponse oResponse = Done(oRequest);
            oResponse.DataList.Add("XchangeConfig", Table(new List<JObject> { new JObject { ["EMAIL_ID"] = OPERATOR_MAIL } }));
            oResponse.DataList.Add("StorageAccount", Table(new List<JObject> { new JObject { ["ACCOUNT"] = string.Empty, ["ACCOUNT_KEY"] = string.Empty } }));
            return oResponse;
        }

        /// <summary>
        /// Xchange/CreateXchangeRequest (bCreate) and UpdateXchangeRequest: keeps each xchangeInfo by partitionKey and
        /// rowKey, with its xchangeFileInfo and xchangeMoreInfo; an update changes the values it carries (without a
        /// partitionKey, every request of the rowKey). An update of no kept request is refused.
        /// </summary>
        public ProcessResponse SaveRequests(JObject oRequest, bool bCreate)
        {
            List<string> oMissing = new List<string>();
            lock (moLock)
            {
                foreach (JObject oItem in Items(oRequest, "xchangeInfo"))
                {
                    JObject oInfo = new JObject(oItem.Properties().Where(p => !(p.Value is JArray)).Select(p => new JProperty(p.Name, p.Value)));
                    if (bCreate)
                    {
                        Upsert(moRequests, oInfo, false);
                    }
                    else
                    {
                        List<JObject> oKept = moRequests.Where(r => Same(r, oInfo, "rowKey") && (IsEmpty(oInfo["partitionKey"]) || Same(r, oInfo, "partitionKey"))).ToList();
                        if (oKept.Count == 0)
                        {
                            oMissing.Add((string)oInfo["rowKey"]);
                        }
                        foreach (JObject oRequestKept in oKept)
                        {
                            foreach (JProperty oValue in oInfo.Properties().Where(p => p.Value.Type != JTokenType.Null && !(p.Name == "partitionKey" && IsEmpty(p.Value))))
                            {
                                oRequestKept[oValue.Name] = oValue.Value.DeepClone();
                            }
                        }
                    }
                    foreach (JObject oFile in Items(oItem, "xchangeFileInfo"))
                    {
                        Upsert(moFiles, (JObject)oFile.DeepClone(), true);
                    }
                    foreach (JObject oMore in Items(oItem, "xchangeMoreInfo"))
                    {
                        Upsert(moMoreInfo, (JObject)oMore.DeepClone(), true);
                    }
                }
            }
            return oMissing.Count == 0 ? Done(oRequest) : Refused(oRequest, "The exchange service keeps no request " + string.Join(", ", oMissing) + ".");
        }

        /// <summary>
        /// Xchange/UpdateXchangeFileDetails: keeps each xchangeFileInfo by partitionKey and rowKey.
        /// </summary>
        public ProcessResponse SaveFiles(JObject oRequest)
        {
            lock (moLock)
            {
                foreach (JObject oFile in Items(oRequest, "xchangeFileInfo"))
                {
                    Upsert(moFiles, (JObject)oFile.DeepClone(), true);
                }
            }
            return Done(oRequest);
        }

        /// <summary>
        /// Xchange/GetXchangeInbox: the requests for the system of the property TargetSystemId (and of XCHANGE_CODE,
        /// their rowKey, when given) as XchangeInfo, with their files (XchangeFileInfo) and their recipients on that
        /// system (XchangeMoreInfo). The filter criteria select rows of the first table XCHANGE_PROPERTIES asks for
        /// (1 or 2: the requests; 3: the recipients).
        /// </summary>
        public DataResponse Inbox(JObject oRequest)
        {
            DataResponse oResponse = Done(oRequest);
            string sTarget = Property(oRequest, "TargetSystemId")?.ToString();
            string sCode = Property(oRequest, "XCHANGE_CODE")?.ToString();
            List<int> oTables = (Property(oRequest, "XCHANGE_PROPERTIES") as JArray)?.Select(t => (int)t).ToList() ?? new List<int>();
            bool bFilterRecipients = oTables.Count > 0 && oTables[0] == 3;
            lock (moLock)
            {
                IEnumerable<JObject> oRequests = moRequests.Where(r => (string.IsNullOrEmpty(sTarget) || Equal(r["targetSystemId"], sTarget))
                                                                     && (string.IsNullOrEmpty(sCode) || Equal(r["rowKey"], sCode)));
                List<JObject> oFound = (bFilterRecipients ? oRequests : Filter(oRequests, oRequest)).ToList();
                HashSet<string> oCodes = new HashSet<string>(oFound.Select(r => (string)r["rowKey"]), StringComparer.OrdinalIgnoreCase);
                IEnumerable<JObject> oMore = moMoreInfo.Where(m => oCodes.Contains((string)m["partitionKey"] ?? string.Empty)
                                                                 && (string.IsNullOrEmpty(sTarget) || Equal(m["TargetSystemId"], sTarget)));
                oResponse.DataList.Add("XchangeInfo", Table(oFound));
                oResponse.DataList.Add("XchangeFileInfo", Table(moFiles.Where(f => oCodes.Contains((string)f["partitionKey"] ?? string.Empty)).ToList()));
                oResponse.DataList.Add("XchangeMoreInfo", Table((bFilterRecipients ? Filter(oMore, oRequest) : oMore).ToList()));
            }
            return oResponse;
        }
        #endregion

        #region Private
        /// <summary>The objects of a list property.</summary>
        private static IEnumerable<JObject> Items(JObject oObject, string sList)
        {
            return (oObject[sList] as JArray ?? new JArray()).OfType<JObject>().ToList();
        }

        /// <summary>The value of an objectProperties entry, or null.</summary>
        private static JToken Property(JObject oRequest, string sName)
        {
            return Items(oRequest, "objectProperties").Where(p => string.Equals((string)p["PROPERTY"], sName, StringComparison.OrdinalIgnoreCase))
                                                      .Select(p => p["PROPERTY_VALUE"]).LastOrDefault();
        }

        /// <summary>Whether a value is missing or blank.</summary>
        private static bool IsEmpty(JToken oValue)
        {
            return oValue == null || oValue.Type == JTokenType.Null || oValue.ToString().Length == 0;
        }

        /// <summary>Whether a value's text equals the text given, ignoring case.</summary>
        private static bool Equal(JToken oValue, string sText)
        {
            return oValue != null && oValue.Type != JTokenType.Null && string.Equals(oValue.ToString(), sText, StringComparison.OrdinalIgnoreCase);
        }

        /// <summary>Whether two objects have the same value of a property.</summary>
        private static bool Same(JObject oOne, JObject oOther, string sName)
        {
            return string.Equals(oOne[sName]?.ToString() ?? string.Empty, oOther[sName]?.ToString() ?? string.Empty, StringComparison.OrdinalIgnoreCase);
        }

        /// <summary>Replaces the kept object of the same rowKey (and partitionKey when bByPartition), or adds it.</summary>
        private static void Upsert(List<JObject> oList, JObject oItem, bool bByPartition)
        {
            oList.RemoveAll(o => Same(o, oItem, "rowKey") && (!bByPartition || Same(o, oItem, "partitionKey")));
            oList.Add(oItem);
        }

        /// <summary>
        /// The objects the request's filterCriteria select: each criterion compares a property (named in any case)
        /// with PROPERTY_VALUE (OPERATOR 0 or 1 equal, 2 not equal, 7 contains); criteria join with AND, or OR where
        /// CONDITION_START1 says "or".
        /// </summary>
        private static IEnumerable<JObject> Filter(IEnumerable<JObject> oObjects, JObject oRequest)
        {
            List<JObject> oCriteria = Items(oRequest, "filterCriteria").Where(c => !IsEmpty(c["PROPERTY"])).ToList();
            return oObjects.Where(o =>
            {
                bool bResult = true;
                for (int i = 0; i < oCriteria.Count; i++)
                {
                    JProperty oField = o.Properties().FirstOrDefault(p => string.Equals(p.Name, (string)oCriteria[i]["PROPERTY"], StringComparison.OrdinalIgnoreCase));
                    string sValue = oField == null || oField.Value.Type == JTokenType.Null ? string.Empty : oField.Value.ToString();
                    string sWanted = (string)oCriteria[i]["PROPERTY_VALUE"] ?? string.Empty;
                    int iOperator = (int?)oCriteria[i]["OPERATOR"] ?? 0;
                    bool bMatch = iOperator == (int)Wrench_Shared.CEnumerator.DBManager.DBOperators.NotEqual ? !string.Equals(sValue, sWanted, StringComparison.OrdinalIgnoreCase)
                                : iOperator == (int)Wrench_Shared.CEnumerator.DBManager.DBOperators.Like ? sValue.IndexOf(sWanted.Trim('%'), StringComparison.OrdinalIgnoreCase) >= 0
                                : string.Equals(sValue, sWanted, StringComparison.OrdinalIgnoreCase);
                    bool bOr = i > 0 && ((string)oCriteria[i]["CONDITION_START1"] ?? string.Empty).Trim().Equals("or", StringComparison.OrdinalIgnoreCase);
                    bResult = i == 0 ? bMatch : bOr ? bResult || bMatch : bResult && bMatch;
                }
                return bResult;
            });
        }

        /// <summary>A copy of the object with the named properties first, in that order.</summary>
        private static JObject Ordered(JObject oObject, params string[] asFirst)
        {
            JObject oCopy = new JObject(asFirst.Where(n => oObject[n] != null).Select(n => new JProperty(n, oObject[n])));
            foreach (JProperty oProperty in oObject.Properties().Where(p => !asFirst.Contains(p.Name)))
            {
                oCopy.Add(oProperty.Name, oProperty.Value);
            }
            return oCopy;
        }

        /// <summary>
        /// The objects as a response table: every row has every property any object has, in the order first met.
        /// </summary>
        private static List<List<BaseDataType>> Table(List<JObject> oObjects)
        {
            List<string> oColumns = oObjects.SelectMany(o => o.Properties().Where(p => !(p.Value is JContainer)).Select(p => p.Name)).Distinct().ToList();
            Dictionary<string, int> oTypes = oColumns.ToDictionary(c => c, c => Kind(oObjects.Select(o => o[c]).FirstOrDefault(v => v != null && v.Type != JTokenType.Null)));
            return oObjects.Select(o => oColumns.Select(c => new BaseDataType
            {
                FieldName = c,
                Value = o[c] == null || o[c].Type == JTokenType.Null ? null : ((JValue)o[c]).Value,
                ValueType = oTypes[c]
            }).ToList()).ToList();
        }

        /// <summary>The library's kind of a value, a DBManager.DataTypes value as CDBManager writes it (a missing value is text).</summary>
        private static int Kind(JToken oValue)
        {
            switch (oValue?.Type)
            {
                case JTokenType.Integer:
                    return (int)Wrench_Shared.CEnumerator.DBManager.DataTypes.Integer;
                case JTokenType.Float:
                    return (int)Wrench_Shared.CEnumerator.DBManager.DataTypes.Decimal;
                case JTokenType.Date:
                    return (int)Wrench_Shared.CEnumerator.DBManager.DataTypes.DateTime;
                case JTokenType.Boolean:
                    return (int)Wrench_Shared.CEnumerator.DBManager.DataTypes.Boolean;
                default:
                    return (int)Wrench_Shared.CEnumerator.DBManager.DataTypes.String;
            }
        }

        /// <summary>A successful answer carrying the request's token.</summary>
        private static DataResponse Done(JObject oRequest)
        {
            DataResponse oResponse = new DataResponse { Token = (string)oRequest["Token"] ?? (string)oRequest["token"] ?? string.Empty };
            oResponse.ProcessDetails.Add(new ProcessDetail { ProcessStatus = (int)Wrench_Shared.CEnumerator.ReturnCode.Success });
            return oResponse;
        }

        /// <summary>A refusal carrying the request's token and the text.</summary>
        private static DataResponse Refused(JObject oRequest, string sText)
        {
            DataResponse oResponse = Done(oRequest);
            oResponse.ProcessDetails[0].ProcessStatus = (int)Wrench_Shared.CEnumerator.ReturnCode.Failure;
            oResponse.ProcessDetails[0].Errors.Add(sText);
            return oResponse;
        }
        #endregion
    }
}
