// Part of the stand-ins for the satellite file and document servers: a document/literal SOAP 1.1 endpoint
// over the public methods of a service object, in the message shapes of the proxies in src/WrenchSatelliteFileServer
// and src/WrenchSatelliteDocumentServer (namespace http://tempuri.org/, one wrapper element per operation holding the
// parameters; the answer "<operation>Response" holds "<operation>Result" and then the ref parameters). Our own code.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Reflection;
using System.Text;
using System.Xml;
using System.Xml.Serialization;

namespace PelvaNix.StandIns
{
    /// <summary>
    /// Marks a service method whose SOAP operation has another name than the method (the proxies' MessageName).
    /// </summary>
    [AttributeUsage(AttributeTargets.Method)]
    internal sealed class COperationAttribute : Attribute
    {
        public COperationAttribute(string sName)
        {
            Name = sName;
        }

        /// <summary>The operation's name on the wire.</summary>
        public string Name { get; }
    }

    /// <summary>
    /// Dispatches SOAP requests to the methods of a service type.
    /// </summary>
    internal sealed class CSoapEndpoint
    {
        #region Members
        private const string SOAP_NS = "http://schemas.xmlsoap.org/soap/envelope/";
        private const string SERVICE_NS = "http://tempuri.org/";

        /// <summary>One operation: its method and the serializers of its request and answer.</summary>
        private sealed class COperation
        {
            public MethodInfo Method;
            public XmlSerializer Request;
            public XmlSerializer Response;
        }

        private readonly Dictionary<string, COperation> moOperations = new Dictionary<string, COperation>(StringComparer.OrdinalIgnoreCase);
        #endregion

        #region Constructor
        /// <summary>
        /// The operations of the public instance methods the type declares.
        /// </summary>
        public CSoapEndpoint(Type oServiceType)
        {
            XmlReflectionImporter oImporter = new XmlReflectionImporter();
            foreach (MethodInfo oMethod in oServiceType.GetMethods(BindingFlags.Public | BindingFlags.Instance | BindingFlags.DeclaredOnly))
            {
                string sName = oMethod.GetCustomAttribute<COperationAttribute>()?.Name ?? oMethod.Name;
                ParameterInfo[] aoParameters = oMethod.GetParameters();
                XmlReflectionMember[] aoIn = aoParameters.Select(p => Member(p.Name, p.ParameterType)).ToArray();
                List<XmlReflectionMember> oOut = new List<XmlReflectionMember>();
                if (oMethod.ReturnType != typeof(void))
                {
                    oOut.Add(Member(sName + "Result", oMethod.ReturnType));
                }
                oOut.AddRange(aoParameters.Where(p => p.ParameterType.IsByRef).Select(p => Member(p.Name, p.ParameterType)));
                XmlMembersMapping oInMap = oImporter.ImportMembersMapping(sName, SERVICE_NS, aoIn, true);
                XmlMembersMapping oOutMap = oImporter.ImportMembersMapping(sName + "Response", SERVICE_NS, oOut.ToArray(), true);
                XmlSerializer[] aoSerializers = XmlSerializer.FromMappings(new XmlMapping[] { oInMap, oOutMap });
                moOperations[sName] = new COperation { Method = oMethod, Request = aoSerializers[0], Response = aoSerializers[1] };
            }
        }
        #endregion

        #region Public
        /// <summary>
        /// Reads the envelope, calls the operation on the service and answers with its results; an unknown
        /// operation or an exception is answered with a SOAP fault.
        /// </summary>
        public void Handle(HttpListenerContext oContext, object oService)
        {
            string sBody = CHttp.ReadBody(oContext);
            string sOperation = string.Empty;
            try
            {
                using (XmlReader oReader = XmlReader.Create(new StringReader(sBody)))
                {
                    oReader.MoveToContent();
                    oReader.ReadStartElement("Envelope", SOAP_NS);
                    oReader.MoveToContent();
                    if (oReader.LocalName == "Header")
                    {
                        oReader.Skip();
                        oReader.MoveToContent();
                    }
                    oReader.ReadStartElement("Body", SOAP_NS);
                    oReader.MoveToContent();
                    sOperation = oReader.LocalName;
                    if (!moOperations.TryGetValue(sOperation, out COperation oOperation))
                    {
                        Fault(oContext, "The satellite stand-in has no operation " + sOperation + ".");
                        return;
                    }
                    object[] aoValues = (object[])oOperation.Request.Deserialize(oReader);
                    object oResult = oOperation.Method.Invoke(oService, aoValues);
                    List<object> oOut = new List<object>();
                    if (oOperation.Method.ReturnType != typeof(void))
                    {
                        oOut.Add(oResult);
                    }
                    ParameterInfo[] aoParameters = oOperation.Method.GetParameters();
                    oOut.AddRange(aoParameters.Where(p => p.ParameterType.IsByRef).Select(p => aoValues[p.Position]));
                    Answer(oContext, oOperation.Response, oOut.ToArray());
                }
            }
            catch (Exception oException)
            {
                Exception oInner = oException is TargetInvocationException && oException.InnerException != null ? oException.InnerException : oException;
                Fault(oContext, sOperation + ": " + oInner.Message);
            }
        }
        #endregion

        #region Private
        /// <summary>
        /// A member of a wrapper element, typed as the parameter (without its by-ref).
        /// </summary>
        private static XmlReflectionMember Member(string sName, Type oType)
        {
            return new XmlReflectionMember { MemberName = sName, MemberType = oType.IsByRef ? oType.GetElementType() : oType };
        }

        /// <summary>
        /// Writes the envelope with the answer's wrapper element.
        /// </summary>
        private static void Answer(HttpListenerContext oContext, XmlSerializer oSerializer, object[] aoValues)
        {
            using (MemoryStream oStream = new MemoryStream())
            {
                using (XmlWriter oWriter = XmlWriter.Create(oStream, new XmlWriterSettings { Encoding = new UTF8Encoding(false) }))
                {
                    oWriter.WriteStartElement("soap", "Envelope", SOAP_NS);
                    oWriter.WriteAttributeString("xmlns", "xsi", null, "http://www.w3.org/2001/XMLSchema-instance");
                    oWriter.WriteAttributeString("xmlns", "xsd", null, "http://www.w3.org/2001/XMLSchema");
                    oWriter.WriteStartElement("soap", "Body", SOAP_NS);
                    oSerializer.Serialize(oWriter, aoValues);
                    oWriter.WriteEndElement();
                    oWriter.WriteEndElement();
                }
                CHttp.Write(oContext, 200, "text/xml; charset=utf-8", oStream.ToArray());
            }
        }

        /// <summary>
        /// Answers with a SOAP fault carrying the text.
        /// </summary>
        private static void Fault(HttpListenerContext oContext, string sText)
        {
            string sFault = "<?xml version=\"1.0\" encoding=\"utf-8\"?><soap:Envelope xmlns:soap=\"" + SOAP_NS + "\"><soap:Body><soap:Fault>"
                + "<faultcode>soap:Server</faultcode><faultstring>" + System.Security.SecurityElement.Escape(sText) + "</faultstring>"
                + "</soap:Fault></soap:Body></soap:Envelope>";
            CHttp.Write(oContext, 500, "text/xml", sFault);
        }
        #endregion
    }
}
