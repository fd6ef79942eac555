/*
 * Treats null, empty and whitespace-only strings as empty.
 */
using System;

namespace My
{
	internal class StringHelper
	{
		public static bool IsEmpty (string str) 
		{
			if (str == null) 
			{
				return true;
			}
			if (str.Trim().Length == 0) 
			{
				return true;
			}
			return false;
		}
	}
}
