using System;
using Microsoft.Identity.Client;
using Wrench_DataContract.Mail;
using Wrench_Shared;
using Wrench_Utilities;

namespace PelvaNix
{
    public partial class CMail
    {
        #region GetOAuthAccessToken

        /// <summary>
        /// Gets an app-only (client credentials) access token for the mail server from the
        /// tenant's identity platform, as SendEwsExternalMail signs in. Returns Failure, with a
        /// message on the baton, when no token is issued; the token passed in is then left as it was.
        /// </summary>
        /// <param name="oOAuthDetails">Tenant, client id and secret, and scope of the app registration.</param>
        /// <param name="rsAccessToken">Receives the access token.</param>
        /// <returns>Success when a token was issued, otherwise Failure.</returns>
        public CEnumerator.ReturnCode GetOAuthAccessToken(OAuthDetails oOAuthDetails, ref string rsAccessToken)
        {
            CDiagnostics oDiag = new CDiagnostics(ref moBaton);
            CEnumerator.ReturnCode eReturn = CEnumerator.ReturnCode.Failure;
            try
            {
                oDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Start);
                IConfidentialClientApplication oClientApp = ConfidentialClientApplicationBuilder.Create(oOAuthDetails.CLIENT_ID)
                                                                                                .WithClientSecret(oOAuthDetails.CLIENT_SECRET)
                                                                                                .WithTenantId(oOAuthDetails.TENANT_ID)
                                                                                                .Build();
                System.Net.ServicePointManager.SecurityProtocol = System.Net.SecurityProtocolType.Tls12;
                AuthenticationResult oResult = oClientApp.AcquireTokenForClient(new string[] { oOAuthDetails.SCOPE }).ExecuteAsync().GetAwaiter().GetResult();
                rsAccessToken = oResult.AccessToken;
                eReturn = CEnumerator.ReturnCode.Success;
            }
            catch (Exception oException)
            {
                moBaton.Messages.Add(new CMessage(oException.Message));
            }
            finally
            {
                oDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.End);
            }
            return eReturn;
        }

        #endregion GetOAuthAccessToken
    }
}
