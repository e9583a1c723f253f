using System;
using System.Collections.Generic;
using Newtonsoft.Json;
using CyviVex.ECAPI.Enums;
using CyviVex.ECAPI.Converters;

namespace CyviVex.ECAPI
{
    //  Results are sometimes passed around on their own, but also included in results envelopes of other types
    public class Results<T>: LogDifferently
    {
        /// <summary>
        /// Throws if Values is null, which can only happen for instances built in code, since
        /// "results" is required in JSON.
        /// </summary>
        public override string LogString
        {
            get
            {
                return string.Format("{0} values ({1})", Values.Count, typeof(T).Name);
            }
        }

        [JsonProperty("results", Required = Required.Always)]
        public List<T> Values { get; set; }

    }
}
