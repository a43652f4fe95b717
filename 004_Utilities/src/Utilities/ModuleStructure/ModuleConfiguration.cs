/*
 * Holds a list of opened function tags; persistence comes from XmlSerializableBase.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Serialization;
using System.Linq.Expressions;
using CommonLib;
using Utilities.XmlParsing;

namespace Utilities.ModuleStructure
{
    public class ModuleConfiguration : XmlSerializableBase<ModuleConfiguration>
    {
        private List<string> functionTags = new List<string>();
        public List<string> FunctionTags
        {
            get { return functionTags; }
            set { functionTags = value; }
        }
        /// <summary>
        /// The lookup is on Data.FunctionTags with List.Contains, an exact, case-sensitive match.
        /// </summary>
        public bool IsFunctionOpened(string functionTag)
        {
            return Data.FunctionTags.Contains(functionTag);
        }
    }
}
