/*
 * Gives enums a DisplayName extension that returns the text of this namespace's
 * DisplayNameAttribute when the member's field carries one, and the member's own name otherwise.
 */
using System;

namespace System.Data.SqlCompactDatabase
{
	public static class EnumExtensions
	{
		public static string DisplayName(this Enum value)
		{
			// The field is found by value.ToString(), so the value must be a single named member.
			DisplayNameAttribute[] attributes = (DisplayNameAttribute[])value.GetType().GetField(value.ToString()).GetCustomAttributes(typeof(DisplayNameAttribute), false);
			return attributes.Length > 0 ? attributes[0].Name : value.ToString();
		}
	}
        
	[AttributeUsage(AttributeTargets.Field, AllowMultiple=false)]
	internal class DisplayNameAttribute : Attribute 
	{
		private string name;
		public DisplayNameAttribute(string name) { this.name = name;  }
		public string Name {  get { return name; } }
	}
}
