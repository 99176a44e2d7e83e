/*
 * Indexes parameter values first by a key built from a family id and an optional type name, then
 * by parameter key, with each ParameterValuesItem gathering that parameter's distinct values. Add
 * creates both levels on demand; the getters only read.
 */
using System.Collections.Generic;

namespace SelveFen.Forms
{
	public class ParameterValuesCollection
	{
		private Dictionary<string, Dictionary<string, ParameterValuesItem>> valuesOfProperties = new Dictionary<string, Dictionary<string, ParameterValuesItem>>();

		public ParameterValuesCollection()
		{
		}

		public void Add(int mepFamilyID, string typeName, string parameterKey, string parameterGroup, string parameterName, string parameterValue)
		{
			Dictionary<string, ParameterValuesItem> dictionary = null;
			// An id of 12 with type "A" gives "12|A", while a null or empty type gives just "12";
			// the getter must build the key the same way to find it.
			string key = "" + mepFamilyID;
			if (!string.IsNullOrEmpty(typeName))
			{
				key = key + "|" + typeName;
			}
			if (!valuesOfProperties.TryGetValue(key, out dictionary))
			{
				dictionary = new Dictionary<string, ParameterValuesItem>();
				valuesOfProperties[key] = dictionary;
			}
			ParameterValuesItem parameterValuesItem = null;
			if (!dictionary.TryGetValue(parameterKey, out parameterValuesItem))
			{
				parameterValuesItem = new ParameterValuesItem(parameterKey, parameterGroup, parameterName);
				dictionary[parameterKey] = parameterValuesItem;
			}
			parameterValuesItem.AddValue(parameterValue);
		}

		public Dictionary<string, ParameterValuesItem> GetValuesDictionary(int mepFamilyID, string typeName)
		{
			string key = "" + mepFamilyID;
			if (!string.IsNullOrEmpty(typeName))
			{
				key = key + "|" + typeName;
			}
			Dictionary<string, ParameterValuesItem> value = null;
			if (valuesOfProperties.TryGetValue(key, out value))
			{
				return value;
			}
			// The empty dictionary returned for an unknown key is not stored, so entries added to
			// it are not kept in the collection.
			return new Dictionary<string, ParameterValuesItem>();
		}

		public ParameterValuesItem GetValuesItem(int mepFamilyID, string typeName, string parameterKey)
		{
			ParameterValuesItem value = null;
			Dictionary<string, ParameterValuesItem> valuesDictionary = GetValuesDictionary(mepFamilyID, typeName);
			if (valuesDictionary.TryGetValue(parameterKey, out value))
			{
				return value;
			}
			return null;
		}
	}
}
