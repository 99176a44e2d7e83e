/*
 * Holds one parameter's identifying fields and a set of distinct string values, stored as a
 * dictionary keyed by each value.
 */
using System.Collections.Generic;

namespace SelveFen.Forms
{
	public class ParameterValuesItem
	{
		private Dictionary<string, string> parameterValues = new Dictionary<string, string>();

		public string ParameterKey;

		public string ParameterGroup;

		public string ParameterName;

		public Dictionary<string, string>.ValueCollection ParameterValues => parameterValues.Values;

		public ParameterValuesItem(string parameterKey, string parameterGroup, string parameterName)
		{
			ParameterKey = parameterKey;
			ParameterGroup = parameterGroup;
			ParameterName = parameterName;
		}

		public void AddValue(string value)
		{
			// A repeated value overwrites its own entry, and a null value throws because
			// dictionary keys cannot be null.
			parameterValues[value] = value;
		}
	}
}
