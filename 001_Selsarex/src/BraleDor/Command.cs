using System;

namespace BraleDor
{
	/// <summary>
	/// Only methods take this attribute, at most once each, so a method has one command name.
	/// </summary>
	[AttributeUsage(AttributeTargets.Method, AllowMultiple = false)]
	public class CommandAttribute : Attribute
	{
		public string Name { get; }
		public string Description { get; }

		/// <summary>
		/// Class Constructor
		/// </summary>
		/// <param name="name">Name of command</param>
		/// <param name="description">Command Description</param>
		public CommandAttribute(string name, string description = "")
		{
			this.Name = name;
			// Empty unless a description is passed.
			this.Description = description;
		}
	}
}
