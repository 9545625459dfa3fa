/*
 * A designer category attribute whose displayed text is looked up with ValueConverter.GetMessage
 * using the tag given to the constructor.
 */
using System;
using System.ComponentModel;
using Sybase.Client;

namespace Sybase.Client
{
	/// <exclude/> 
	[AttributeUsage(AttributeTargets.All)]
	internal sealed class LocalizedCategoryAttribute : CategoryAttribute 
	{
		public LocalizedCategoryAttribute(string categoryTag) : base(categoryTag) 
		{
		}
		
		protected override string GetLocalizedString(string categoryTag) 
		{
			return ValueConverter.GetMessage(categoryTag);
		}
	}
}
