/*
 * Gives a property a DataIndex; the attribute is allowed only on properties.
 */
using System;

namespace Brisalia.Auth.Contracts.Reports
{
	[AttributeUsage(AttributeTargets.Property)]
	public class ReportDataAttribute : Attribute
	{
		public int DataIndex { get; set; }
	}
}
