using System;
using System.Linq;
using System.Reflection;
using Wrench_DataContract.Utilities;
using Wrench_Shared;

namespace Wrench_Utilities
{
    /// <summary>
    /// Runs a registered web extension (WEI) call: the class and method configured for a registration
    /// code are looked up in the loaded assemblies and invoked; the DataResponse they return becomes
    /// the output of the request.
    /// </summary>
    public class CWEIManager
    {
        #region Module Wide Variable

        private CBaton moBaton;

        #endregion Module Wide Variable

        #region Constructor

        /// <summary>
        /// Creates the manager on the caller's session.
        /// </summary>
        /// <param name="roBaton">The session baton.</param>
        public CWEIManager(ref CBaton roBaton)
        {
            moBaton = roBaton;
        }

        #endregion Constructor

        #region ManageWEI

        /// <summary>
        /// Invokes CLASS_NAME.METHOD_NAME of the request. A string parameter named like a token gets
        /// TOKEN, one named like a mode gets MODE, a DataRequest gets a request carrying TOKEN, a CBaton
        /// gets this session; other parameters take their defaults. The method's DataResponse (an empty
        /// one carrying TOKEN when it returns none) is put in OUTPUT_DATA_RESPONSE.
        /// </summary>
        /// <param name="oManageWEI">The call to run and, on return, its output.</param>
        /// <returns>Success when the method ran, otherwise Failure with the reason on the baton.</returns>
        public CEnumerator.ReturnCode ManageWEI(ManageWEI oManageWEI)
        {
            CDiagnostics oDiagnostics = new CDiagnostics(ref moBaton);
            try
            {
                oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Start);
                if (oManageWEI == null || string.IsNullOrWhiteSpace(oManageWEI.CLASS_NAME) || string.IsNullOrWhiteSpace(oManageWEI.METHOD_NAME))
                {
                    moBaton.Messages.Add(new CMessage("The extension call names no class or method."));
                    return CEnumerator.ReturnCode.Failure;
                }
                Type oType = FindType(oManageWEI.CLASS_NAME.Trim());
                MethodInfo oMethod = oType == null ? null : oType.GetMethods(BindingFlags.Public | BindingFlags.Instance | BindingFlags.Static)
                    .FirstOrDefault(m => m.Name == oManageWEI.METHOD_NAME.Trim());
                if (oMethod == null)
                {
                    moBaton.Messages.Add(new CMessage("The extension method " + oManageWEI.CLASS_NAME + "." + oManageWEI.METHOD_NAME + " was not found."));
                    return CEnumerator.ReturnCode.Failure;
                }
                object oTarget = oMethod.IsStatic ? null : CreateInstance(oType);
                object[] aoArguments = oMethod.GetParameters().Select(p => ArgumentFor(p, oManageWEI)).ToArray();
                DataResponse oResponse = oMethod.Invoke(oTarget, aoArguments) as DataResponse;
                oManageWEI.OUTPUT_DATA_RESPONSE = oResponse ?? new DataResponse { Token = oManageWEI.TOKEN };
                return CEnumerator.ReturnCode.Success;
            }
            catch (Exception oException)
            {
                Exception oCause = oException is TargetInvocationException && oException.InnerException != null ? oException.InnerException : oException;
                moBaton.Messages.Add(new CMessage(oCause.Message));
                return CEnumerator.ReturnCode.Failure;
            }
            finally
            {
                oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.End);
            }
        }

        /// <summary>
        /// Finds a class by its full name, or by its simple name in the loaded assemblies.
        /// </summary>
        private static Type FindType(string sClassName)
        {
            Assembly[] aoAssemblies = AppDomain.CurrentDomain.GetAssemblies();
            Type oType = aoAssemblies.Select(a => a.GetType(sClassName, false)).FirstOrDefault(t => t != null);
            if (oType != null)
            {
                return oType;
            }
            foreach (Assembly oAssembly in aoAssemblies)
            {
                Type[] aoTypes;
                try
                {
                    aoTypes = oAssembly.GetTypes();
                }
                catch (ReflectionTypeLoadException oLoad)
                {
                    aoTypes = oLoad.Types.Where(t => t != null).ToArray();
                }
                oType = aoTypes.FirstOrDefault(t => t.Name == sClassName);
                if (oType != null)
                {
                    return oType;
                }
            }
            return null;
        }

        /// <summary>
        /// Creates the class on this session when it takes a baton, else with its parameterless constructor.
        /// </summary>
        private object CreateInstance(Type oType)
        {
            ConstructorInfo oWithBaton = oType.GetConstructor(new[] { typeof(CBaton).MakeByRefType() });
            return oWithBaton != null ? oWithBaton.Invoke(new object[] { moBaton }) : Activator.CreateInstance(oType);
        }

        /// <summary>
        /// The value a parameter of the extension method gets from the request.
        /// </summary>
        private object ArgumentFor(ParameterInfo oParameter, ManageWEI oManageWEI)
        {
            Type oType = oParameter.ParameterType.IsByRef ? oParameter.ParameterType.GetElementType() : oParameter.ParameterType;
            string sName = oParameter.Name.ToLowerInvariant();
            if (oType == typeof(CBaton))
            {
                return moBaton;
            }
            if (oType == typeof(DataRequest))
            {
                return new DataRequest { Token = oManageWEI.TOKEN };
            }
            if (oType == typeof(string))
            {
                return sName.Contains("token") ? oManageWEI.TOKEN : sName.Contains("mode") ? oManageWEI.MODE : null;
            }
            if (oParameter.HasDefaultValue)
            {
                return oParameter.DefaultValue;
            }
            return oType.IsValueType ? Activator.CreateInstance(oType) : null;
        }

        #endregion ManageWEI
    }
}
