/*
 * Description attribute whose text is a resource key; on the first read of Description the key is
 * replaced with OracleUtility.GetLocalizedString's result, which later reads reuse.
 */
using System;
using System.Resources;
namespace JalroNia.Oracle
{
	[AttributeUsage( AttributeTargets.All )]
		internal sealed class OracleDescriptionAttribute : System.ComponentModel.DescriptionAttribute
	{
		public OracleDescriptionAttribute( string description ) : base( description ) { }
		public override string Description
		{
			get
			{
				if ( !m_replaced ) {
					m_replaced = true;
					DescriptionValue = OracleUtility.GetLocalizedString( base.Description );
				}
				return base.Description;
			}
		}
		private bool m_replaced;
	}
}
