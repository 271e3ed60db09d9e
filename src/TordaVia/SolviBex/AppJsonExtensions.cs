/*
 * Adds a Hashtable extension method that returns XJson.jsonEncode's string result.
 */
using System.Collections;
using UnityEngine;

namespace TordaVia.SolviBex
{
	public static class AppJsonExtensions
	{
		public static string toJsonString(this Hashtable obj)
		{
			return XJson.jsonEncode(obj);
		}
	}
}
