/*
 * Builds the ordered list of servers a connection may try from a primary host, port and database
 * plus an alternate-server string, and hands those servers out one at a time. Reading
 * HostProperties picks the starting server and resets the retry counters. When alternates exist
 * and rotation is on, the start rotates through a counter shared by every pool. NextHost then
 * steps forward through the list and wraps round. It sleeps between full passes and returns null
 * once the allowed passes are used up. The file also holds the endpoint holder and a description
 * attribute whose text is looked up through string resources on first read.
 */
using System;
using System.Collections.Generic;
using System.Data.Common;
using System.Globalization;

using Database.Common;
using JalroNia.DB2.DRDA;
using CommonExceptionFactory = Database.Common.ExceptionFactory;

namespace JalroNia.DB2
{
/// <summary>
/// Host, port and database of one server a connection can be made to.
/// </summary>
internal class ServerEndpoint
{
    internal const string EndpointRevision = "$Revision:   1.1.6.0  $";

    // ---- Instance fields ----------------------------------------

    private int port;
    private string host;
    private string database;

    // ---- Constructors -------------------------------------------

    internal ServerEndpoint(string host, int port, string database)
    {
        this.port = port;
        this.host = host;
        this.database = database;
    }

    // ---- Instance properties ------------------------------------

    internal string Database
    {
        get
        {
            return this.database;
        }
    }

    internal string Host
    {
        get
        {
            return this.host;
        }
    }

    internal int Port
    {
        get
        {
            return this.port;
        }
    }
}

/// <summary>
/// The primary server and the alternate servers of a connection string,
/// with the order in which they are tried.
/// </summary>
internal class ServerPool
{
    internal const string ServerPoolRevision = "$Revision:   1.1.6.0  $";

    // ---- Static fields ------------------------------------------

    static int hostIndex = 0;

    // ---- Instance fields ----------------------------------------

    List<ServerEndpoint> hosts;
    /// <summary>
    /// Index in hosts of the server handed out last; NextHost steps forward from it.
    /// </summary>
    private int normalIndex;
    /// <summary>
    /// NextHost steps taken in the current pass; reaching hosts.Count ends the pass.
    /// </summary>
    private int retryCount;
    /// <summary>
    /// Passes restarted after a sleep so far, compared against maxRetryAttempts.
    /// </summary>
    private int retryAttempt;
    private int maxRetryAttempts;
    private int retryIntervalInSeconds;
    /// <summary>
    /// Rotation of the starting server is on only when rrs is true and at least one alternate is
    /// given.
    /// </summary>
    private bool enableSyspendOnOpen = true;

    // ---- Constructors -------------------------------------------

    internal ServerPool(string primaryHost, int primaryPort, string primaryDB,
               string altHostStr, bool rrs, int maxRetries, int retryInterval)
    {
        int altCount = 0; // number of key value pair of alternate servers

        this.enableSyspendOnOpen = rrs;
        this.maxRetryAttempts = maxRetries;
        this.retryIntervalInSeconds = retryInterval;

        hosts = new List<ServerEndpoint>();

        // The primary is always entry 0, so alternates sit at index 1 onward in string order.
        hosts.Add(new ServerEndpoint(primaryHost, primaryPort, primaryDB));

        // Entries are split on ',' and each holds ';'-separated key=value pairs, e.g.
        // "host=b;port=50001,server=c:50002" gives (b, 50001, primaryDB) and (c, 50002,
        // primaryDB); an empty string adds none.
        if (altHostStr != string.Empty)
        {
            string[] hp;
            string[] alternates = altHostStr.Split(',');
            altCount = alternates.Length;

            for (int i = 1; i <= altCount; ++i)
            {
                // Each alternate starts from the primary's values, so any key it omits inherits
                // them; unknown keys and text without '=' are ignored.
                string currentHost = primaryHost;
                string currentDB = primaryDB;
                int currentPort = primaryPort;
                string[] currentHostKeyValuePairs = alternates[i - 1].Split(';');

                foreach (string keyValue in currentHostKeyValuePairs)
                {
                    if (keyValue.Trim() != String.Empty)
                    {
                        string[] pair = keyValue.Split('=');
                        if (pair.Length >= 2)
                        {
                            // Only the key is trimmed and lowercased, so keys match in any case
                            // while host and database values are kept as written.
                            string value = pair[0].Trim().ToLower();
                            if (value == "host")
                            {
                                currentHost = pair[1];
                            }
                            else if (value == "port")
                            {
                                // A port that is not a valid Int32 throws an invalid connection
                                // option error rather than falling back.
                                currentPort = ConvertToInt(pair[1], primaryPort);
                            }
                            else if (value == "server")
                            {
                                // A server value has the form host:port; its host is trimmed and
                                // lowercased, and a value without ':' changes nothing.
                                hp = pair[1].Split(':');
                                if (hp.Length >= 2)
                                {
                                    currentHost = hp[0].Trim().ToLower();
                                    currentPort = ConvertToInt(hp[1], primaryPort);
                                }
                            }
                            else if (value == "database")
                            {
                                currentDB = pair[1];
                            }
                        }
                    }
                }

                this.hosts.Add(new ServerEndpoint(currentHost, currentPort, currentDB));
            }
        }

        if (altCount == 0)
        {
            // if no alternate servers, turn off syspend and close
            this.enableSyspendOnOpen = false;
        }
    }

    // ---- Instance properties ------------------------------------

    internal ServerEndpoint AlternateHostProperties
    {
        get
        {
            // Returns entry 0, which is the primary endpoint.
            return hosts[0];
        }
    }

    internal ServerEndpoint HostProperties
    {
        get
        {
            // Reading this starts a new connection attempt by clearing the counters NextHost uses,
            // so it must come before any NextHost read.
            retryCount = 0;
            retryAttempt = 0;

            if (hosts.Count > 1 &&
                this.enableSyspendOnOpen)
            {
                // Because hostIndex is static, successive reads from any pool spread starts, e.g.
                // 3 hosts and hostIndex 7 start at index 1 and leave hostIndex at 8.
                normalIndex = hostIndex % hosts.Count;

                // Wraps the shared counter to 0 instead of incrementing past Int32.MaxValue.
                if (hostIndex == Int32.MaxValue)
                {
                    hostIndex = 0;
                }
                else
                {
                    ++hostIndex;
                }
            }
            else
            {
                // Without alternates or with rotation off, every attempt starts at the primary.
                normalIndex = 0;
            }

            return hosts[normalIndex];
        }
    }

    internal ServerEndpoint NextHost
    {
        get
        {
            ++normalIndex;
            ++retryCount;

            if (normalIndex == hosts.Count)
            {
                // Start from the beginning to use the next host
                normalIndex = 0;
            }

            // With 2 hosts, start 0 and maxRetryAttempts 1, reads return host 1, then host 0 after
            // one sleep, then host 1, then null.
            if (retryCount == hosts.Count)
            {
                // We've tried once with each host, now start retrying at
                // regular intervals
                if (retryAttempt < maxRetryAttempts)
                {
                    ++retryAttempt;
                    retryCount = 0; // Start from the first host

                    // Blocks the calling thread for the interval, then returns the next host in
                    // the list as the first of the new pass.
                    System.Threading.Thread.Sleep(retryIntervalInSeconds * 1000);
                }
                else
                {
                    // We've retried as often as the connection has
                    // requested, return failure to caller
                    return null;
                }
            }

            return hosts[normalIndex];
        }
    }

    // ---- Instance methods ---------------------------------------

    int ConvertToInt(string value, int defaultValue)
    {
        // A null value yields the default; parse failures are rethrown as an invalid "alternate
        // servers" option with the parse exception as inner.
        int finalValue = defaultValue;
        if (value != null)
        {
            try
            {
                finalValue = Int32.Parse(value,
                    NumberStyles.Integer,
                    CultureInfo.InvariantCulture);
            }
            catch (FormatException fe)
            {
                throw CommonExceptionFactory.CreateInvalidConnectionOptionWithInner("alternate servers", fe);
            }
            catch (OverflowException oe)
            {
                throw CommonExceptionFactory.CreateInvalidConnectionOptionWithInner("alternate servers", oe);
            }
        }

       return finalValue;
    }
}


/// <summary>
/// A description attribute whose text is resolved through the string
/// resources the first time it is read.
/// </summary>
[AttributeUsage(AttributeTargets.All)]
internal sealed class LocalizedDescriptionAttribute
    : System.ComponentModel.DescriptionAttribute
{
    private bool resolved;

    public LocalizedDescriptionAttribute(string value)  : base(value) {}

    public override string Description
    {
        get
        {
            // Resolution runs only on the first read; the resolved text is stored in
            // DescriptionValue, so later reads return it directly.
            if (! resolved)
            {
                resolved = true;
                DescriptionValue = StringResolver.ResolveString(base.Description);
            }

            return base.Description;
        }
    }
}
}
