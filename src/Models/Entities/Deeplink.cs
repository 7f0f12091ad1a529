/*
 * Parsed deep link holding the absolute text, scheme, query and a list of key/value parameters
 * searched by key.
 */
using System.Collections.Generic;
using Selririx.Moefan.Utils.Extensions;

namespace Selririx.Moefan.Models.Entities
{
    public class Deeplink
    {
        public class Parameter
        {
            public string key;
            public string value;

            public Parameter()
            {
            }

            public Parameter(string key, string value)
            {
                this.key = key;
                this.value = value;
            }
        }

        public string absolute;
        public string scheme;
        public string query;
        public List<Parameter> parameters;

        /// <summary>
        /// Returns null when parameters is unset or no key matches; with duplicate keys List.Find
        /// returns the first one.
        /// </summary>
        public Parameter FindParameter(string key)
        {
            if (this.parameters == null)
            {
                return null;
            }
            return this.parameters.Find((p) => p.key == key);
        }
    }
}
