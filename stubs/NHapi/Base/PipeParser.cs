// Stand-in for nHapi's NHapi.Base.Parser.PipeParser (nHapi is not served by the NuGet registry here).
using System;
using NHapi.Base.Model;

namespace NHapi.Base.Parser
{
    public class PipeParser
    {
        /// <summary>
        /// The message class for a structure name and version: ("ORM_O01", "2.4") gives NHapi.Model.V24.Message.ORM_O01.
        /// </summary>
        public IMessage InstantiateMessage(string theName, string theVersion, bool isExplicit)
        {
            Type type = typeof(PipeParser).Assembly.GetType("NHapi.Model.V" + theVersion.Replace(".", "") + ".Message." + theName, true);
            return (IMessage)Activator.CreateInstance(type);
        }
    }
}
