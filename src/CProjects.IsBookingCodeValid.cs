/*
 * Reads booking-code data for an order and checks a chosen booking code against the codes open to
 * an order, activity, discipline origin and group. The three reader methods each build a list of
 * string parameters and pass it, with a numbered Tasks statement, to CSQLManager.GetSQL. They run
 * the SQL through CDBManager and hand back the renamed result tables through a ref DataSet.
 * IsBookingCodeValid first looks up the discipline's origin id, then loads the open codes through
 * statement 320 and adds one Booking message to moBaton.Messages for each rule that fails.
 * GetSchemaManageTimeSheetLockExceptions builds an empty set of input tables with no database
 * call. moBaton is the shared state: the diagnostics and database helpers are built on it, and the
 * four database methods write their error text into its Messages.
 */
using System.Data;
using System.Linq;

namespace PelvaNix
{
    public partial class CProjects
    {
        /// <summary>
        /// Loads one booking code row for an order through statement 312 into oDsBookingCode. It
        /// returns Completed on success; if the ids are out of range or any call throws, it leaves
        /// the result at Undefined and puts the error text in moBaton.Messages.
        /// </summary>
        public Wrench_Shared.CEnumerator.ReturnCode GetBookingCodeDetails(int iOrderId, int iBookingCodeId, ref System.Data.DataSet oDsBookingCode)
        {
            Wrench_Utilities.CDiagnostics loDiagnostics = new Wrench_Utilities.CDiagnostics(ref moBaton);
            Wrench_Utilities.CDBManager loDBManager = null;
            // No path sets this to Failure, so a caller that sees anything but Completed should
            // read moBaton.Messages for the cause.
            Wrench_Shared.CEnumerator.ReturnCode loReturnCode = Wrench_Shared.CEnumerator.ReturnCode.Undefined;
            System.Collections.Generic.List<string> loMessagePlaceholder = null;
            System.Collections.Generic.List<string> loParameters = null;
            System.Collections.Generic.List<string> loSQLs = null;

            try
            {
                loDiagnostics.WrenchDiagnosis(Wrench_Shared.CEnumerator.DiagnosisTrigger.MethodEntry);
                loDBManager = new Wrench_Utilities.CDBManager(ref moBaton);

                // Zero or negative ids throw into this method's own catch, so a caller never sees
                // the exception, only message 1 with the text of message 2 inside it and an
                // Undefined result.
                if (iOrderId < 1 || iBookingCodeId < 1)
                {
                    throw new Wrench_Shared.NucleusException(Wrench_MessageBank.CMsgManager.GetMessage(Wrench_Shared.CEnumerator.Modules.Tasks, 2, null));
                }

                // The list order is what GetSQL receives, so swapping these two Adds changes what
                // template 312 gets in each position.
                loParameters = new System.Collections.Generic.List<string>();
                loSQLs = new System.Collections.Generic.List<string>();
                loParameters.Add(iOrderId.ToString());
                loParameters.Add(iBookingCodeId.ToString());
                loSQLs.Add(Wrench_SQLBank.CSQLManager.GetSQL(Wrench_Shared.CEnumerator.Modules.Tasks, 312, loParameters));

                // oDsBookingCode is replaced with whatever GetData returns, even null, so the
                // caller's earlier DataSet is always discarded here.
                oDsBookingCode = loDBManager.GetData(loSQLs);
                // Renaming is guarded because a null result or an empty table collection would
                // make Tables[0] throw; in that case the DataSet comes back with its tables
                // unrenamed.
                if (oDsBookingCode != null && oDsBookingCode.Tables.Count > 0)
                {
                    oDsBookingCode.Tables[0].TableName = "BOOKINGCODE";
                }

                loReturnCode = Wrench_Shared.CEnumerator.ReturnCode.Completed;
            }
            catch (System.Exception loEx)
            {
                loMessagePlaceholder = new System.Collections.Generic.List<string>();
                loMessagePlaceholder.Add(loEx.Message);
                // The exception text fills the placeholder of Tasks message 1, so the message the
                // user sees carries the original cause.
                moBaton.Messages.Add(Wrench_MessageBank.CMsgManager.GetMessage(Wrench_Shared.CEnumerator.Modules.Tasks, 1, loMessagePlaceholder), "");
            }
            finally
            {
                loDiagnostics.WrenchDiagnosis(Wrench_Shared.CEnumerator.DiagnosisTrigger.MethodExit);
                loDiagnostics = null;
                loDBManager = null;
                loMessagePlaceholder = null;
                loParameters = null;
                loSQLs = null;
            }

            return loReturnCode;
        }

        /// <summary>
        /// Loads the discipline, activity and role links of one booking code by running statements
        /// 316, 317 and 318 with the same two parameters in a single GetData call.
        /// </summary>
        public Wrench_Shared.CEnumerator.ReturnCode GetBookingCodeLinkDetails(int iOrderId, int iBookingCodeId, ref System.Data.DataSet oDsBookingCodeLink)
        {
            Wrench_Utilities.CDiagnostics loDiagnostics = new Wrench_Utilities.CDiagnostics(ref moBaton);
            Wrench_Utilities.CDBManager loDBManager = null;
            Wrench_Shared.CEnumerator.ReturnCode loReturnCode = Wrench_Shared.CEnumerator.ReturnCode.Undefined;
            System.Collections.Generic.List<string> loMessagePlaceholder = null;
            System.Collections.Generic.List<string> loParameters = null;
            System.Collections.Generic.List<string> loSQLs = null;

            try
            {
                loDiagnostics.WrenchDiagnosis(Wrench_Shared.CEnumerator.DiagnosisTrigger.MethodEntry);
                loDBManager = new Wrench_Utilities.CDBManager(ref moBaton);

                if (iOrderId < 1 || iBookingCodeId < 1)
                {
                    throw new Wrench_Shared.NucleusException(Wrench_MessageBank.CMsgManager.GetMessage(Wrench_Shared.CEnumerator.Modules.Tasks, 2, null));
                }

                loParameters = new System.Collections.Generic.List<string>();
                loSQLs = new System.Collections.Generic.List<string>();
                loParameters.Add(iOrderId.ToString());
                loParameters.Add(iBookingCodeId.ToString());
                // All three statements share one parameter list, so they must all expect order id
                // first and booking code id second.
                loSQLs.Add(Wrench_SQLBank.CSQLManager.GetSQL(Wrench_Shared.CEnumerator.Modules.Tasks, 316, loParameters));
                loSQLs.Add(Wrench_SQLBank.CSQLManager.GetSQL(Wrench_Shared.CEnumerator.Modules.Tasks, 317, loParameters));
                loSQLs.Add(Wrench_SQLBank.CSQLManager.GetSQL(Wrench_Shared.CEnumerator.Modules.Tasks, 318, loParameters));

                oDsBookingCodeLink = loDBManager.GetData(loSQLs);
                // Names are given by position, in the order the statements were added. Renaming
                // happens only when at least three tables come back; with two tables, for example,
                // neither is renamed, and callers looking up "BOOKINGCODE_DISCIPLINE" by name
                // would find nothing.
                if (oDsBookingCodeLink != null && oDsBookingCodeLink.Tables.Count > 2)
                {
                    oDsBookingCodeLink.Tables[0].TableName = "BOOKINGCODE_DISCIPLINE";
                    oDsBookingCodeLink.Tables[1].TableName = "BOOKINGCODE_ACTIVITY";
                    oDsBookingCodeLink.Tables[2].TableName = "BOOKINGCODE_ROLE";
                }

                loReturnCode = Wrench_Shared.CEnumerator.ReturnCode.Completed;
            }
            catch (System.Exception loEx)
            {
                loMessagePlaceholder = new System.Collections.Generic.List<string>();
                loMessagePlaceholder.Add(loEx.Message);
                moBaton.Messages.Add(Wrench_MessageBank.CMsgManager.GetMessage(Wrench_Shared.CEnumerator.Modules.Tasks, 1, loMessagePlaceholder), "");
            }
            finally
            {
                loDiagnostics.WrenchDiagnosis(Wrench_Shared.CEnumerator.DiagnosisTrigger.MethodExit);
                loDiagnostics = null;
                loDBManager = null;
                loMessagePlaceholder = null;
                loParameters = null;
                loSQLs = null;
            }

            return loReturnCode;
        }

        /// <summary>
        /// Lists the booking codes for an order, activity, origin and group through statement 319.
        /// The result table is named "BOOKINGCODE", the same name GetBookingCodeDetails uses.
        /// </summary>
        public Wrench_Shared.CEnumerator.ReturnCode GetBookingCode(int iOrderId, int iActivityId, int iOriginId, int iGroupCode, ref System.Data.DataSet oDsBookingCodeLink)
        {
            Wrench_Utilities.CDiagnostics loDiagnostics = new Wrench_Utilities.CDiagnostics(ref moBaton);
            Wrench_Utilities.CDBManager loDBManager = null;
            Wrench_Shared.CEnumerator.ReturnCode loReturnCode = Wrench_Shared.CEnumerator.ReturnCode.Undefined;
            System.Collections.Generic.List<string> loMessagePlaceholder = null;
            System.Collections.Generic.List<string> loParameters = null;
            System.Collections.Generic.List<string> loSQLs = null;

            try
            {
                loDiagnostics.WrenchDiagnosis(Wrench_Shared.CEnumerator.DiagnosisTrigger.MethodEntry);
                loDBManager = new Wrench_Utilities.CDBManager(ref moBaton);

                // All four ids must be 1 or more; a single zero, such as iGroupCode = 0, sends the
                // call to the catch with an Undefined result.
                if (iOrderId < 1 || iActivityId < 1 || iOriginId < 1 || iGroupCode < 1)
                {
                    throw new Wrench_Shared.NucleusException(Wrench_MessageBank.CMsgManager.GetMessage(Wrench_Shared.CEnumerator.Modules.Tasks, 2, null));
                }

                loParameters = new System.Collections.Generic.List<string>();
                loSQLs = new System.Collections.Generic.List<string>();
                // The four values go to GetSQL in this fixed order: order, activity, origin,
                // group.
                loParameters.Add(iOrderId.ToString());
                loParameters.Add(iActivityId.ToString());
                loParameters.Add(iOriginId.ToString());
                loParameters.Add(iGroupCode.ToString());
                loSQLs.Add(Wrench_SQLBank.CSQLManager.GetSQL(Wrench_Shared.CEnumerator.Modules.Tasks, 319, loParameters));

                oDsBookingCodeLink = loDBManager.GetData(loSQLs);
                if (oDsBookingCodeLink != null && oDsBookingCodeLink.Tables.Count > 0)
                {
                    oDsBookingCodeLink.Tables[0].TableName = "BOOKINGCODE";
                }

                loReturnCode = Wrench_Shared.CEnumerator.ReturnCode.Completed;
            }
            catch (System.Exception loEx)
            {
                loMessagePlaceholder = new System.Collections.Generic.List<string>();
                loMessagePlaceholder.Add(loEx.Message);
                moBaton.Messages.Add(Wrench_MessageBank.CMsgManager.GetMessage(Wrench_Shared.CEnumerator.Modules.Tasks, 1, loMessagePlaceholder), "");
            }
            finally
            {
                loDiagnostics.WrenchDiagnosis(Wrench_Shared.CEnumerator.DiagnosisTrigger.MethodExit);
                loDiagnostics = null;
                loDBManager = null;
                loMessagePlaceholder = null;
                loParameters = null;
                loSQLs = null;
            }

            return loReturnCode;
        }

        /// <summary>
        /// Checks the chosen booking code against the codes open to the order, activity, discipline
        /// origin and group. Each failed rule adds its own message to moBaton.Messages rather than
        /// stopping, so several messages can come back from one call. The result is Completed only
        /// when no rule failed; otherwise it is Failure, including when an exception is caught.
        /// </summary>
        public Wrench_Shared.CEnumerator.ReturnCode IsBookingCodeValid(int iOrderId, int iActvityID, string sDiscipline, int iGroupCode, int iBookingCodeId)
        {
            Wrench_Utilities.CDiagnostics loDiagnostics = new Wrench_Utilities.CDiagnostics(ref moBaton);
            Wrench_Utilities.CDBManager loDBManager = null;
            // Failure, as every caller compares it (CProjects.ValidateManageRoleActualDuration/.ValidateManageResourceActualDuration, CWorkBreakdownStructure.ValidateManageRoleActualDuration/.ValidateManageResourceActualDuration, CTimeSheet.ValidateTimeSheet): Undefined went on unrefused.
            Wrench_Shared.CEnumerator.ReturnCode loReturnCode = Wrench_Shared.CEnumerator.ReturnCode.Failure;
            // Starts at -1 so the parameter list still has a value when the discipline lookup
            // finds nothing.
            int oOriginId = -1;
            System.Collections.Generic.List<string> loMessagePlaceholder = null;
            System.Collections.Generic.List<string> loParameters = null;
            System.Data.DataSet loDsInParm = null;
            bool blnValid = true;
            string sSQL = string.Empty;
            System.Data.DataSet oDsBookingCode = null;

            try
            {
                loDiagnostics.WrenchDiagnosis(Wrench_Shared.CEnumerator.DiagnosisTrigger.MethodEntry);
                loDBManager = new Wrench_Utilities.CDBManager(ref moBaton);

                // Without all three ids and a non-empty discipline, no lookup runs. Then only the
                // booking code itself is judged: a positive id gets 169, zero passes, and a
                // negative one is caught by the check after this block.
                if ((iOrderId > 0
                    && iActvityID > 0
                    && iGroupCode > 0
                    && sDiscipline != null && sDiscipline.Length > 0))
                {
                    oOriginId = -1;
                    loDsInParm = new System.Data.DataSet();
                    // The discipline text is sent as a Char parameter named DISPLN_CODE. This
                    // parameter set filters DISCIPLINE_MSTR when GetFieldValue reads ORIGIN_ID.
                    Wrench_SQLBank.CSQLManager.MakeParm(ref loDsInParm, "DISPLN_CODE", Wrench_Shared.CEnumerator.DBManager.DataTypes.Char, sDiscipline);
                    // If the discipline lookup fails, the method records message 88 and carries
                    // on. The query below then runs with whatever origin id the lookup left, which
                    // may still be -1, so further messages can be added on top of 88.
                    // GetFieldValue answers Failure for no row (as this class's own callers of it compare), never Undefined.
                    if (loDBManager.GetFieldValue("DISCIPLINE_MSTR", "ORIGIN_ID", ref oOriginId, loDsInParm) == Wrench_Shared.CEnumerator.ReturnCode.Failure)
                    {
                        moBaton.Messages.Add(Wrench_MessageBank.CMsgManager.GetMessage(Wrench_Shared.CEnumerator.Modules.Booking, 88, null));
                        blnValid = false;
                    }

                    // Same order as GetBookingCode uses for statement 319, but with the looked-up
                    // origin id in the third place instead of a caller-supplied one.
                    loParameters = new System.Collections.Generic.List<string>();
                    loParameters.Add(iOrderId.ToString());
                    loParameters.Add(iActvityID.ToString());
                    loParameters.Add(oOriginId.ToString());
                    loParameters.Add(iGroupCode.ToString());

                    sSQL = Wrench_SQLBank.CSQLManager.GetSQL(Wrench_Shared.CEnumerator.Modules.Tasks, 320, loParameters);
                    oDsBookingCode = new System.Data.DataSet();
                    // This overload takes one SQL string rather than a list, and its result
                    // replaces the empty DataSet made on the line above.
                    oDsBookingCode = loDBManager.GetData(sSQL);

                    // Codes exist for this combination, so a code must be chosen and must be among
                    // them. Example, with rows for id 7 (STATUS 2) and id 9 (STATUS 1): id 0 gives
                    // 168, id 4 gives 169, id 7 gives 170, and id 9 adds nothing.
                    if (oDsBookingCode != null && oDsBookingCode.Tables.Count > 0 && oDsBookingCode.Tables[0].Rows.Count > 0)
                    {
                        //Booking Code is required
                        if (iBookingCodeId < 1)
                        {
                            // 168 means a code is missing, so the list check below is skipped
                            // through the else.
                            moBaton.Messages.Add(Wrench_MessageBank.CMsgManager.GetMessage(Wrench_Shared.CEnumerator.Modules.Booking, 168, null));
                            blnValid = false;
                        }
                        //booking code has been seleted but doesn't exist in the drop down.
                        else if (iBookingCodeId > 0 && oDsBookingCode.Tables[0].AsEnumerable().Where(x => x.Field<int>("BOOKING_CODE_ID") == iBookingCodeId).ToList().Count == 0)
                        {
                            // Field<int> throws on a DBNull value, so a null BOOKING_CODE_ID in
                            // any row ends in the catch with a Failure result instead of a
                            // message.
                            moBaton.Messages.Add(Wrench_MessageBank.CMsgManager.GetMessage(Wrench_Shared.CEnumerator.Modules.Booking, 169, null));
                            blnValid = false;
                        }

                        //booking code has been seleted but is not active.
                        if (oDsBookingCode.Tables[0].AsEnumerable().Where(x => x.Field<int>("BOOKING_CODE_ID") == iBookingCodeId && x.Field<int>("STATUS") == 2).ToList().Count > 0)
                        {
                            // This check is not tied to the else chain; it can only match a row
                            // whose id equals iBookingCodeId, so it adds nothing when no code was
                            // chosen.
                            moBaton.Messages.Add(Wrench_MessageBank.CMsgManager.GetMessage(Wrench_Shared.CEnumerator.Modules.Booking, 170, null));
                            blnValid = false;
                        }
                    }
                    else if (iBookingCodeId > 0)
                    {
                        // No codes are open for this combination, so any positive code chosen is
                        // treated as not in the list, while zero passes.
                        moBaton.Messages.Add(Wrench_MessageBank.CMsgManager.GetMessage(Wrench_Shared.CEnumerator.Modules.Booking, 169, null));
                        blnValid = false;
                    }
                }
                else if (iBookingCodeId > 0)
                {
                    // Same message as when the lookup returns no rows, so the caller cannot tell
                    // bad inputs from an empty code list by the message alone.
                    moBaton.Messages.Add(Wrench_MessageBank.CMsgManager.GetMessage(Wrench_Shared.CEnumerator.Modules.Booking, 169, null));
                    blnValid = false;
                }

                // Every negative id except int.MinValue fails here whatever branch ran above. For
                // example, -5 with rows present collects 168 and then 169, while int.MinValue with
                // no rows adds nothing and can return Completed.
                if (iBookingCodeId < 0 && iBookingCodeId != int.MinValue)
                {
                    // Skips adding 169 when moBaton.Messages already holds the same text from an
                    // earlier step that shares the baton.
                    if (!moBaton.Messages.Contains(Wrench_MessageBank.CMsgManager.GetMessage(Wrench_Shared.CEnumerator.Modules.Booking, 169, null)))
                    {
                        moBaton.Messages.Add(Wrench_MessageBank.CMsgManager.GetMessage(Wrench_Shared.CEnumerator.Modules.Booking, 169, null));
                    }

                    blnValid = false;
                }

                // blnValid is only ever cleared, never set back, so one failed rule is enough to
                // make the result Failure.
                if (blnValid)
                {
                    loReturnCode = Wrench_Shared.CEnumerator.ReturnCode.Completed;
                }
                else
                {
                    loReturnCode = Wrench_Shared.CEnumerator.ReturnCode.Failure;
                }
            }
            catch (System.Exception loEx)
            {
                // An exception leaves loReturnCode at its starting Failure, so callers that
                // compare against Failure still reject the code.
                loMessagePlaceholder = new System.Collections.Generic.List<string>();
                loMessagePlaceholder.Add(loEx.Message);
                moBaton.Messages.Add(Wrench_MessageBank.CMsgManager.GetMessage(Wrench_Shared.CEnumerator.Modules.Tasks, 1, loMessagePlaceholder), "");
            }
            finally
            {
                loDiagnostics.WrenchDiagnosis(Wrench_Shared.CEnumerator.DiagnosisTrigger.MethodExit);
                loDiagnostics = null;
                loDBManager = null;
                loMessagePlaceholder = null;
                loParameters = null;
                loDsInParm = null;
                oDsBookingCode = null;
            }

            return loReturnCode;
        }

        /// <summary>
        /// Returns a DataSet of four empty, named input tables with typed columns. Callers fill it
        /// before passing it on. There is no catch, so an exception from CTools reaches the caller
        /// after the exit diagnosis is logged.
        /// </summary>
        public System.Data.DataSet GetSchemaManageTimeSheetLockExceptions()
        {
            Wrench_Utilities.CDiagnostics loDiagnostics = new Wrench_Utilities.CDiagnostics(ref moBaton);
            System.Data.DataSet ods = new System.Data.DataSet();
            System.Data.DataTable odt = null;

            try
            {
                loDiagnostics.WrenchDiagnosis(Wrench_Shared.CEnumerator.DiagnosisTrigger.MethodEntry);
                Wrench_Utilities.CTools loCTools = new Wrench_Utilities.CTools(ref moBaton);

                // odt is replaced with a new DataTable before each block, so every table added to
                // ods is a separate instance.
                odt = new System.Data.DataTable();
                odt.TableName = "INPUT_MAIN";
                loCTools.AddInputDataColumn(ref odt, "PROCESS_ID", Wrench_Shared.CEnumerator.DBManager.DataTypes.Int);
                loCTools.AddInputDataColumn(ref odt, "ORDER_ID", Wrench_Shared.CEnumerator.DBManager.DataTypes.Int);
                ods.Tables.Add(odt);

                odt = new System.Data.DataTable();
                odt.TableName = "ADD_TIMELOG_LOCK_EXCEPTIONS";
                loCTools.AddInputDataColumn(ref odt, "PROCESS_ID", Wrench_Shared.CEnumerator.DBManager.DataTypes.Int);
                loCTools.AddInputDataColumn(ref odt, "USER_ID", Wrench_Shared.CEnumerator.DBManager.DataTypes.Int);
                loCTools.AddInputDataColumn(ref odt, "DATE_FROM", Wrench_Shared.CEnumerator.DBManager.DataTypes.Date);
                loCTools.AddInputDataColumn(ref odt, "DATE_TO", Wrench_Shared.CEnumerator.DBManager.DataTypes.Date);
                // The trailing true on some columns is a CTools option; here VALIDITY_DATE is the
                // only column in this table that has it.
                loCTools.AddInputDataColumn(ref odt, "VALIDITY_DATE", Wrench_Shared.CEnumerator.DBManager.DataTypes.Date, true);
                ods.Tables.Add(odt);

                odt = new System.Data.DataTable();
                odt.TableName = "UPDATE_TIMELOG_LOCK_EXCEPTIONS";
                loCTools.AddInputDataColumn(ref odt, "PROCESS_ID", Wrench_Shared.CEnumerator.DBManager.DataTypes.Int);
                loCTools.AddInputDataColumn(ref odt, "EXCEPTION_ID", Wrench_Shared.CEnumerator.DBManager.DataTypes.Int);
                loCTools.AddInputDataColumn(ref odt, "USER_ID", Wrench_Shared.CEnumerator.DBManager.DataTypes.Int, true);
                loCTools.AddInputDataColumn(ref odt, "DATE_FROM", Wrench_Shared.CEnumerator.DBManager.DataTypes.Date, true);
                loCTools.AddInputDataColumn(ref odt, "DATE_TO", Wrench_Shared.CEnumerator.DBManager.DataTypes.Date, true);
                loCTools.AddInputDataColumn(ref odt, "VALIDITY_DATE", Wrench_Shared.CEnumerator.DBManager.DataTypes.Date, true);
                loCTools.AddInputDataColumn(ref odt, "IS_ACTIVE", Wrench_Shared.CEnumerator.DBManager.DataTypes.Int, true);
                ods.Tables.Add(odt);

                odt = new System.Data.DataTable();
                odt.TableName = "REMOVE_TIMELOG_LOCK_EXCEPTIONS";
                // Both columns of the remove table carry the extra true flag, unlike the matching
                // columns in the other tables.
                loCTools.AddInputDataColumn(ref odt, "PROCESS_ID", Wrench_Shared.CEnumerator.DBManager.DataTypes.Int, true);
                loCTools.AddInputDataColumn(ref odt, "EXCEPTION_ID", Wrench_Shared.CEnumerator.DBManager.DataTypes.Int, true);
                ods.Tables.Add(odt);

                // The key is set after the table is added and applies only to INPUT_MAIN, so
                // adding two rows there with the same PROCESS_ID throws a ConstraintException,
                // while the other three tables accept duplicates.
                ods.Tables["INPUT_MAIN"].PrimaryKey = new System.Data.DataColumn[] { ods.Tables["INPUT_MAIN"].Columns["PROCESS_ID"] };
            }
            finally
            {
                // Runs even when a column add throws, so entry and exit diagnosis always come in
                // pairs.
                loDiagnostics.WrenchDiagnosis(Wrench_Shared.CEnumerator.DiagnosisTrigger.MethodExit);
                loDiagnostics = null;
                odt = null;
            }

            return ods;
        }
    }
}
