using System;
using System.Collections;

/*  The Rules:
    
    [(DESCRIPTION_LIST=] 
              (LOAD_BALANCE={ON|OFF})
        (DESCRIPTION= 
        (SOURCE_ROUTE={ON|OFF})
        (ADDRESS=
            [(PROTOCOL=TCP)]
            [(HOST=host_addr)]
            [(PORT=port_num)]
        [(ADDRESS=...)]
  |
        [description 3=...]
    )[)]

 */

namespace JalroNia.Oracle.TNS
{
	internal class TnsDescriptionList
	{
		#region Data Members

		internal const string footprint = "$Revision:   1.7  $";

		bool m_failover = true;
		bool m_loadBalance = true;
		ArrayList m_descriptorList = new ArrayList();
		bool m_sourceRoute;

		#endregion

		#region private Constructors

		/// <summary>
		/// Returns a list built from one connect string value: a DESCRIPTION_LIST keeps all its
		/// descriptions, a bare DESCRIPTION becomes a list of one; any other keyword throws.
		/// </summary>
		internal static TnsDescriptionList Create(string netServiceName, string section)
		{
			TnsDescriptionList tnsDescriptionList = null;
			TnsValueInfo valueInfo = new TnsValueInfo(section);
			if (valueInfo.Equals("DESCRIPTION_LIST"))
				tnsDescriptionList = new TnsDescriptionList(valueInfo);
			else if (valueInfo.Equals("DESCRIPTION"))
			{
				TnsDescription tnsDescription = new TnsDescription(valueInfo);
				tnsDescriptionList = new TnsDescriptionList(tnsDescription);
			}
			else
				throw OEM.NoTcpAddressFound(netServiceName);
			return tnsDescriptionList;
		}

		internal TnsDescriptionList(TnsDescription descriptor)
		{
			m_descriptorList.Add(descriptor);
		}

		internal TnsDescriptionList()
		{
			// A single description with no host, port, service name, SID or server type; Failover
			// and LoadBalance keep their default of true.
			TnsDescription tnsDescription = new TnsDescription(null, null, null, null, null);
			m_descriptorList.Add(tnsDescription);
		}

		// Called when user provides all TNS Names description on the 
		// connection string 
		internal TnsDescriptionList(string host, string port, string serviceName, string sid,string serverType, string alternateServers, string loadBalancing)
		{
			TnsDescription mainDescription = new TnsDescription(host, port, serviceName, sid,serverType);
			m_descriptorList.Add(mainDescription);

			if (alternateServers!=null)
			{
					
				//there are alternate servers specified
				string [] alternateServersList=new string[0];

				//alternate servers are specified by a ',' separated list of key value pairs
				//for each server.  the keys are the same as the existing connection string
				//keys
				if (alternateServers!=String.Empty)
					alternateServersList=alternateServers.Split(',');

				//for each alternate server:
				foreach (string alternateServer in alternateServersList)
				{
					// Each alternate server starts from a fresh copy of the main settings, so keys
					// it leaves out fall back to the main host, port, service name, SID and server
					// type.
					mainDescription = new TnsDescription(host, port, serviceName, sid,serverType);

					//replace the host/port/service name/sid in the main connect descriptor
					//with the same value from this iteration of the loop.  use other/default
					//description values for the remaining server's connection data
					TnsAddress tnsAddress = mainDescription.GetFirstTCPAddress();
					TnsConnectData connectData=mainDescription.ConnectData;

					//split each server "key=value" up by ';'
					string [] serverKeyValues = alternateServer.Split(';');

					// An entry such as "host=db2;port=1522" yields two pairs; blank pairs and
					// pairs with no '=' are skipped, and unknown keys are ignored.
					foreach (string serverKeyValuePair in serverKeyValues)
					{
						//split the "key=value up by '='
						if (serverKeyValuePair.Trim() != String.Empty) {
							string [] keyValue = serverKeyValuePair.Split('=');
							if (keyValue.Length >= 2) {
								// Only the key is trimmed and lowercased; the value is used as
								// given, and Int32.Parse throws on a port that is not a number.
								string key = keyValue[0].Trim().ToLower(); 
								string val = keyValue[1];

								//for key=value pairs that are recognized, replace the 
								//appropriate value in the main description with the new
								//server-specific value
								if (key == "host")
									tnsAddress.Host = val;
								
								else if (key == "port")
									tnsAddress.Port = Int32.Parse(val);
								
								else if (key == "sid") {
									// Setting the SID clears the service name, and the reverse, so
									// only the value given for this server is kept.
									connectData.SID = val;
									connectData.ServiceName = String.Empty;
								}
								
								else if (key == "service name") {
									connectData.ServiceName = val;
									connectData.SID = String.Empty;
								}

								else if(key == "server type") {
									connectData.ServerType = TnsConnectData.ParseServerType(val);
								}
							}
						}
					}
					// Add alternate server description to the description list
					m_descriptorList.Add(mainDescription);


				}

				// Get Load Balancing details
				m_loadBalance = loadBalancing != null && System.Boolean.Parse(loadBalancing);
				
			}
			else
				m_loadBalance = false;

		} // TnsDescriptionList

		/// <summary>
		/// Parameters inside a DESCRIPTION_LIST may come in any order; keywords not handled here
		/// are ignored.
		/// </summary>
		internal TnsDescriptionList(TnsValueInfo descriptorList)
		{
			foreach (string desc in descriptorList.Values)
			{
				TnsValueInfo valueInfo = new TnsValueInfo(desc);
				if (valueInfo.Equals("DESCRIPTION"))
				{
					TnsDescription descriptor = new TnsDescription(valueInfo);
					m_descriptorList.Add(descriptor);
				}
				else if (valueInfo.Equals("FAILOVER"))
					m_failover = valueInfo.GetBoolValue();
				else if (valueInfo.Equals("LOAD_BALANCE"))
					m_loadBalance = valueInfo.GetBoolValue();
				else if (valueInfo.Equals("SOURCE_ROUTE"))
					m_sourceRoute = valueInfo.GetBoolValue();
			}
		}

		#endregion 
		#region Public Properties

		internal bool Failover
		{
			get{return m_failover;}
		}

		internal bool LoadBalance
		{
			get{return m_loadBalance;}
		}

		internal ArrayList DescriptorList
		{
			get{return m_descriptorList;}
		}

		internal bool SourceRoute
		{
			get{return m_sourceRoute;}
		}

		#endregion

		#region Public Methods

		/// <summary>
		/// Adds addresses to descriptors, starting at seed modulo the count when load balancing and
		/// wrapping round so each description is visited once. Example: seed 7 with 3 descriptions
		/// visits 1, 2, 0.
		/// </summary>
		internal void CollectConnectDescriptors(int seed, ArrayList descriptors, string netServiceName)
		{
			// With source routing on, nothing is collected, so an empty descriptors list makes no
			// exception here.
			if (m_sourceRoute)
				return;

			// An empty list adds nothing, and the check at the end reports it.
			if (m_descriptorList.Count != 0)
			{
			int descriptorIndex = 0;
			int nhits = 0;

			if (m_loadBalance)
				descriptorIndex = seed % m_descriptorList.Count;

			int index = descriptorIndex;
			do
			{
				TnsDescription tnsDescription = (TnsDescription)m_descriptorList[index];
				int count = descriptors.Count;
				tnsDescription.CollectConnectDescriptors(seed, descriptors);
				// Without failover, stops at the first description that added any address.
				if (!m_failover && count != descriptors.Count)
					break;
				if (index + 1 == m_descriptorList.Count)
					index = 0;
				else
					++index;
				++nhits;
			} while (nhits < m_descriptorList.Count);
			}
			// Throws only when no description added an address, counting what was in descriptors
			// before the call.
			if (descriptors.Count == 0)
				throw OEM.NoTcpAddressFound(netServiceName);

		} // collectConnectDescriptors

		#endregion

	} // TnsDescriptionList
} // JalroNia.Oracle.TNS
