using System;
using System.Collections.Specialized;
using System.Net;
using System.IO;
using System.Text;
using MiviTra.Common;
using Microsoft.Win32;

/*  [tnsnames.ora]  Network Configuration File:

	# TNSNAMES.ORA Network Configuration File:
	NET_SERVICE_NAME=
	(DESCRIPTION=
		(ADDRESS=
			[(PROTOCOL=TCP)]
			(HOST=host_addr)
			(PORT=port_num))
			[(CONNECT_DATA=
				(SERVICE_NAME=service_name)
				(INSTANCE_NAME=instance_name))]
	[NET_SERVICE_NAME...]
 */

namespace JalroNia.Oracle.TNS
{
	internal class TnsFile
	{
		#region Data Members
		internal const string footprint = "$Revision:   1.11  $";

		StreamReader m_tnsReader;
		Stream m_webStream;
		WebClient m_wbc = new WebClient();


		static string s_tnsNamesFile;

		#endregion

		#region Static Methods

		/// <summary>
		/// Opens the first readable file in the comma-separated list, finds the entry for
		/// netServiceName and parses it. InvalidOperationException and ArgumentException go out
		/// unchanged; any other error becomes a parse error. The file is closed on every path.
		/// </summary>
		internal static TnsDescriptionList CreateDescriptorList(string netServiceName, string tnsNames, int connectionRetryCount, int connectionRetryDelay)
		{
			TnsFile tnsFile = new TnsFile();
			TnsDescriptionList tnsDescriptionList = null;
			string [] tnsNamesList = GetTnsNamesFilesList(tnsNames);

			try
			{
				tnsFile.open(tnsNamesList, connectionRetryCount, connectionRetryDelay);
				string section = tnsFile.getServerSection(netServiceName);
				tnsDescriptionList = TnsDescriptionList.Create(netServiceName, section);
			}
			catch (InvalidOperationException)
			{
				throw;
			}
			catch (ArgumentException)
			{
				throw;
			}
			catch (Exception e)
			{
				throw OEM.UnableToParseTnsNamesFile(e);
			}
			finally
			{
				tnsFile.close();
			}

			return tnsDescriptionList;
		}

		internal static string[] CreateNetServiceNameList (string tnsNames)
		{
			TnsFile tnsFile = new TnsFile();
			string[] lstNetServiceName= null;
			try
			{
                // An empty or null path falls back to the tnsnames.ora path found through the
                // registry.
                if (tnsNames == null || tnsNames == string.Empty)
                {
                    tnsNames = GetTNSNamesPathFromRegistry();
                }
				//tnsNames will be the path on the web or a local physical path
				tnsFile.openStream(tnsNames);
				lstNetServiceName = tnsFile.GetNetServiceNames();
			}
			finally
			{
				tnsFile.close();
			}
			return lstNetServiceName;
		}

		/// <summary>
		/// Tries each path in order and keeps the first one that opens. After every path fails it
		/// waits connectionRetryDelay seconds and tries again. It gives up after
		/// connectionRetryCount retries and throws the error from the first path that failed. A
		/// retry count of 0 makes one pass with no wait.
		/// </summary>
		private void open(string [] tnsNamesList, int connectionRetryCount, int connectionRetryDelay)
		{
			int retries = 0;
			Exception missingTnsNamesException = null;

			while(true)
			{
				foreach (string tnsNames in tnsNamesList)
				{
					//tnsNames will be the path on the web or a local physical path
					try
					{
                        openStream(tnsNames);
					}
					catch (Exception e)
					{
                        if (missingTnsNamesException == null)
						{
							//we'll pass back the exception from the first tnsnames file that we encounter
							missingTnsNamesException = e;
						}
						continue;
					}
					return; //out of while
				}

				//we're here because all of the tnsnames files specified can't be found, retry and or exception out
				++retries;

				if (retries > connectionRetryCount)
				{
					//retries have expired, throw the exception for the first tnsnames file we found missing
					throw missingTnsNamesException;
				}

				//retry with delay of x seconds
				System.Threading.Thread.Sleep(connectionRetryDelay * 1000);
			} //while( ... )
		}

		private void openStream(string tnsNames)
		{
			try
			{
				// WebClient.OpenRead handles both URLs and local file paths.
				m_webStream = m_wbc.OpenRead(tnsNames);
				m_tnsReader = new StreamReader(m_webStream);
			}
			catch (Exception e)
			{
				throw OEM.TnsNamesAccessError(tnsNames, e);
			}
		}

		private void close()
		{
			if (m_tnsReader != null)
			{
				m_tnsReader.Close();
				m_tnsReader = null;
			}
			if (m_webStream != null)
			{
				m_webStream.Close();
				m_webStream = null;
			}
		}

		/// <summary>
		/// The result is cached in a static field on the first call and never read again. It is the
		/// ORACLE_HOME network\admin path when that registry value exists, and the bare file name
		/// otherwise.
		/// </summary>
		internal static string GetTNSNamesPathFromRegistry()
		{
            if (s_tnsNamesFile == null)
            {
                string oracleHome = null;
                string tnsNamesFile = "tnsnames.ora";
                string oracleKeyFileString = GetOracleKeyFileString();
                RegistryKey localMachine=Registry.LocalMachine;
                RegistryKey rKey = localMachine.OpenSubKey(oracleKeyFileString);
                if (rKey != null)
                {
                    oracleHome = (string)rKey.GetValue("ORACLE_HOME");
                }
                if (oracleHome != null)
                {
                    tnsNamesFile = oracleHome + @"\network\admin\tnsnames.ora";
                }
                s_tnsNamesFile = tnsNamesFile;
            }
            return s_tnsNamesFile;
		}

		/// <summary>
		/// Returns the first line of the first Oracle.key file found on PATH, or the built-in key
		/// when none is found or any error occurs.
		/// </summary>
		private static string GetOracleKeyFileString()
		{
                string keyValueString = @"Software\Oracle\KEY_OraClient10g_home1";
		    try
		    {
                bool keyPathFound = false;
                string completeFilename=null;

                //Ideally we would call PathRelativePathTo or some such to get Path.Combine to throw
                //exceptions for invalid paths, but since there is no PathRelativePathTo in .Net 1.1
                //The workaround is to figure out if the directory and filename are correct by
                //checking them that they exist.

                string path = System.Environment.GetEnvironmentVariable("PATH");
                string[] dirs=path.Split(';');                
                foreach (String dir in dirs)
                {
                    if (dir != String.Empty)
                    {
                        String dirStripped;
                        // A PATH entry in quotes has the outer quotes removed and doubled quotes
                        // turned into single quotes, for example "C:\a""b" becomes C:\a"b.
                        if (dir.Length>2 && dir[0]=='\"'  && dir[dir.Length-1]=='\"') 
                        {
                            dirStripped=dir.Substring(1, dir.Length-2);
                            dirStripped=dirStripped.Replace("\"\"", "\""); //unescape quote
                        }
                        else
                            dirStripped=dir;

                        try 
                        {
                            completeFilename=System.IO.Path.Combine(dirStripped, "Oracle.key");
                        }
                        catch (Exception ex)
                        {
                            CommonTrace.TraceExceptionWithoutRethrow(ex);
                            continue;
                        }

                        if (File.Exists(completeFilename))
                        {
                            keyPathFound = true;
                            break;
                        }
                    }
                }
                if (keyPathFound)
                {
                    using (StreamReader oraKeyReader = File.OpenText(completeFilename))
                    { 
                        keyValueString = oraKeyReader.ReadLine();
                    }
                }
		    }
            //If anything went wrong, use the default saved
			catch (Exception exception)
			{
                //log the exception
                CommonTrace.TraceExceptionWithoutRethrow(exception);                
			}
            return keyValueString;
        }

		/// <summary>
		/// Finds the entry whose name matches serverName, ignoring case. Its value is the text
		/// after '=' plus any following lines that start with whitespace or '('. Comment and blank
		/// lines are skipped. Reaching end of file first throws ServerNameNotFound.
		/// </summary>
		private string getServerSection(string serverName)
		{
			bool found=false;
			StringBuilder sb = new StringBuilder();

			do
			{
				string line = m_tnsReader.ReadLine();
				if (line == null) 
					throw OEM.ServerNameNotFound(serverName);
				// Lines that start with whitespace belong to another entry's value, so they are
				// skipped while searching.
				if (line == String.Empty || line[0] == '#' || Char.IsWhiteSpace(line[0]))
					continue;
				int pos = line.IndexOf('=');
				// A top-level line with no '=' makes the whole file fail to parse.
				if (pos < 0)
					throw OEM.UnableToParseTnsNamesFile(null);

				String name = line.Substring(0, pos).Trim();
				if (String.Compare(serverName, name, true) == 0)
				{
					sb.Append(line.Substring(pos+1));
					bool endOfSection = false;
					do
					{
						line = m_tnsReader.ReadLine();
						if (line == null) break;
						if (line == String.Empty || line[0] == '#')
							continue;
						if (Char.IsWhiteSpace(line[0]) || line[0] == '(')
							sb.Append(line);
						else
							endOfSection = true;
					} while (!endOfSection);
					found = true;
				}
			} while (!found);
			
			return TnsValueInfo.StripParens(sb.ToString());
		} // server

		private string[] GetNetServiceNames()
		{
			StringCollection sc = new StringCollection();

			string line = m_tnsReader.ReadLine();

			while ( line != null )
			{
				if (line != String.Empty && line[0] != '#' && !Char.IsWhiteSpace(line[0]))
				{
					int pos = line.IndexOf('=');
					// A top-level line with no '=' gives pos -1, so Substring throws here.
					String name = line.Substring(0, pos).Trim();
					sc.Add(name);
				}
				line = m_tnsReader.ReadLine();
			}
			int i=0;
			string[] netServiceNameList = new string[sc.Count];
			foreach (String s in sc)
			{
				netServiceNameList[i++] = s;
			}
			return netServiceNameList;
		}

		private static string[] GetTnsNamesFilesList(string tnsNames)
		{
			//if the user specified tnsNames without a starting path, use the full path from the
            //registry 
            if(tnsNames == "")
            {
                tnsNames = TnsFile.GetTNSNamesPathFromRegistry();
                return new string[1] {tnsNames};
            }
            else
            {
				// Paths are split on ',' without trimming, so spaces after commas stay part of
				// each path.
				return tnsNames.Split(',');
            }
		}

		#endregion
	}
}
