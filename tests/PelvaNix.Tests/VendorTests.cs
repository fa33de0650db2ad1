/*
 * Runs xUnit tests that drive CVendorManagement, and a few CProjects and CMaster calls, against
 * the database behind a session that TestSession.Open starts. Each test logs in with
 * CAccessControl.ManageLogin on a CBaton and builds the vendor class on that same baton, so
 * refusals leave their messages there. Fixture rows go straight into tables through Scalar or
 * Query, and results are checked both through the classes' read methods and through direct SQL.
 * Steps inside a test depend on one another: later calls rely on the rows, statuses, codes and
 * rights that earlier calls left behind.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Wrench_DataContract.Utilities;
using Wrench_DataContract.VendorManagement;
using Wrench_Shared;
using Xunit;
using static PelvaNix.Tests.TestSession;
using ReturnCode = Wrench_Shared.CEnumerator.ReturnCode;

namespace PelvaNix.Tests
{
    /// <summary>Vendor registration and prequalification: CVendorManagement behind the licence check, on a session from TestSession.Open.</summary>
    public class VendorTests
    {
        /// <summary>
        /// Joins the text of every message on the baton with " | ". It serves as the failure text
        /// of Assert.True, so a failed call shows what the class reported, and as the haystack for
        /// Assert.Contains when a refusal's wording is checked. Messages from earlier calls stay in
        /// the list, which is why the tests clear it before a refusal they check.
        /// </summary>
        private static string Said(CBaton oBaton)
        {
            // With no messages this gives an empty string, so an Assert.Contains on it fails
            // rather than passing by accident.
            return string.Join(" | ", oBaton.Messages.Select(m => m.Message));
        }

        /// <summary>
        /// A vendor asks for a one-time code (the registration is made with it) and sets a password with it; a
        /// second registration is made directly. Both are filed under a register index, updated and read back in the
        /// registration list; the first is submitted and rejected, the second submitted and certified as a vendor. Certifying the rejected
        /// one and the same e-mail id twice are refused.
        /// </summary>
        [Fact]
        public void VendorsRegisterWithACodeAreFiledUpdatedSubmittedRejectedOrCertifiedAndAnEmailIdTwiceIsRefused()
        {
            // The number given to Open is also the floor for the ids this test inserts below:
            // greatest(..., 35000) in the INSERT statements.
            string sToken = Open(35000);
            CBaton oBaton = new CBaton();
            bool bIdle = false;
            // The login runs on the same baton, passed by ref, before CVendorManagement is created
            // over it. bIdle has to be a variable because ManageLogin takes it by ref.
            Assert.Equal(ReturnCode.Success, new CAccessControl(ref oBaton).ManageLogin(sToken, ref bIdle));
            CVendorManagement oVendor = new CVendorManagement(ref oBaton);

            // Each vendor asks for a code (the registration is made with it) and sets its password with the code.
            int[] aiRegistrations = new int[2];
            string[] asMails = new string[2];
            for (int i = 0; i < 2; i++)
            {
                // The "N" format gives 32 hex digits with no hyphens. The first ten make a fresh
                // local part on each run, so the "already registered" refusal checked at the end
                // of this test cannot be set off by a previous run.
                asMails[i] = Guid.NewGuid().ToString("N").Substring(0, 10) + "@vendor.test";
                // After this call a registration row exists for the e-mail id. The next line finds
                // it by REG_EMAIL_ID, because the call itself only returns a ReturnCode.
                Assert.True(oVendor.GenerateVendorRegistrationOTP(new WrenchOTP { AUTHENTICATION_ID = asMails[i], AUTHENTICATION_TYPE = 1 }) == ReturnCode.Success, Said(oBaton));
                aiRegistrations[i] = Convert.ToInt32(Scalar("SELECT VENDOR_REGISTRATION_ID FROM VENDOR_REGISTRATION WHERE REG_EMAIL_ID = {0}", asMails[i]));
                // The code is read straight from WRENCH_OTP. ORDER BY OTP_ID DESC LIMIT 1 takes
                // the newest row, so if the id has been given several codes, the latest one is
                // used.
                string sOTP = Scalar("SELECT OTP FROM WRENCH_OTP WHERE AUTHENTICATION_ID = {0} ORDER BY OTP_ID DESC LIMIT 1", asMails[i]).ToString();
                // The password is set with the code just read, so this step must follow the code
                // request for the same e-mail id.
                Assert.True(oVendor.CreateVendorRegistrationPassword(new OTPAuthentication { AUTHENTICATION_ID = asMails[i], OTP = sOTP, PASSWORD = "Vendor@123" }) == ReturnCode.Success, Said(oBaton));
            }
            // The first registration is later rejected and the second certified. Both share the
            // register index created below.
            int iFirst = aiRegistrations[0], iSecond = aiRegistrations[1];

            // Each code request frames the vendor registration mail (operation 100, its seeded default text) and saves it,
            // on a background task, in the mail box for the vendor's e-mail id.
            foreach (string sMail in asMails)
            {
                object oSubject = null;
                // The mail is written on a background task, so the query is polled up to 40 times.
                // The Sleep sits in the loop's iterator, so it runs after every try, including the
                // one that finds the row. That gives at most 40 × 250 ms = 10 s of waiting.
                for (int iTry = 0; iTry < 40 && oSubject == null; iTry++, System.Threading.Thread.Sleep(250))
                    oSubject = Scalar("SELECT B.SUBJECT FROM MAIL_BOX B JOIN MAIL_RECIPIENTS_EXTERNAL R ON R.MAIL_ID = B.MAIL_ID WHERE R.EXTERNAL_EMAIL_ID = {0} AND B.OPERATION_ID = 100 AND B.OBJECT_ID = {1}", sMail, aiRegistrations[Array.IndexOf(asMails, sMail)].ToString());
                // If no mail turned up within the tries, oSubject is still null and this assertion
                // fails.
                Assert.Equal("Vendor registration", oSubject);
            }

            // The register index the registrations are filed under, on a vendor registration template (category 5).
            int iTemplate = Convert.ToInt32(Scalar("INSERT INTO TEMPLATE_HEADER (TEMPLATE_ID, TEMPLATE_NAME, TEMPLATE_CATEGORY_ID) SELECT greatest(coalesce(max(TEMPLATE_ID), 0) + 1, 35000), {0}, 5 FROM TEMPLATE_HEADER RETURNING TEMPLATE_ID", Unique("Vendor form")));
            // Operation 1 creates the index here, whereas operation 2 below edits it. The register
            // name is later used to look the row up, so it has to be distinct from other rows.
            VendorRegisterIndex oIndex = new VendorRegisterIndex { OPERATION_ID = 1, REGISTER_NAME = Unique("Civil contractors"), TEMPLATE_ID = iTemplate, REMARKS = "Civil" };
            Assert.True(oVendor.ManageVendorRegisterIndex(oIndex) == ReturnCode.Success, Said(oBaton));
            // The index id is not written back here, so it is read by its unique register name.
            int iIndex = Convert.ToInt32(Scalar("SELECT VENDOR_REGISTER_INDEX_ID FROM VENDOR_REGISTER_INDEX WHERE REGISTER_NAME = {0}", oIndex.REGISTER_NAME));
            // Edited under its own name (operation 2), the index is not taken for another of that name.
            Assert.True(oVendor.ManageVendorRegisterIndex(new VendorRegisterIndex { OPERATION_ID = 2, VENDOR_REGISTER_INDEX_ID = iIndex, REGISTER_NAME = oIndex.REGISTER_NAME, TEMPLATE_ID = iTemplate, REMARKS = "Civil works" }) == ReturnCode.Success, Said(oBaton));
            // The id is passed as text, like every Scalar argument in these tests, and cast with
            // ::int in the SQL.
            Assert.Equal("Civil works", Scalar("SELECT REMARKS FROM VENDOR_REGISTER_INDEX WHERE VENDOR_REGISTER_INDEX_ID = {0}::int", iIndex.ToString()));

            // Each registration is given its own name, but both go under the same index.
            foreach ((int iId, string sName) in new[] { (iFirst, Unique("Alpha Builders")), (iSecond, Unique("Beta Steel")) })
            {
                // Only the header is sent: it files the registration under the index and sets the
                // city that the list check below expects.
                VendorRegistration oUpdate = new VendorRegistration { vendorRegistrationHeader = new VendorRegistrationHeader { VENDOR_REGISTRATION_ID = iId, VENDOR_REGISTER_INDEX_ID = iIndex, ORGANISATION_NAME = sName, CITY = "Pune", EMAIL = "office@vendor.test" } };
                Assert.True(oVendor.UpdateVendorRegistration(oUpdate) == ReturnCode.Success, Said(oBaton));
            }
            DataResponse oList = oVendor.GetVendorRegistrationList(new DataRequest { Token = sToken });
            // The null-conditional guard fails here with the baton's messages when the response or
            // its DataList is null, instead of throwing further down.
            Assert.True(oList?.DataList != null, Said(oBaton));
            // The list can hold registrations from other tests and runs in the same database, so
            // only the two rows with this test's ids are kept.
            List<List<BaseDataType>> oMine = oList.DataList["VENDOR_REGISTRATION_LIST"].Where(r => new[] { iFirst, iSecond }.Contains(Convert.ToInt32(Field(r, "VENDOR_REGISTRATION_ID")))).ToList();
            Assert.Equal(2, oMine.Count);
            // Both rows must carry the city written by the updates above.
            Assert.All(oMine, r => Assert.Equal("Pune", Field(r, "CITY").ToString()));

            // A file the vendor uploaded is attached to the first registration (operation 8 adds, as the class has it).
            int iFile = Convert.ToInt32(Scalar("INSERT INTO FILE_INDEX (FILE_ID, FILE_SIZE_B) SELECT greatest(coalesce(max(FILE_ID), 0) + 1, 35000), 2048 FROM FILE_INDEX RETURNING FILE_ID"));
            // The attachment names the registration by its id and carries the vendor's e-mail id
            // in vendorAuthentication.
            VendorRegistration oAttach = new VendorRegistration { vendorAuthentication = new GuestAuthentication { AUTHENTICATION_ID = asMails[0] }, vendorRegistrationHeader = new VendorRegistrationHeader { VENDOR_REGISTRATION_ID = iFirst },
                vendorRegistrationAttachement = new List<VendorRegistrationAttachement> { new VendorRegistrationAttachement { OPERATION_ID = 8, FILE_ID = iFile, ATTACHMENT_DESC = "Trade licence" } } };
            Assert.True(oVendor.ManageVendorRegistrationAttachment(oAttach) == ReturnCode.Success, Said(oBaton));
            // The attachment row is found by registration and file id, and must keep the
            // description it was given.
            Assert.Equal("Trade licence", Scalar("SELECT ATTACHMENT_DESC FROM VENDOR_REGISTRATION_ATTACHMENT WHERE VENDOR_REGISTRATION_ID = {0}::int AND FILE_ID = {1}::int", iFirst.ToString(), iFile.ToString()));
            // An uploaded file given by its path (FILE_URL) is stored first (CDocument.ManageFile), then attached under its name.
            string sUpload = System.IO.Path.Combine(System.IO.Path.GetTempPath(), Unique("licence").Replace(' ', '-') + ".txt");
            System.IO.File.WriteAllText(sUpload, "licence copy");
            oAttach.vendorRegistrationAttachement = new List<VendorRegistrationAttachement> { new VendorRegistrationAttachement { OPERATION_ID = 8, FILE_URL = sUpload, FILE_NAME = "licence.txt", ATTACHMENT_DESC = "Licence copy" } };
            Assert.True(oVendor.ManageVendorRegistrationAttachment(oAttach) == ReturnCode.Success, Said(oBaton));
            // The stored original name is the FILE_NAME sent ("licence.txt"), not the name of the
            // temp file the content came from.
            Assert.Equal("licence.txt", Scalar("SELECT F.ORIGINAL_F_NAME FROM VENDOR_REGISTRATION_ATTACHMENT A JOIN FILE_INDEX F ON F.FILE_ID = A.FILE_ID WHERE A.VENDOR_REGISTRATION_ID = {0}::int AND A.ATTACHMENT_DESC = 'Licence copy'", iFirst.ToString()));

            // Only a submitted registration is rejected or certified in this test, so each submit
            // comes first.
            Assert.True(oVendor.SubmitVendorRegistration(new VendorRegistration { vendorRegistrationHeader = new VendorRegistrationHeader { VENDOR_REGISTRATION_ID = iFirst } }) == ReturnCode.Success, Said(oBaton));
            // The rejection carries its reason in the header's REMARKS.
            Assert.True(oVendor.RejectVendorRegistration(new RejectVendorRegistration { vendorRegistrationHeader = new VendorRegistrationHeader { VENDOR_REGISTRATION_ID = iFirst, REMARKS = "No licence copy" } }) == ReturnCode.Success, Said(oBaton));
            // The rejection frames the vendor registration mail's reject case (operation 100, sub-operation 5) for the vendor's e-mail id.
            object oRejected = null;
            // This polls the same way as the mail wait above. LIKE with the e-mail id plus "%"
            // matches any recipient id that starts with the vendor's e-mail id.
            for (int iTry = 0; iTry < 40 && oRejected == null; iTry++, System.Threading.Thread.Sleep(250))
                oRejected = Scalar("SELECT B.SUBJECT FROM MAIL_BOX B JOIN MAIL_RECIPIENTS_EXTERNAL R ON R.MAIL_ID = B.MAIL_ID WHERE R.EXTERNAL_EMAIL_ID LIKE {0} AND B.OPERATION_ID = 100 AND B.SUB_OPERATION_ID = 5 AND B.OBJECT_ID = {1}", asMails[0] + "%", iFirst.ToString());
            Assert.Equal("Vendor registration rejected", oRejected);
            // A submitted registration is certified; the rejected one is not.
            Assert.True(oVendor.SubmitVendorRegistration(new VendorRegistration { vendorRegistrationHeader = new VendorRegistrationHeader { VENDOR_REGISTRATION_ID = iSecond } }) == ReturnCode.Success, Said(oBaton));
            // Only the second registration is certified; the first stays rejected.
            Assert.True(oVendor.CertifyVendorRegistration(new CertifyVendorRegistration { vendorRegistrationHeader = new VendorRegistrationHeader { VENDOR_REGISTRATION_ID = iSecond } }) == ReturnCode.Success, Said(oBaton));
            // Messages are cleared so that the Contains check below can only match what this
            // refusal reports.
            oBaton.Messages.Clear();
            Assert.NotEqual(ReturnCode.Success, oVendor.CertifyVendorRegistration(new CertifyVendorRegistration { vendorRegistrationHeader = new VendorRegistrationHeader { VENDOR_REGISTRATION_ID = iFirst } }));
            Assert.Contains("can be certified", Said(oBaton));
            // Certification writes a VENDOR_ID onto the registration row, and the next checks
            // follow that id.
            int iVendorId = Convert.ToInt32(Scalar("SELECT VENDOR_ID FROM VENDOR_REGISTRATION WHERE VENDOR_REGISTRATION_ID = {0}::int", iSecond.ToString()));
            // The vendor's e-mail id becomes a guest authentication for the new vendor, keyed by
            // its id and the VENDOR object type.
            Assert.Equal(asMails[1], Scalar("SELECT AUTHENTICATION_ID FROM GUEST_USER_AUTHENTICATION WHERE OBJECT_ID = {0}::int AND OBJECT_TYPE = {1}::int", iVendorId.ToString(), ((int)CEnumerator.Objects.VENDOR).ToString()));

            DataResponse oVendors = oVendor.GetVendorList(Request(sToken));
            Assert.True(oVendors?.DataList != null, Said(oBaton));
            // The new vendor must be among the rows of VENDOR_LIST.
            Assert.Contains(oVendors.DataList["VENDOR_LIST"], r => Convert.ToInt32(Field(r, "VENDOR_ID")) == iVendorId);

            oBaton.Messages.Clear();
            // A second registration with the first e-mail id is refused, even though that
            // registration was rejected.
            Assert.NotEqual(ReturnCode.Success, oVendor.CreateVendorRegistration(new VendorRegistration { vendorAuthentication = new GuestAuthentication { AUTHENTICATION_ID = asMails[0] } }));
            Assert.Contains("already registered", Said(oBaton));
        }

        /// <summary>
        /// Each of two registrations answers the properties of its register index's template (with a pick-list
        /// value) through UpdateVendorRegistration; the answers are read back through GetVendorRegistrationDetails, a
        /// second update replaces them, and a property the template lacks or an empty mandatory answer is refused. The second,
        /// certified, makes a vendor linked to the specialisation and location it picked (read back by GetOriginDetails); the first,
        /// with a specialisation the master lacks, is refused.
        /// </summary>
        [Fact]
        public void RegistrationsAnswerTheirTemplateAndAPropertyTheTemplateLacksIsRefused()
        {
            // This test uses its own id floor, 64000, for the template it inserts.
            string sToken = Open(64000);
            CBaton oBaton = new CBaton();
            bool bIdle = false;
            Assert.Equal(ReturnCode.Success, new CAccessControl(ref oBaton).ManageLogin(sToken, ref bIdle));
            CVendorManagement oVendor = new CVendorManagement(ref oBaton);
            int iTemplate = Convert.ToInt32(Scalar("INSERT INTO TEMPLATE_HEADER (TEMPLATE_ID, TEMPLATE_NAME, TEMPLATE_CATEGORY_ID) SELECT greatest(coalesce(max(TEMPLATE_ID), 0) + 1, 64000), {0}, 5 FROM TEMPLATE_HEADER RETURNING TEMPLATE_ID", Unique("Vendor form")));
            // The template gets three properties: 1 'Turnover' is mandatory (IS_MANDATORY 1),
            // while 2 'Trade' and 3 'Region' are optional. The property ids are what the answers
            // below refer to.
            Scalar("INSERT INTO TEMPLATE_PROPERTIES (TEMPLATE_ID, TEMPLATE_PROPERTY_ID, TEMPLATE_PROPERTY_NAME, TEMPLATE_PROPERTY_TYPE, IS_MANDATORY, SL_NO) VALUES ({0}::int, 1, 'Turnover', 10, 1, 1), ({0}::int, 2, 'Trade', 9, 0, 2), ({0}::int, 3, 'Region', 5, 0, 3) RETURNING TEMPLATE_ID", iTemplate.ToString());
            // The ids 81080 and 81081 are fixed, so ON CONFLICT DO NOTHING keeps a rerun from
            // failing when the rows already exist.
            Query("INSERT INTO SPECIALISATION_MASTER (SPECIALISATION_ID, SPECIALISATION_NAME) VALUES (81080, 'Steel') ON CONFLICT DO NOTHING RETURNING SPECIALISATION_ID");
            Query("INSERT INTO LOCATION_MASTER (LOCATION_ID) VALUES (81081) ON CONFLICT DO NOTHING RETURNING LOCATION_ID");
            VendorRegisterIndex oIndex = new VendorRegisterIndex { OPERATION_ID = 1, REGISTER_NAME = Unique("Suppliers"), TEMPLATE_ID = iTemplate };
            Assert.True(oVendor.ManageVendorRegisterIndex(oIndex) == ReturnCode.Success, Said(oBaton));
            // The index id is read back by its unique name, as in the first test.
            int iIndex = Convert.ToInt32(Scalar("SELECT VENDOR_REGISTER_INDEX_ID FROM VENDOR_REGISTER_INDEX WHERE REGISTER_NAME = {0}", oIndex.REGISTER_NAME));

            // This builds a full answer set for one registration. Only the turnover value varies.
            // Trade picks specialisation 81080 and Region picks location 81081 through their
            // pick-list entries. It captures iIndex, so it must be defined after the index exists.
            VendorRegistration Answers(int iId, string sMail, string sTurnover) => new VendorRegistration
            {
                vendorAuthentication = new GuestAuthentication { AUTHENTICATION_ID = sMail },
                vendorRegistrationHeader = new VendorRegistrationHeader { VENDOR_REGISTRATION_ID = iId, VENDOR_REGISTER_INDEX_ID = iIndex, ORGANISATION_NAME = sMail },
                vendorRegistrationTemplateProperty = new List<VendorRegistrationTemplateProperty> {
                    new VendorRegistrationTemplateProperty { PROPERTY_ID = 1, PROPERTY_VALUE = sTurnover },
                    new VendorRegistrationTemplateProperty { PROPERTY_ID = 2, PROPERTY_VALUE = "Steel", vendorRegistrationTemplatePropertyLov = new List<VendorRegistrationTemplatePropertyLov> {
                        new VendorRegistrationTemplatePropertyLov { PROPERTY_ID = 2, LOV_ID = 81080, LOV_VALUE = "Steel" } } },
                    new VendorRegistrationTemplateProperty { PROPERTY_ID = 3, PROPERTY_VALUE = "North", vendorRegistrationTemplatePropertyLov = new List<VendorRegistrationTemplatePropertyLov> {
                        new VendorRegistrationTemplatePropertyLov { PROPERTY_ID = 3, LOV_ID = 81081, LOV_VALUE = "North" } } } }
            };
            // This reads a registration's details by its id. The id is passed as a long in the
            // request's properties.
            DataResponse Read(int iId) => oVendor.GetVendorRegistrationDetails(new DataRequest { Token = sToken, objectProperties = new List<ObjectProperty> {
                new ObjectProperty { PROPERTY = "VENDOR_REGISTRATION_ID", PROPERTY_VALUE = (long)iId } } });

            int[] aiRegistrations = new int[2];
            string[] asMails = new string[2];
            for (int i = 0; i < 2; i++)
            {
                asMails[i] = Guid.NewGuid().ToString("N").Substring(0, 10) + "@vendor.test";
                Assert.True(oVendor.GenerateVendorRegistrationOTP(new WrenchOTP { AUTHENTICATION_ID = asMails[i], AUTHENTICATION_TYPE = 1 }) == ReturnCode.Success, Said(oBaton));
                aiRegistrations[i] = Convert.ToInt32(Scalar("SELECT VENDOR_REGISTRATION_ID FROM VENDOR_REGISTRATION WHERE REG_EMAIL_ID = {0}", asMails[i]));
                // "10" + i gives a turnover of "100" for the first registration and "101" for the
                // second.
                Assert.True(oVendor.UpdateVendorRegistration(Answers(aiRegistrations[i], asMails[i], "10" + i)) == ReturnCode.Success, Said(oBaton));
            }
            // A second update replaces the first registration's answers.
            Assert.True(oVendor.UpdateVendorRegistration(Answers(aiRegistrations[0], asMails[0], "500")) == ReturnCode.Success, Said(oBaton));
            for (int i = 0; i < 2; i++)
            {
                DataResponse oDetails = Read(aiRegistrations[i]);
                Assert.True(oDetails?.DataList != null && oDetails.DataList.ContainsKey("VENDOR_REGISRATION_TEMPLATE_PROPERTIES"), Said(oBaton));
                // Rows are sorted by PROPERTY_ID so their values line up with properties 1, 2 and
                // 3. For i = 0 the expected values are "500", "Steel", "North"; for i = 1 they are
                // "101", "Steel", "North".
                Assert.Equal(new[] { i == 0 ? "500" : "101", "Steel", "North" }, oDetails.DataList["VENDOR_REGISRATION_TEMPLATE_PROPERTIES"].OrderBy(r => Convert.ToInt32(Field(r, "PROPERTY_ID"))).Select(r => Field(r, "PROPERTY_VALUE").ToString()));
                // The pick-list rows are compared in the order the read returns them, with no
                // sorting: 81080 first, then 81081.
                Assert.Equal(new[] { 81080, 81081 }, oDetails.DataList["VENDOR_REGISTRATION_TEMPLATE_PROPERTY_LOV"].Select(r => Convert.ToInt32(Field(r, "LOV_ID"))));
                // There is exactly one registration row in the details, and it must be the one
                // asked for.
                Assert.Equal(aiRegistrations[i], Convert.ToInt32(Field(Assert.Single(oDetails.DataList["VENDOR_REGISTRATION_PROPERTIES"]), "VENDOR_REGISTRATION_ID")));
            }

            oBaton.Messages.Clear();
            VendorRegistration oUnknown = Answers(aiRegistrations[1], asMails[1], "1");
            // Index 1 is the Trade answer. Giving it property id 99, which the template does not
            // have, must be refused.
            oUnknown.vendorRegistrationTemplateProperty[1].PROPERTY_ID = 99;
            Assert.NotEqual(ReturnCode.Success, oVendor.UpdateVendorRegistration(oUnknown));
            Assert.Contains("not a property of", Said(oBaton));
            oBaton.Messages.Clear();
            // An empty value for the mandatory Turnover property must be refused.
            Assert.NotEqual(ReturnCode.Success, oVendor.UpdateVendorRegistration(Answers(aiRegistrations[1], asMails[1], "")));
            Assert.Contains("must be answered", Said(oBaton));
            oBaton.Messages.Clear();
            // After both refusals the stored turnover of the second registration is still "101",
            // so a refused update leaves the earlier answers in place.
            Assert.Equal("101", Scalar("SELECT PROPERTY_VALUE FROM VENDOR_REGISTRATION_TEMPLATE_PROPERTIES WHERE VENDOR_REGISTRATION_ID = {0}::int AND PROPERTY_ID = 1", aiRegistrations[1].ToString()));

            // Certified, the second registration's picked specialisation (a Select property) and location (a MultiSelect one) link its vendor;
            // the first may not pick a specialisation the master lacks; one it picked that the master then discontinues is refused by
            // ManageOrigin's check and it gets no vendor.
            VendorRegistration oUnlisted = Answers(aiRegistrations[0], asMails[0], "500");
            // The Trade pick is changed to 81082, which is not yet in the specialisation master.
            oUnlisted.vendorRegistrationTemplateProperty[1].vendorRegistrationTemplatePropertyLov[0].LOV_ID = 81082;
            Assert.NotEqual(ReturnCode.Success, oVendor.UpdateVendorRegistration(oUnlisted));
            Assert.Contains("Choose known specialisations", Said(oBaton));
            oBaton.Messages.Clear();
            // With 81082 added to the master, the same update now passes.
            Query("INSERT INTO SPECIALISATION_MASTER (SPECIALISATION_ID, SPECIALISATION_NAME) VALUES (81082, 'Timber') ON CONFLICT DO NOTHING RETURNING SPECIALISATION_ID");
            Assert.True(oVendor.UpdateVendorRegistration(oUnlisted) == ReturnCode.Success, Said(oBaton));
            // Deleting 81082 afterwards leaves the first registration holding a specialisation the
            // master no longer has, which certification below must refuse.
            Query("DELETE FROM SPECIALISATION_MASTER WHERE SPECIALISATION_ID = 81082 RETURNING SPECIALISATION_ID");
            // Each certification result is stored rather than asserted inside the loop, so both
            // registrations go through password, submit and certify before any result is checked.
            ReturnCode[] aeCertified = new ReturnCode[2];
            for (int i = 0; i < 2; i++)
            {
                VendorRegistrationHeader oHeader = new VendorRegistrationHeader { VENDOR_REGISTRATION_ID = aiRegistrations[i] };
                // The newest code for each e-mail id is read again, and the password is set before
                // the registration is submitted.
                string sOTP = Scalar("SELECT OTP FROM WRENCH_OTP WHERE AUTHENTICATION_ID = {0} ORDER BY OTP_ID DESC LIMIT 1", asMails[i]).ToString();
                Assert.True(oVendor.CreateVendorRegistrationPassword(new OTPAuthentication { AUTHENTICATION_ID = asMails[i], OTP = sOTP, PASSWORD = "Vendor@123" }) == ReturnCode.Success, Said(oBaton));
                Assert.True(oVendor.SubmitVendorRegistration(new VendorRegistration { vendorRegistrationHeader = oHeader }) == ReturnCode.Success, Said(oBaton));
                aeCertified[i] = oVendor.CertifyVendorRegistration(new CertifyVendorRegistration { vendorRegistrationHeader = oHeader });
            }
            Assert.True(aeCertified[1] == ReturnCode.Success, Said(oBaton));
            Assert.NotEqual(ReturnCode.Success, aeCertified[0]);
            Assert.Contains("specialisation linked to the origin has been discontinued", Said(oBaton));
            // The refused certification leaves VENDOR_ID empty, read as DBNull.Value, on the first
            // registration.
            Assert.Equal(DBNull.Value, Scalar("SELECT VENDOR_ID FROM VENDOR_REGISTRATION WHERE VENDOR_REGISTRATION_ID = {0}::int", aiRegistrations[0].ToString()));
            object oVendorId = Scalar("SELECT VENDOR_ID FROM VENDOR_REGISTRATION WHERE VENDOR_REGISTRATION_ID = {0}::int", aiRegistrations[1].ToString());
            // The vendor id serves as the ORIGIN_ID for GetOriginDetails on CMaster.
            DataResponse oOrigin = new GateWay.CMaster().GetOriginDetails(Request(sToken, ("ORIGIN_ID", Convert.ToInt32(oVendorId))));
            // The origin must carry exactly one specialisation link, to 81080, and exactly one
            // location link, to 81081, taken from the certified registration's picks.
            Assert.Equal(81080, Convert.ToInt32(Field(Assert.Single(oOrigin.DataList["ORIGIN_SPECIALISATION_LINK"]), "SPECIALISATION_ID")));
            Assert.Equal(81081, Convert.ToInt32(Field(Assert.Single(oOrigin.DataList["ORIGIN_LOCATION_LINK"]), "LOCATION_ID")));
        }

        /// <summary>
        /// Two prequalifications of a project, on a prequalification template and with two vendors each, are read
        /// back in the project's prequalification list; a prequalification number used twice in the project is refused.
        /// </summary>
        [Fact]
        public void PrequalificationsOfAProjectAreListedAndANumberUsedTwiceIsRefused()
        {
            // This test uses 35010 both as the session number and as the id floor for its project,
            // templates and origins.
            string sToken = Open(35010);
            CBaton oBaton = new CBaton();
            bool bIdle = false;
            Assert.Equal(ReturnCode.Success, new CAccessControl(ref oBaton).ManageLogin(sToken, ref bIdle));
            // ProjectTests helpers create a project under a node, and the order id they return
            // scopes every prequalification below.
            int iOrderId = ProjectTests.CreatedProject(oBaton, ProjectTests.ProjectNode(35010, oBaton), Unique("P57"));
            // The prequalification template gets the VENDOR_MANAGEMENT object type and FILE_ID 1.
            int iTemplate = Convert.ToInt32(Scalar("INSERT INTO TEMPLATE_HEADER (TEMPLATE_ID, TEMPLATE_NAME, TEMPLATE_CATEGORY_ID, TEMPLATE_OBJECT_TYPE, FILE_ID) SELECT greatest(coalesce(max(TEMPLATE_ID), 0) + 1, 35010), {0}, 5, {1}::int, 1 FROM TEMPLATE_HEADER RETURNING TEMPLATE_ID",
                Unique("Prequalification form"), ((int)CEnumerator.Objects.VENDOR_MANAGEMENT).ToString()));
            // Three origins are inserted, one per Scalar call. Each call takes the maximum again,
            // so every insert gets a new id.
            int[] aiVendors = Enumerable.Range(0, 3).Select(i => Convert.ToInt32(Scalar("INSERT INTO ORIGIN (ORIGIN_ID, ORIGIN_NAME, ORIGIN) SELECT greatest(coalesce(max(ORIGIN_ID), 0) + 1, 35010), {0}, 1 FROM ORIGIN RETURNING ORIGIN_ID", Unique("Vendor")))).ToArray();

            // Only the first two vendors get an e-mail id, built as 'vendor' plus the origin id.
            // The third has none. The same pattern is rebuilt in C# further down.
            Scalar("UPDATE ORIGIN SET EMAIL = 'vendor' || ORIGIN_ID || '@vendor.test' WHERE ORIGIN_ID IN ({0}::int, {1}::int) RETURNING ORIGIN_ID", aiVendors[0].ToString(), aiVendors[1].ToString());
            CVendorManagement oVendor = new CVendorManagement(ref oBaton);
            // The prequalification right asks that the user be told of vendor registrations.
            Assert.True(oVendor.ManageVendorRegistrationNotificationPool(new VendorRegistrationNotificationPool { OPERATION_ID = (int)CEnumerator.MetaOperations.Add, USER_ID = oBaton.iUserId, IS_ACTIVE = "1" }) == ReturnCode.Success, Said(oBaton));

            // Every prequalification built here lists the first two vendors only and falls due in
            // ten days. That due date is why processing is refused until it is moved below.
            VendorPrequalificationInfo Prequalification(string sNumber) => new VendorPrequalificationInfo
            {
                vendorPrequalificationHeader = new VendorPrequalificationHeader { ORDER_ID = iOrderId, TEMPLATE_ID = iTemplate, PREQUALIFICATION_REF_NO = sNumber, PREQUALIFICATION_DESCR = "Piling", SUBMISSION_DUE_DATE = DateTime.Today.AddDays(10) },
                vendorPrequalificationDetails = aiVendors.Take(2).Select(v => new VendorPrequalificationDetail { VENDOR_ID = v }).ToList()
            };
            // After the loop oSecond holds "PQ-2". Its header's PREQUALIFICATION_ID is read
            // further down, so the create call must have filled it in.
            VendorPrequalificationInfo oSecond = null;
            foreach (string sNumber in new[] { "PQ-1", "PQ-2" })
            {
                oSecond = Prequalification(sNumber);
                Assert.True(oVendor.CreatePrequalificationDetails(oSecond) == ReturnCode.Success, Said(oBaton));
            }
            DataResponse oList = oVendor.GetPrequalificationList(Request(sToken, ("ORDER_ID", (long)iOrderId)));
            Assert.True(oList?.DataList != null, Said(oBaton));
            // The reference numbers are sorted before the comparison, so the order of the list
            // does not matter.
            Assert.Equal(new[] { "PQ-1", "PQ-2" }, oList.DataList["PREQUALIFICATION_LIST"].Select(r => Field(r, "PREQUALIFICATION_REF_NO").ToString()).OrderBy(s => s));
            // Each prequalification must count the two vendors it was created with.
            Assert.All(oList.DataList["PREQUALIFICATION_LIST"], r => Assert.Equal(2, Convert.ToInt32(Field(r, "VENDOR_COUNT"))));
            // The PREQUALIFICATION_PROPERTIES array picks which tables come back. In these tests
            // {1, 2} gives the header and details, {1} is used for the header, and {2} for the
            // details.
            DataResponse oDetails = oVendor.GetPrequalificationDetails(new DataRequest { Token = sToken, objectProperties = new List<ObjectProperty> {
                new ObjectProperty { PROPERTY = "PREQUALIFICATION_ID", PROPERTY_VALUE = (long)oSecond.vendorPrequalificationHeader.PREQUALIFICATION_ID.Value },
                new ObjectProperty { PROPERTY = "PREQUALIFICATION_PROPERTIES", PROPERTY_VALUE = Newtonsoft.Json.Linq.JArray.FromObject(new[] { 1, 2 }) } } });
            Assert.True(oDetails?.DataList != null && oDetails.DataList.ContainsKey("PREQUALIFICATION_HEADER"), Said(oBaton));
            Assert.Equal("PQ-2", Field(Assert.Single(oDetails.DataList["PREQUALIFICATION_HEADER"]), "PREQUALIFICATION_REF_NO").ToString());
            // The detail rows must name exactly the first two vendors, sorted by id.
            Assert.Equal(aiVendors.Take(2), oDetails.DataList["PREQUALIFICATION_DETAILS"].Select(r => Convert.ToInt32(Field(r, "VENDOR_ID"))).OrderBy(i => i));

            // The first prequalification's description and due date are changed under the Edit right of vendor management
            // (refused without it) and read back by GetPrequalificationDetails.
            int iFirst = Convert.ToInt32(Scalar("SELECT PREQUALIFICATION_ID FROM VENDOR_PREQUALIFICATION_HDR WHERE ORDER_ID = {0}::int AND PREQUALIFICATION_REF_NO = 'PQ-1'", iOrderId.ToString()));
            // This header carries no ORDER_ID or TEMPLATE_ID, only the id, number, description and
            // due date to change.
            VendorPrequalificationInfo oChange = new VendorPrequalificationInfo { vendorPrequalificationHeader = new VendorPrequalificationHeader { PREQUALIFICATION_ID = iFirst,
                PREQUALIFICATION_REF_NO = "PQ-1", PREQUALIFICATION_DESCR = "Piling and shoring", SUBMISSION_DUE_DATE = DateTime.Today.AddDays(20) } };
            oBaton.Messages.Clear();
            // Before the Edit right is granted, the update must be refused.
            Assert.NotEqual(ReturnCode.Success, oVendor.UpdatePrequalificationDetails(oChange));
            Assert.Contains("right to edit on vendor management", Said(oBaton));
            // From here on the logged-in user holds the Edit right on vendor management, so later
            // updates in this test no longer hit that refusal.
            GrantOnMasterItem(oBaton, (int)CEnumerator.Objects.VendorManagement, oBaton.msLoginName, (int)CEnumerator.Masters.Security.Edit);
            // Changed to the second prequalification's number, it is refused.
            oChange.vendorPrequalificationHeader.PREQUALIFICATION_REF_NO = "PQ-2";
            // "PQ-2" is already used by the other prequalification of the same project.
            Assert.NotEqual(ReturnCode.Success, oVendor.UpdatePrequalificationDetails(oChange));
            Assert.Contains("already used in the project", Said(oBaton));
            oChange.vendorPrequalificationHeader.PREQUALIFICATION_REF_NO = "PQ-1";
            // Put back to its own number, the same update passes.
            Assert.True(oVendor.UpdatePrequalificationDetails(oChange) == ReturnCode.Success, Said(oBaton));
            // Only the header table, {1}, is asked for, and its description must now read "Piling
            // and shoring".
            Assert.Equal("Piling and shoring", Field(Assert.Single(oVendor.GetPrequalificationDetails(new DataRequest { Token = sToken, objectProperties = new List<ObjectProperty> {
                new ObjectProperty { PROPERTY = "PREQUALIFICATION_ID", PROPERTY_VALUE = (long)iFirst },
                new ObjectProperty { PROPERTY = "PREQUALIFICATION_PROPERTIES", PROPERTY_VALUE = Newtonsoft.Json.Linq.JArray.FromObject(new[] { 1 }) } } }).DataList["PREQUALIFICATION_HEADER"]), "PREQUALIFICATION_DESCR").ToString());
            // A vendor taken off (what the check reads as PrequalifyingVendorDeleted) is written as removed.
            oChange.vendorPrequalificationDetails = new List<VendorPrequalificationDetail> { new VendorPrequalificationDetail { VENDOR_ID = aiVendors[1], OPERATION_ID = (int)CEnumerator.VendorManagement.OperationID.PrequalifyingVendorDeleted } };
            Assert.True(oVendor.UpdatePrequalificationDetails(oChange) == ReturnCode.Success, Said(oBaton));
            // The removed vendor's detail row stays, with its STATUS set to Removed; exactly one
            // such row must exist.
            Assert.Equal(1L, Scalar("SELECT count(*) FROM VENDOR_PREQUALIFICATION_DTL WHERE PREQUALIFICATION_ID = {0}::int AND VENDOR_ID = {1}::int AND STATUS = {2}::int", iFirst.ToString(), aiVendors[1].ToString(),
                ((int)CEnumerator.VendorManagement.VendorPrequalificationOperations.Removed).ToString()));
            // An added vendor (PrequalifyingVendorAdded) is checked as the vendor origin the create checks: one already asked is refused, a new one passes.
            oChange.vendorPrequalificationDetails = new List<VendorPrequalificationDetail> { new VendorPrequalificationDetail { VENDOR_ID = aiVendors[0], OPERATION_ID = (int)CEnumerator.VendorManagement.OperationID.PrequalifyingVendorAdded } };
            oBaton.Messages.Clear();
            // The first vendor is already on this prequalification, so adding it again is refused.
            Assert.NotEqual(ReturnCode.Success, oVendor.UpdatePrequalificationDetails(oChange));
            Assert.Contains("already on the prequalification", Said(oBaton));
            // The third vendor, which has no e-mail id, is not on it yet, so adding it passes.
            oChange.vendorPrequalificationDetails[0].VENDOR_ID = aiVendors[2];
            Assert.True(oVendor.UpdatePrequalificationDetails(oChange) == ReturnCode.Success, Said(oBaton));

            // The first vendor of the second prequalification asks for its one-time code with its e-mail id.
            int iDetail = Convert.ToInt32(Scalar("SELECT PREQUALIFICATION_DTL_ID FROM VENDOR_PREQUALIFICATION_DTL WHERE PREQUALIFICATION_ID = {0}::int AND VENDOR_ID = {1}::int", oSecond.vendorPrequalificationHeader.PREQUALIFICATION_ID.Value.ToString(), aiVendors[0].ToString()));
            // Rebuilds the e-mail id the UPDATE on ORIGIN gave this vendor above.
            string sMail = "vendor" + aiVendors[0] + "@vendor.test";
            Assert.True(oVendor.GenerateVendorPrequalificationOTP(new WrenchOTP { AUTHENTICATION_ID = sMail, AUTHENTICATION_TYPE = 1, OBJECT_TYPE = 1, OBJECT_ID = iDetail }) == ReturnCode.Success, Said(oBaton));
            // The code row must carry the detail id as its OBJECT_ID.
            Assert.Equal(iDetail, Convert.ToInt32(Scalar("SELECT OBJECT_ID FROM WRENCH_OTP WHERE AUTHENTICATION_ID = {0}", sMail)));

            // The project offers a prequalification template (template object type 84, as the project's check has it).
            int iOffered = Convert.ToInt32(Scalar("INSERT INTO TEMPLATE_HEADER (TEMPLATE_ID, TEMPLATE_NAME, TEMPLATE_CATEGORY_ID, TEMPLATE_OBJECT_TYPE) SELECT greatest(coalesce(max(TEMPLATE_ID), 0) + 1, 35010), {0}, 5, 84 FROM TEMPLATE_HEADER RETURNING TEMPLATE_ID", Unique("Offered form")));
            // The link operation attaches the template inserted on the previous line to the
            // project's order.
            Assert.True(new CProjects(ref oBaton).ManageOrderPrequalificationTemplate(new Wrench_DataContract.Projects.OrderPrequalificationTemplate { orderPrequalificationHeader = new List<Wrench_DataContract.Projects.OrderPrequalificationHeader> {
                new Wrench_DataContract.Projects.OrderPrequalificationHeader { ORDER_ID = iOrderId, TEMPLATE_ID = iOffered, OPERATION_ID = (int)CEnumerator.Project.Operations.LinkOrderTemplate } } }) == ReturnCode.Success, Said(oBaton));
            // The link is read back by GetOrderPrequalificationTemplates, the template offered by GetPrequalificationTemplateList; no request is refused.
            CProjects oProjects = new CProjects(ref oBaton);
            Assert.Equal(iOffered, Convert.ToInt32(Field(Assert.Single(oProjects.GetOrderPrequalificationTemplates(Request(sToken, ("ORDER_ID", (long)iOrderId))).DataList["ORDER_PREQUALIFICATION_TEMPLATE_DETAILS"]), "TEMPLATE_ID")));
            Assert.Contains(oProjects.GetPrequalificationTemplateList(Request(sToken)).DataList["PREQUALIFICATION_TEMPLATE_DETAILS"], r => Convert.ToInt32(Field(r, "TEMPLATE_ID")) == iOffered);
            // A null request returns null and leaves the message checked on the next line.
            Assert.Null(oProjects.GetOrderPrequalificationTemplates(null));
            Assert.Contains("The prequalification template request is missing its input.", Said(oBaton));
            // The first prequalification takes that template (UpdatePrequalificationDetails checks it as type 84 too).
            oChange.vendorPrequalificationDetails = null;
            oChange.vendorPrequalificationHeader.TEMPLATE_ID = iOffered;
            Assert.True(oVendor.UpdatePrequalificationDetails(oChange) == ReturnCode.Success, Said(oBaton));
            // The stored header of the first prequalification must now name the offered template.
            Assert.Equal(iOffered, Convert.ToInt32(Scalar("SELECT TEMPLATE_ID FROM VENDOR_PREQUALIFICATION_HDR WHERE PREQUALIFICATION_ID = {0}::int", iFirst.ToString())));

            // Publishing asks for the right to publish on vendor management objects (CAN_PUBLISH, read at master level
            // on the object type), granted by ManageSecurity.
            VendorPrequalificationHeader oPublish = new VendorPrequalificationHeader { PREQUALIFICATION_ID = oSecond.vendorPrequalificationHeader.PREQUALIFICATION_ID };
            oBaton.Messages.Clear();
            // Before the Publish right is granted, publishing must be refused.
            Assert.NotEqual(ReturnCode.Success, oVendor.PublishPrequalificationDetails(oPublish));
            Assert.Contains("right to publish", Said(oBaton));
            GrantOnMasterItem(oBaton, (int)CEnumerator.Objects.VendorManagement, oBaton.msLoginName, (int)CEnumerator.Masters.Security.Publish);
            Assert.True(oVendor.PublishPrequalificationDetails(oPublish) == ReturnCode.Success, Said(oBaton));
            oList = oVendor.GetPrequalificationList(Request(sToken, ("ORDER_ID", (long)iOrderId)));
            // Sorted by reference number, "PQ-1" still reads status 1 and the published "PQ-2"
            // reads status 3.
            Assert.Equal(new[] { 1, 3 }, oList.DataList["PREQUALIFICATION_LIST"].OrderBy(r => Field(r, "PREQUALIFICATION_REF_NO").ToString()).Select(r => Convert.ToInt32(Field(r, "STATUS"))));
            // Both vendor details of the published prequalification read status 3.
            Assert.Equal(new[] { 3, 3 }, oVendor.GetPrequalificationDetails(new DataRequest { Token = sToken, objectProperties = new List<ObjectProperty> {
                new ObjectProperty { PROPERTY = "PREQUALIFICATION_ID", PROPERTY_VALUE = (long)oPublish.PREQUALIFICATION_ID.Value },
                new ObjectProperty { PROPERTY = "PREQUALIFICATION_PROPERTIES", PROPERTY_VALUE = Newtonsoft.Json.Linq.JArray.FromObject(new[] { 2 }) } } }).DataList["PREQUALIFICATION_DETAILS"].Select(r => Convert.ToInt32(Field(r, "STATUS"))));
            oBaton.Messages.Clear();
            // Publishing the same prequalification a second time is refused.
            Assert.NotEqual(ReturnCode.Success, oVendor.PublishPrequalificationDetails(oPublish));
            Assert.Contains("already published", Said(oBaton));

            // The first vendor submits its answers: refused before its answered template is uploaded, then submitted once.
            // UpdatePrequalificationRequest stores the answered form (TEMPLATE_FILE_ID); a request without it is refused.
            oBaton.Messages.Clear();
            // An update request with no FILE_URL for the answered form must be refused.
            Assert.NotEqual(ReturnCode.Success, oVendor.ManagePrequalificationRequest(new VendorPrequalification { vendorPrequalificationDetail = new VendorPrequalificationDetail { PREQUALIFICATION_DTL_ID = iDetail, OPERATION_ID = (int)CEnumerator.VendorManagement.Operations.UpdateVendorPrequal } }));
            Assert.Contains("answered template file", Said(oBaton));
            VendorPrequalification oSubmit = new VendorPrequalification { vendorPrequalificationDetail = new VendorPrequalificationDetail { PREQUALIFICATION_DTL_ID = iDetail, OPERATION_ID = (int)CEnumerator.VendorManagement.Operations.SubmitVendorPrequal } };
            oBaton.Messages.Clear();
            // Submitting before any answered form has been stored must be refused.
            Assert.NotEqual(ReturnCode.Success, oVendor.ManagePrequalificationRequest(oSubmit));
            Assert.Contains("not been uploaded", Said(oBaton));
            // Two scored properties are added to the first template, which "PQ-2" still uses:
            // 'Turnover' with MAX_SCORE 10 and 'Staff' with MAX_SCORE 5.
            Scalar("INSERT INTO TEMPLATE_PROPERTIES (TEMPLATE_ID, TEMPLATE_PROPERTY_ID, TEMPLATE_PROPERTY_NAME, TEMPLATE_PROPERTY_TYPE, IS_MANDATORY, MAX_SCORE, SL_NO) VALUES ({0}::int, 1, 'Turnover', 5, 0, 10, 1), ({0}::int, 2, 'Staff', 5, 0, 5, 2) RETURNING TEMPLATE_ID", iTemplate.ToString());
            string sForm = System.IO.Path.Combine(System.IO.Path.GetTempPath(), Unique("answers").Replace(' ', '-') + ".html");
            // The form holds one answer row keyed "Turnover". Its data-value carries the HTML
            // entity &#32; for a space, and the stored value is checked below as "2 million".
            string sAnswers = "<div class=\"w_row\" data-maxscore=\"10\" data-key=\"Turnover\" data-propertytype=\"4\" data-value=\"2&#32;million\"></div>";
            System.IO.File.WriteAllText(sForm, sAnswers);
            // It uploads the answers' attachments with it (operation 8, staged in the file manager's temp folder, where the check
            // finds their sizes; read back below).
            List<VendorPrequalificationAttachment> loAttachments = new[] { "Balance sheet", "Staff list" }.Select(d => new VendorPrequalificationAttachment { ATTACHEMENT_DESC = d, FILE_NAME = d.Replace(' ', '-') + ".txt",
                FILE_URL = System.IO.Path.Combine(new Wrench_FileManager.CFileManager(ref oBaton).GetTempFilePath(), Unique("att").Replace(' ', '-') + ".txt"), OPERATION_ID = (int)CEnumerator.Document.DocumentType.VM_PREQUALIFICATION_ATTACHMENT_TEMPORARY }).ToList();
            loAttachments.ForEach(a => System.IO.File.WriteAllText(a.FILE_URL, a.ATTACHEMENT_DESC));
            // One update stores the answered form and both attachments at once.
            Assert.True(oVendor.ManagePrequalificationRequest(new VendorPrequalification { vendorPrequalificationAttachments = loAttachments, vendorPrequalificationDetail = new VendorPrequalificationDetail { PREQUALIFICATION_DTL_ID = iDetail,
                OPERATION_ID = (int)CEnumerator.VendorManagement.Operations.UpdateVendorPrequal, FILE_URL = sForm, FILE_NAME = "answers.html" } }) == ReturnCode.Success, Said(oBaton));
            // A TEMPLATE_FILE_ID above zero shows that the answered form was stored against the
            // detail.
            Assert.Equal(1L, Scalar("SELECT COUNT(*) FROM VENDOR_PREQUALIFICATION_DTL WHERE PREQUALIFICATION_DTL_ID = {0}::int AND TEMPLATE_FILE_ID > 0", iDetail.ToString()));
            // The Turnover answer is taken from the form's data-value.
            Assert.Equal("2 million", Scalar("SELECT PROPERTY_VALUE FROM VENDOR_PREQUALIFICATION_PROPERTY WHERE PREQUALIFICATION_DTL_ID = {0}::int AND PROPERTY_ID = 1", iDetail.ToString()));
            // One update removes an attachment (operation 9) and links a stored file (operation 8 with its FILE_ID); the check
            // counts what the record keeps, so four more uploads (six in all) are refused.
            int iStored = Convert.ToInt32(Scalar("INSERT INTO FILE_INDEX (FILE_ID, FILE_SIZE_B, ORIGINAL_F_NAME) SELECT greatest(coalesce(max(FILE_ID), 0) + 1, 68460), 1024, 'audit.pdf' FROM FILE_INDEX RETURNING FILE_ID"));
            // The 'Staff list' attachment's file id is what the removal below names.
            int iStaff = Convert.ToInt32(Scalar("SELECT FILE_ID FROM VENDOR_PREQUALIFICATION_ATTACHMENT WHERE PREQUALIFICATION_DTL_ID = {0}::int AND ATTACHMENT_DESC = 'Staff list'", iDetail.ToString()));
            // This wraps a list of attachment changes in an update of the same detail. The
            // answered form is resent with each call.
            VendorPrequalification Attaching(List<VendorPrequalificationAttachment> loChanges)
            {
                System.IO.File.WriteAllText(sForm, sAnswers); // each update takes the answered form again (the stored one was moved away)
                return new VendorPrequalification { vendorPrequalificationAttachments = loChanges, vendorPrequalificationDetail = new VendorPrequalificationDetail { PREQUALIFICATION_DTL_ID = iDetail,
                    OPERATION_ID = (int)CEnumerator.VendorManagement.Operations.UpdateVendorPrequal, FILE_URL = sForm, FILE_NAME = "answers.html" } };
            }
            // After this update the detail keeps two attachments: 'Balance sheet' and the linked
            // 'Audit report'.
            Assert.True(oVendor.ManagePrequalificationRequest(Attaching(new List<VendorPrequalificationAttachment> { new VendorPrequalificationAttachment { OPERATION_ID = (int)CEnumerator.Document.DocumentType.VM_PREQUALIFICATION_ADDITIONAL_DOCUMENT_TEMPORARY, FILE_ID = iStaff },
                new VendorPrequalificationAttachment { OPERATION_ID = (int)CEnumerator.Document.DocumentType.VM_PREQUALIFICATION_ATTACHMENT_TEMPORARY, FILE_ID = iStored, ATTACHEMENT_DESC = "Audit report" } })) == ReturnCode.Success, Said(oBaton));
            // Four new uploads on top of the two kept make six, one more than allowed.
            List<VendorPrequalificationAttachment> loMore = Enumerable.Range(1, 4).Select(i => new VendorPrequalificationAttachment { ATTACHEMENT_DESC = "Copy " + i, FILE_NAME = "copy.txt", OPERATION_ID = (int)CEnumerator.Document.DocumentType.VM_PREQUALIFICATION_ATTACHMENT_TEMPORARY,
                FILE_URL = System.IO.Path.Combine(new Wrench_FileManager.CFileManager(ref oBaton).GetTempFilePath(), Unique("copy").Replace(' ', '-') + ".txt") }).ToList();
            loMore.ForEach(a => System.IO.File.WriteAllText(a.FILE_URL, a.ATTACHEMENT_DESC));
            oBaton.Messages.Clear();
            // This is refused, and the kept attachments are left as they were. The listing below
            // shows only 'Audit report' and 'Balance sheet'.
            Assert.NotEqual(ReturnCode.Success, oVendor.ManagePrequalificationRequest(Attaching(loMore)));
            Assert.Contains("at most five", Said(oBaton));
            // With the form stored, the submit refused earlier now passes.
            Assert.True(oVendor.ManagePrequalificationRequest(oSubmit) == ReturnCode.Success, Said(oBaton));
            // The submitting vendor's detail reads status 4, while the other vendor's stays at 3.
            Assert.Equal(new[] { 4, 3 }, oVendor.GetPrequalificationDetails(new DataRequest { Token = sToken, objectProperties = new List<ObjectProperty> {
                new ObjectProperty { PROPERTY = "PREQUALIFICATION_ID", PROPERTY_VALUE = (long)oPublish.PREQUALIFICATION_ID.Value },
                new ObjectProperty { PROPERTY = "PREQUALIFICATION_PROPERTIES", PROPERTY_VALUE = Newtonsoft.Json.Linq.JArray.FromObject(new[] { 2 }) } } }).DataList["PREQUALIFICATION_DETAILS"].Select(r => Convert.ToInt32(Field(r, "STATUS"))));
            oBaton.Messages.Clear();
            // A second submit of the same detail is refused.
            Assert.NotEqual(ReturnCode.Success, oVendor.ManagePrequalificationRequest(oSubmit));
            Assert.Contains("already submitted", Said(oBaton));

            // The vendor's answers to the template's properties are read back through its own read entry; an unknown detail is refused.
            oBaton.Messages.Clear();
            // The answers are written through ManagePrequalificationProperties: property 1 gets "2
            // million" and property 2 gets "40".
            Assert.True(oVendor.ManagePrequalificationProperties(new VendorPrequalification { vendorPrequalificationDetail = new VendorPrequalificationDetail { PREQUALIFICATION_DTL_ID = iDetail },
                vendorPrequalificationProperties = new List<VendorPrequalificationProperty> { new VendorPrequalificationProperty { PROPERTY_ID = 1, PROPERTY_VALUE = "2 million" }, new VendorPrequalificationProperty { PROPERTY_ID = 2, PROPERTY_VALUE = "40" } } }) == ReturnCode.Success, Said(oBaton));
            // This reads one vendor's own details by detail id through a
            // DataAuthenticationRequest. The request carries no Token, and {10, 11, 12} is the
            // table list.
            DataResponse VendorAnswers(long nDetail) => oVendor.GetVendorPrequalificationDetails(new DataAuthenticationRequest { objectProperties = new List<ObjectProperty> {
                new ObjectProperty { PROPERTY = "PREQUALIFICATION_DTL_ID", PROPERTY_VALUE = nDetail },
                new ObjectProperty { PROPERTY = "PREQUALIFICATION_PROPERTIES", PROPERTY_VALUE = Newtonsoft.Json.Linq.JArray.FromObject(new[] { 10, 11, 12 }) } } });
            DataResponse oAnswers = VendorAnswers(iDetail);
            Assert.True(oAnswers?.DataList != null && oAnswers.DataList.ContainsKey("PREQUALIFICATION_PROPERTIES"), Said(oBaton));
            // The vendor's own view shows exactly one detail row, in submitted status 4.
            Assert.Equal(4, Convert.ToInt32(Field(Assert.Single(oAnswers.DataList["PREQUALIFICATION_DETAILS"]), "STATUS")));
            // The property name and value are paired, in the order returned, as "Turnover=2
            // million" and "Staff=40".
            Assert.Equal(new[] { "Turnover=2 million", "Staff=40" }, oAnswers.DataList["PREQUALIFICATION_PROPERTIES"].Select(r => Field(r, "PROPERTY_NAME") + "=" + Field(r, "PROPERTY_VALUE")));
            // Asked without a table list, the details give every table, the answers' attachments too.
            DataResponse oAll = oVendor.GetVendorPrequalificationDetails(new DataAuthenticationRequest { objectProperties = new List<ObjectProperty> { new ObjectProperty { PROPERTY = "PREQUALIFICATION_DTL_ID", PROPERTY_VALUE = (long)iDetail } } });
            Assert.True(oAll?.DataList != null && oAll.DataList.ContainsKey("PREQUALIFICATION_ATTACHMENTS"), Said(oBaton));
            // Sorted, the attachments are 'Audit report' with audit.pdf and 'Balance sheet' with
            // Balance-sheet.txt. 'Staff list' is gone.
            Assert.Equal(new[] { "Audit report=audit.pdf", "Balance sheet=Balance-sheet.txt" }, oAll.DataList["PREQUALIFICATION_ATTACHMENTS"].Select(r => Field(r, "ATTACHMENT_DESC") + "=" + Field(r, "FILE_NAME")).OrderBy(x => x));
            oBaton.Messages.Clear();
            // A detail id of 0 is refused. The return value is ignored, and only the message is
            // checked.
            VendorAnswers(0);
            Assert.Contains("PREQUALIFICATION_DTL_ID", Said(oBaton));

            // The submitted request is processed once its due date has passed: its answers are scored, the vendor qualified,
            // and the prequalification qualified with it; processing before the due date is refused.
            ProcessPrequalification oProcess = new ProcessPrequalification
            {
                vendorPrequalificationHeader = new VendorPrequalificationHeader { PREQUALIFICATION_ID = oPublish.PREQUALIFICATION_ID },
                vendorPrequalificationDetails = new List<VendorPrequalificationDetail> { new VendorPrequalificationDetail { PREQUALIFICATION_DTL_ID = iDetail, STATUS = (int)CEnumerator.VendorManagement.PrequalificationStatus.Qualified } },
                vendorPrequalificationProperty = new List<VendorPrequalificationProperty> { new VendorPrequalificationProperty { PREQUALIFICATION_DTL_ID = iDetail, PROPERTY_ID = 1, SCORE = 4 }, new VendorPrequalificationProperty { PREQUALIFICATION_DTL_ID = iDetail, PROPERTY_ID = 2, SCORE = 3 } }
            };
            oBaton.Messages.Clear();
            // The due date is still ten days ahead, so processing is refused.
            Assert.NotEqual(ReturnCode.Success, oVendor.ProcessPrequalificationRequest(oProcess));
            Assert.Contains("due date", Said(oBaton));
            // The due date is moved to a day before now() directly in the table, so the same
            // processing request passes next.
            Scalar("UPDATE VENDOR_PREQUALIFICATION_HDR SET SUBMISSION_DUE_DATE = now() - interval '1 day' WHERE PREQUALIFICATION_ID = {0}::int RETURNING PREQUALIFICATION_ID", oPublish.PREQUALIFICATION_ID.Value.ToString());
            oBaton.Messages.Clear();
            Assert.True(oVendor.ProcessPrequalificationRequest(oProcess) == ReturnCode.Success, Said(oBaton));
            oDetails = oVendor.GetPrequalificationDetails(new DataRequest { Token = sToken, objectProperties = new List<ObjectProperty> {
                new ObjectProperty { PROPERTY = "PREQUALIFICATION_ID", PROPERTY_VALUE = (long)oPublish.PREQUALIFICATION_ID.Value },
                new ObjectProperty { PROPERTY = "PREQUALIFICATION_PROPERTIES", PROPERTY_VALUE = Newtonsoft.Json.Linq.JArray.FromObject(new[] { 1, 2 }) } } });
            // Once processed, the header reads status 2.
            Assert.Equal(2, Convert.ToInt32(Field(Assert.Single(oDetails.DataList["PREQUALIFICATION_HEADER"]), "STATUS")));
            // The vendor sent as Qualified reads 2, while the vendor that never submitted stays at
            // 3.
            Assert.Equal(new[] { 2, 3 }, oDetails.DataList["PREQUALIFICATION_DETAILS"].Select(r => Convert.ToInt32(Field(r, "STATUS"))));
            // The scores given, 4 for property 1 and 3 for property 2, are stored on the vendor's
            // answers.
            Assert.Equal(new[] { 4m, 3m }, VendorAnswers(iDetail).DataList["PREQUALIFICATION_PROPERTIES"].Select(r => Convert.ToDecimal(Field(r, "SCORE"))));
            // GetPrequalificationProcessDetails reads the processing back: each vendor's status and consolidated score, and the scored answers.
            DataResponse oProcessed = oVendor.GetPrequalificationProcessDetails(Request(sToken, ("PREQUALIFICATION_ID", (long)oPublish.PREQUALIFICATION_ID.Value)));
            // The consolidated score is 4 + 3 = 7, printed with format "0". With status 2 the row
            // reads "2/7".
            Assert.Equal("2/7", (oProcessed.DataList["PROCESS_DETAILS"].Where(r => Convert.ToInt32(Field(r, "PREQUALIFICATION_DTL_ID")) == iDetail).Select(r => Field(r, "STATUS") + "/" + Convert.ToDecimal(Field(r, "CONSOLIDATED_SCORE")).ToString("0")).Single()));
            Assert.Equal(new[] { 4m, 3m }, oProcessed.DataList["PROCESS_PROPERTIES"].Select(r => Convert.ToDecimal(Field(r, "SCORE"))));
            // A null request returns null, with the message checked on the next line.
            Assert.Null(oVendor.GetPrequalificationProcessDetails(null));
            Assert.Contains("The request for the processing of the prequalification is missing its input.", Said(oBaton));

            oBaton.Messages.Clear();
            // A new "PQ-1" in the same project is refused, because the first prequalification
            // still holds that number.
            Assert.NotEqual(ReturnCode.Success, oVendor.CreatePrequalificationDetails(Prequalification("PQ-1")));
            Assert.Contains("already used", Said(oBaton));

            // A vendor detail of the first prequalification that was given its code is changed (VendorPrequalificationOperations.Update):
            // it loses its answers, their attachments and its code, to be given again, and stays on the prequalification.
            int iFirstDetail = Convert.ToInt32(Scalar("SELECT PREQUALIFICATION_DTL_ID FROM VENDOR_PREQUALIFICATION_DTL WHERE PREQUALIFICATION_ID = {0}::int AND VENDOR_ID = {1}::int", iFirst.ToString(), aiVendors[0].ToString()));
            oBaton.Messages.Clear();
            Assert.True(oVendor.GenerateVendorPrequalificationOTP(new WrenchOTP { AUTHENTICATION_ID = sMail, AUTHENTICATION_TYPE = 1, OBJECT_TYPE = 1, OBJECT_ID = iFirstDetail }) == ReturnCode.Success, Said(oBaton));
            Assert.True(oVendor.UpdatePrequalificationDetails(new VendorPrequalificationInfo { vendorPrequalificationHeader = new VendorPrequalificationHeader { PREQUALIFICATION_ID = iFirst, PREQUALIFICATION_REF_NO = "PQ-1", PREQUALIFICATION_DESCR = "Piling and shoring", SUBMISSION_DUE_DATE = DateTime.Today.AddDays(20) },
                vendorPrequalificationDetails = new List<VendorPrequalificationDetail> { new VendorPrequalificationDetail { PREQUALIFICATION_DTL_ID = iFirstDetail, VENDOR_ID = aiVendors[0], OPERATION_ID = (int)CEnumerator.VendorManagement.VendorPrequalificationOperations.Update } } }) == ReturnCode.Success, Said(oBaton));
            // The two counts are joined as text. "0 1" means no code left for the detail and
            // e-mail id, with the detail row still present.
            Assert.Equal("0 1", Scalar("SELECT (SELECT count(*) FROM WRENCH_OTP WHERE OBJECT_ID = {0}::int AND AUTHENTICATION_ID = {1}) || ' ' || (SELECT count(*) FROM VENDOR_PREQUALIFICATION_DTL WHERE PREQUALIFICATION_DTL_ID = {0}::int)", iFirstDetail.ToString(), sMail));
            oBaton.Messages.Clear();
            // RemovePrequalificationDetails removes the processed prequalification with its vendors' codes, attachments, answers
            // and details: the project lists only the first; an unknown prequalification is refused.
            Assert.True(oVendor.RemovePrequalificationDetails(new VendorPrequalificationInfo { vendorPrequalificationHeader = oPublish }) == ReturnCode.Success, Said(oBaton));
            Assert.Equal("PQ-1", Field(Assert.Single(oVendor.GetPrequalificationList(Request(sToken, ("ORDER_ID", (long)iOrderId))).DataList["PREQUALIFICATION_LIST"]), "PREQUALIFICATION_REF_NO").ToString());
            // "0 0 0" counts the detail rows of the removed prequalification, the answers of its
            // processed detail, and that detail's codes for the vendor's e-mail id.
            Assert.Equal("0 0 0", Scalar("SELECT (SELECT count(*) FROM VENDOR_PREQUALIFICATION_DTL WHERE PREQUALIFICATION_ID = {0}::int) || ' ' || (SELECT count(*) FROM VENDOR_PREQUALIFICATION_PROPERTY WHERE PREQUALIFICATION_DTL_ID = {1}::int) || ' ' || (SELECT count(*) FROM WRENCH_OTP WHERE OBJECT_ID = {1}::int AND AUTHENTICATION_ID = {2})", oPublish.PREQUALIFICATION_ID.ToString(), iDetail.ToString(), sMail));
            // -35010 matches no prequalification. Only the refusal's return code and the presence
            // of a message are checked, not its wording.
            Assert.NotEqual(ReturnCode.Success, oVendor.RemovePrequalificationDetails(new VendorPrequalificationInfo { vendorPrequalificationHeader = new VendorPrequalificationHeader { PREQUALIFICATION_ID = -35010 } }));
            Assert.NotEmpty(oBaton.Messages);
        }

        /// <summary>
        /// A registration created with a header the caller supplied gets the new row's id written back into it.
        /// </summary>
        [Fact]
        public void ARegistrationCreatedWithAHeaderAnswersItsNewId()
        {
            // This test uses 35020 as its session number; it inserts no rows of its own.
            string sToken = Open(35020);
            CBaton oBaton = new CBaton();
            bool bIdle = false;
            Assert.Equal(ReturnCode.Success, new CAccessControl(ref oBaton).ManageLogin(sToken, ref bIdle));
            string sMail = Guid.NewGuid().ToString("N").Substring(0, 10) + "@vendor.test";
            // The header is supplied with VENDOR_REGISTRATION_ID 0, so a nonzero value afterwards
            // can only come from the create call.
            VendorRegistration oCreate = new VendorRegistration { vendorAuthentication = new GuestAuthentication { AUTHENTICATION_ID = sMail }, vendorRegistrationHeader = new VendorRegistrationHeader { VENDOR_REGISTRATION_ID = 0 } };
            Assert.True(new CVendorManagement(ref oBaton).CreateVendorRegistration(oCreate) == ReturnCode.Success, Said(oBaton));
            // The id written back into the caller's header must equal the one stored for the
            // e-mail id.
            Assert.Equal(Convert.ToInt32(Scalar("SELECT VENDOR_REGISTRATION_ID FROM VENDOR_REGISTRATION WHERE REG_EMAIL_ID = {0}", sMail)), oCreate.vendorRegistrationHeader.VENDOR_REGISTRATION_ID);
        }
    }
}
