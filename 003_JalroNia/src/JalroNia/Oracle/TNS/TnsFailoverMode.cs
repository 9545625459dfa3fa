/*
 * Turns the child entries of a FAILOVER_MODE value into typed fields and writes them back out as a
 * parenthesized entry through ToString. The constructor parses each child as its own TnsValueInfo,
 * and ToString emits only the fields that hold something other than their initial value.
 */
using System;
using System.Text;

/*  FAILOVER_MODE=
        (BACKUP=net_service_name)
        (TYPE={SESSION|SELECT|NONE})
        (METHOD={PRECONNECT|BASIC})
        (RETRIES=number_retries)
        (DELAY=seconds_between_each_retry)
 */
namespace JalroNia.Oracle.TNS
{
	internal class TnsFailoverMode
	{
		internal const string footprint = "$Revision:   1.2  $";

		TnsFailoverType m_type;
		TnsFailoverMethod m_method;
		string m_backup = string.Empty;
		/// <summary>
		/// int.MaxValue means RETRIES was not given, and the same holds for DELAY on the next line;
		/// ToString leaves out either entry while it still holds int.MaxValue.
		/// </summary>
		int m_retries = int.MaxValue;
		int m_delay = int.MaxValue;

		internal TnsFailoverMode(TnsValueInfo failoverMode)
		{
			// Keywords and values are matched case-insensitively. Unknown keywords, and TYPE or
			// METHOD values that match none of the cases, leave the fields as they were.
			foreach (string value in failoverMode.Values)
			{
				TnsValueInfo valueInfo = new TnsValueInfo(value);
				// RETRIES and DELAY go through Int32.Parse, so a non-numeric value throws
				// FormatException out of the constructor.
				if (valueInfo.Equals("BACKUP"))
					m_backup = valueInfo.Value;
				else if (valueInfo.Equals("TYPE"))
				{
					if (valueInfo.ValueEquals("SESSION"))
						m_type = TnsFailoverType.Session;
					else if (valueInfo.ValueEquals("SELECT"))
						m_type = TnsFailoverType.Select;
					else if (valueInfo.ValueEquals("NONE"))
						m_type = TnsFailoverType.None;
				}
				else if (valueInfo.Equals("METHOD"))
				{
					if (valueInfo.ValueEquals("PRECONNECT"))
						m_method = TnsFailoverMethod.Preconnect;
					else if (valueInfo.ValueEquals("BASIC"))
						m_method = TnsFailoverMethod.Basic;
				}
				else if (valueInfo.Equals("RETRIES"))
					m_retries = Int32.Parse(valueInfo.Value);
				else if (valueInfo.Equals("DELAY"))
					m_delay = Int32.Parse(valueInfo.Value);
			}
		}

		internal string Backup
		{
			get{return m_backup;}
		}

		internal TnsFailoverType FailoverType
		{
			get{return m_type;}
		}

		internal TnsFailoverMethod Method
		{
			get{return m_method;}
		}

		internal int Delay
		{
			get{return m_delay;}
		}

		internal int Retries
		{
			get{return m_retries;}
		}

		public override String ToString()
		{
			StringBuilder buffer = new StringBuilder();

			// Example: the children TYPE=SELECT and RETRIES=3 produce
			// "(FAILOVER_MODE=(TYPE=select)(RETRIES=3))". Values are written in lower case
			// whatever case they were parsed in.
			buffer.Append("(FAILOVER_MODE=");
			if (m_type != TnsFailoverType.None)
			{
				buffer.Append("(TYPE=");
				switch (m_type)
				{
					case TnsFailoverType.None:
						buffer.Append("none");
						break;
					case TnsFailoverType.Select:
						buffer.Append("select");
						break;
					case TnsFailoverType.Session:
						buffer.Append("session");
						break;
				}
				buffer.Append(")");
			}
			// Any method other than Default that is not Preconnect is written as basic.
			if (m_method != TnsFailoverMethod.Default)
				buffer.AppendFormat("(METHOD={0})", (m_method == TnsFailoverMethod.Preconnect) ? "preconnect" : "basic");
			if (m_backup != string.Empty)
				buffer.AppendFormat("(BACKUP={0})", m_backup);
			if (m_retries != int.MaxValue)
				buffer.AppendFormat("(RETRIES={0})", m_retries);
			if (m_delay != int.MaxValue)
				buffer.AppendFormat("(DELAY={0})", m_delay);
			buffer.Append(")");

			return buffer.ToString();
		}

	}
}
