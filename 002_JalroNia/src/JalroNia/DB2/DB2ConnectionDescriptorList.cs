/*
 * Builds an ordered list of DB2 server endpoints from a primary host, port and database plus a
 * comma-separated alternate-server string, then hands them out one at a time for connection
 * attempts. A caller reads FirstServer to start a round and NextServer after each failed attempt;
 * FirstServer resets the per-round counters, so it must be read before NextServer. With load
 * balancing, a static seed shared by all instances rotates which entry starts each round. Once
 * every entry has been tried, NextServer sleeps and starts another pass until the retry count is
 * used up, then returns null.
 */
using System;
using System.Collections.Generic;
using System.Data.Common;
using System.Globalization;
using System.Threading;

using MiviTra.Common;

namespace JalroNia.DB2
{
    internal class DB2ConnectionDescriptorList
    {
        internal const string footprint = "$Revision:   1.1  $";    
        private List<DB2ConnectionDescriptor> m_descriptorList;
        /// <summary>
        /// Shared by all instances, so FirstServer reads from any list advance the same starting
        /// point.
        /// </summary>
        private static int m_seed=0;
        /// <summary>
        /// Index of the descriptor most recently returned; NextServer advances it cyclically.
        /// </summary>
        private int m_descriptorIndex;
        private bool m_loadBalance = true;
        /// <summary>
        /// Counts NextServer reads in the current pass; reaching the list size ends the pass.
        /// </summary>
        private int m_numAltServerRequests;
        private int m_numListRetries;
        private int m_connectionRetryCount;
        private int m_connectionRetryDelay;

        internal DB2ConnectionDescriptorList(string host, int port, string database, string alternateServers, bool loadBalancing,int connectionRetryCount,int connectionRetryDelay) 
        {
            string host2;
            int port2;
            string database2;
            int count=0;


            m_loadBalance = loadBalancing;
            m_connectionRetryCount = connectionRetryCount;
            m_connectionRetryDelay = connectionRetryDelay;
            m_descriptorList = new List<DB2ConnectionDescriptor>();  
			// Index 0 always holds the primary server, and alternates follow in the order given.
			m_descriptorList.Add(new DB2ConnectionDescriptor(host, port, database));

            string[] servers;            
            // Entries are separated by commas, and each holds semicolon-separated name=value
            // pairs, e.g. "host=h2;port=50001" or "server=h3:50002;database=D2".
            if(alternateServers != String.Empty)
            {
                servers = alternateServers.Split(',');
                count = servers.Length;
            }
            else
            {
                servers = new String[] {};
            }

            for(int i=1; i<=count; i++) 
            {
                // Each alternate starts from the primary's values, so any key it omits inherits
                // them.
                host2 = host;
				database2 = database;
				port2 = port;

                string[] items = servers[i-1].Split(';');
                foreach(string item in items)
                {
                    if(item.Trim() != string.Empty)
                    {
                        string[] nameValue = item.Split('=');
                        // Items without '=' are skipped, and any text after a second '=' is
                        // dropped; key names are matched case-insensitively.
                        if(nameValue.Length >=2)
						{
						    string name = nameValue[0].Trim().ToLower();
						    if (name == "host")
						    {
							    host2 = nameValue[1];
						    }
						    else if (name == "port")
						    {
							    port2 = ConvertPortStringToInt32(nameValue[1], port);
						    }
						    else if (name == "server")
						    {
						        // "server=h:p" sets host and port together, and a value without a
						        // colon is ignored; this host is lowercased, unlike one given by
						        // the host key.
						        string[] serverInfo = nameValue[1].Split(':');
						        if (serverInfo.Length >= 2)
						        {
						            host2 = serverInfo[0].Trim().ToLower();
						            port2 = ConvertPortStringToInt32(serverInfo[1], port);
						        }
						    }
						    else if (name == "database")
						    {
							    database2 = nameValue[1];
						    }
						}
						
                    }
                }

				m_descriptorList.Add(new DB2ConnectionDescriptor(host2, port2, database2));
            }

            // With no alternates there is nothing to balance across.
            if (count == 0)
            {
                m_loadBalance = false;
            }
        }

        internal DB2ConnectionDescriptor PrimaryServer 
        {
            get
            {
                return m_descriptorList[0];
            }
        }

        internal DB2ConnectionDescriptor FirstServer 
        {
            get
            {
                m_numAltServerRequests = 0;
                m_numListRetries = 0;

                if (m_descriptorList.Count > 1 && m_loadBalance)
                {
                    // Example: seed 7 with 3 entries starts at index 1 and the seed becomes 8;
                    // resetting to 0 at Int32.MaxValue keeps the increment from overflowing.
                    m_descriptorIndex = m_seed % m_descriptorList.Count;

                    if (m_seed == Int32.MaxValue)
                    {
                        m_seed = 0;
                    }
                    else
                    {
                        m_seed++;
                    }
                }
                else
                {
                    m_descriptorIndex = 0;
                }
                
                return (m_descriptorList[m_descriptorIndex]);
            }
        }


        internal DB2ConnectionDescriptor NextServer 
        {
            get
            {
                m_descriptorIndex++;
                m_numAltServerRequests++;

                // Wraps so the walk continues from the start after the last entry.
                if(m_descriptorIndex == m_descriptorList.Count) 
                {
                    m_descriptorIndex = 0;
                }

                // Example with 3 entries and FirstServer at index 1: reads return index 2, then 0;
                // on the third read the index is back at 1 and the pass is complete, so if retries
                // remain it waits m_connectionRetryDelay seconds and returns index 1 to begin a
                // new pass.
                if(m_numAltServerRequests == m_descriptorList.Count)
                {
                    if(m_numListRetries < m_connectionRetryCount)
                    {
                        m_numListRetries ++;
                        m_numAltServerRequests = 0;
                        Thread.Sleep(m_connectionRetryDelay * 1000);
                    }
                    else
                    {

						return null;
                    }
                }

                return (m_descriptorList[m_descriptorIndex]);
            }
        }

        /// <summary>
        /// Parses with the invariant culture; null yields the given default, and unparsable or
        /// out-of-range text becomes an invalid-connection-option error that names the alternate
        /// servers.
        /// </summary>
        private int ConvertPortStringToInt32(string stringValue, int defaultValue)
        {
            if(stringValue == null)
            {
                return defaultValue;
            }

            try
            {
                int intValue = Int32.Parse(stringValue,NumberStyles.Integer,CultureInfo.InvariantCulture);
                return intValue;
            }
            catch(FormatException e)
            {
                throw CEM.CreateInvalidConnectionOptionWithInner("alternate servers",e);
            }
            catch(OverflowException e)
            {
                throw CEM.CreateInvalidConnectionOptionWithInner("alternate servers", e);
            }

        }

    }
}
