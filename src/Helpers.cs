/*
 * Extension helpers that build the string-to-string parameter dictionaries used by requests. They
 * merge explicit values over additional ones, add required or optional fields, and flatten an
 * object's properties into name/value pairs.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Evritro.IdentityModel.Extensions;

namespace Evritro.IdentityModel
{
    public static class Helpers
    {
        /// <summary>
        /// Combines two dictionaries with explicit values winning, so {a:1} merged with {a:2,b:3}
        /// gives {a:1,b:3}.
        /// </summary>
        public static IDictionary<string, string> Merge(
            this IDictionary<string, string> explicitValues,
            IDictionary<string, string> additionalValues = null)
        {
            if (explicitValues == null)
            {
                // With no explicit values, the additional dictionary, possibly null, is returned
                // as is rather than copied.
                return additionalValues;
            }
            // When there is nothing to add, the caller's own instance comes back, so later edits
            // to the result also change explicitValues.
            IDictionary<string, string> merged = explicitValues;
            if (additionalValues != null)
            {
                // Only keys missing from the explicit set are appended, so ToDictionary never
                // receives a duplicate key.
                merged = explicitValues.Concat(
                    additionalValues.Where(add => !explicitValues.ContainsKey(add.Key))).ToDictionary(
                    final => final.Key,
                    final => final.Value);
            }

            return merged;
        }

        /// <summary>
        /// Adds the pair; a missing value throws ArgumentException naming the key, so a request
        /// without a required field fails before anything is sent.
        /// </summary>
        public static void AddRequired(this IDictionary<string, string> parameters, string key, string value)
        {
            if (value.IsMissing())
            {
                throw new System.ArgumentException("A value is required for " + key, key);
            }

            parameters.Add(key, value);
        }

        /// <summary>
        /// Adds the pair only when the value is present, so no blank field is sent.
        /// </summary>
        public static void AddOptional(this IDictionary<string, string> parameters, string key, string value)
        {
            if (value.IsPresent())
            {
                parameters.Add(key, value);
            }
        }

        /// <summary>
        /// Flattens the properties returned by GetRuntimeProperties into pairs, so an object with
        /// scope "a" and n 2 becomes {scope:"a", n:"2"}.
        /// </summary>
        public static Dictionary<string,string> ObjectToDictionary(
            this object values)
        {
            if (values == null)
            {
                return null;
            }

            // An existing Dictionary<string,string> is returned itself, not copied or reflected
            // over.
            var dictionary = values as Dictionary<string, string>;
            if (dictionary != null)
            {
                return dictionary;
            }

            dictionary = new Dictionary<string, string>();
            foreach (var property in values.GetType().GetRuntimeProperties())
            {
                // string.Format turns a null property value into an empty string, so null and
                // empty properties are both dropped by the check below.
                var value = string.Format("{0}", property.GetValue(values));
                if (!string.IsNullOrEmpty(value))
                {
                    dictionary.Add(property.Name, value);
                }
            }
            return dictionary;
        }
    }
}
