using System;
using System.IO;
using System.Linq;
using System.Reflection;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Wrench_Shared;

namespace Example
{
    /// <summary>
    /// The start: does the part of the service layer that calls the library. A gateway method (PelvaNix.GateWay.X) takes
    /// the request built from the JSON file; a business class with no gateway (PelvaNix.X) is created on a new baton after
    /// ManageLogin with the token, as a gateway would, and takes the JSON file's array as its arguments.
    /// </summary>
    public static class Program
    {
        public static int Main(string[] args)
        {
            if (args.Length < 3)
            {
                Console.Error.WriteLine("usage: Example.exe <class> <method> <request.json> [token]");
                return 2;
            }
            JToken oInput = JToken.Parse(File.ReadAllText(args[2]));
            string sToken = args.Length > 3 ? args[3] : null;
            Assembly oLibrary = typeof(CBaton).Assembly;
            Type oGateway = oLibrary.GetType("PelvaNix.GateWay." + args[0]);
            MethodInfo oMethod = oGateway?.GetMethods().FirstOrDefault(m => m.Name == args[1] && m.GetParameters().Length == 1);
            if (oMethod != null)
            {
                object oRequest = oInput.ToObject(oMethod.GetParameters()[0].ParameterType);
                Print(oMethod.Invoke(Activator.CreateInstance(oGateway), new[] { oRequest }));
                return 0;
            }
            Type oClass = oLibrary.GetType("PelvaNix." + args[0], true);
            JArray oArguments = oInput as JArray ?? new JArray(oInput);
            oMethod = oClass.GetMethods().First(m => m.Name == args[1] && m.GetParameters().Length >= oArguments.Count
                && m.GetParameters().Skip(oArguments.Count).All(p => p.IsOptional));
            CBaton oBaton = new CBaton();
            if (sToken != null)
            {
                bool bIdle = false;
                if (new PelvaNix.CAccessControl(ref oBaton).ManageLogin(sToken, ref bIdle) != CEnumerator.ReturnCode.Success)
                {
                    Print(new { Result = "login refused", Messages = oBaton.Messages.Select(m => m.ToString()) });
                    return 1;
                }
            }
            object oBusiness = Activator.CreateInstance(oClass, new object[] { oBaton });
            ParameterInfo[] oParameters = oMethod.GetParameters();
            object[] oValues = oParameters.Select((p, i) => i < oArguments.Count
                ? oArguments[i].ToObject(p.ParameterType.IsByRef ? p.ParameterType.GetElementType() : p.ParameterType)
                : Type.Missing).ToArray();
            object oResult = oMethod.Invoke(oBusiness, oValues);
            Print(new { Result = oResult, Arguments = oValues, oBaton.Messages.ProcessStatus, Messages = oBaton.Messages.Select(m => m.ToString()) });
            return 0;
        }

        private static void Print(object oValue)
        {
            Console.WriteLine(JsonConvert.SerializeObject(oValue, Formatting.Indented));
        }
    }
}
