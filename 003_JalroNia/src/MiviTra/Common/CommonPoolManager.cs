/*
 * Keeps a bounded list of session pools: it gives a connection a pooled session when a matching
 * pool has one free, and takes sessions back when connections release them. getMatchedPool, under
 * a lock on the manager, returns the first pool that matches the connection or creates and fills a
 * new one. A timer calls maintain on every pool every ten seconds, starting ten seconds after
 * construction.
 */
using System;
using System.Collections;
using System.Threading;

namespace MiviTra.Common
{
  class CommonPoolManager
  {
    internal const string footprint = "$Revision:   1.22  $";
    private int maxNumPools;
    private ArrayList poolList;
    private Timer timer;

    internal CommonPoolManager(int maxNumPools)
    {
      this.maxNumPools = maxNumPools;
      poolList = new ArrayList();
      timer = new Timer(new TimerCallback(maintain), null, TimeSpan.FromSeconds(10), TimeSpan.FromSeconds(10));
    }

    /// <summary>
    /// con.Session is cleared first, so a connection with no connection string or no free session
    /// ends with Session null. Reaching the pool limit throws out of getMatchedPool.
    /// </summary>
    internal void getPooledSession(CommonConnectionImpl con)
    {
      con.Session = null;
      if (con.ConnectionString == null)
        return;
      CommonSessionPool pool = getMatchedPool(con);
      if (pool == null)
        return;
      CommonSession session = pool.getSession(con);
      con.Session = session;
      if (CommonTrace.EnableTrace > 0)
      {
        if (session != null)
          CommonTrace.WriteLine("POOL: Found a pooled connection\r\n");
        else
          CommonTrace.WriteLine("POOL: No pooled connection available\r\n");
        CommonTrace.WriteLine("POOL: Current status: " + PoolCount + " pools, " + SessionCount + " connections\r\n");
      }
    }

    /// <summary>
    /// The session is taken off the connection and returned to the pool it came from when it has
    /// one. If looking up a pool throws, for example at the pool limit, the session is closed
    /// before the exception propagates.
    /// </summary>
    internal void putSessionInPool(CommonConnectionImpl con)
    {
      CommonSession session = con.Session;
      con.Session = null;
      if (session == null)
        return;
      CommonSessionPool pool = session.pool;
      if (pool == null)
      {
        try
        {
          pool = getMatchedPool(con);
        }
        catch
        {
          session.close();
          throw;
        }
      }
      if (pool == null)
      {
        session.close();
        CommonTrace.WriteLine("POOL: Can't add connection. Maximum Pools reached.\r\n");
      }
      else
      {
        pool.add(session);
        if (CommonTrace.EnableTrace > 0)
        {
          CommonTrace.WriteLine("POOL: Added one connection\r\n");
          CommonTrace.WriteLine("POOL: Current status: " + PoolCount + " pools, " + SessionCount + " connections\r\n");
        }
      }
    }

    private CommonSessionPool getMatchedPool(CommonConnectionImpl con)
    {
      lock (this)
      {
        foreach (CommonSessionPool pool in poolList)
        {
          if (pool.match(con))
            return pool;
        }
        // The limit is checked only when no existing pool matches, so connections matching an
        // existing pool are still served at the limit.
        if (poolList.Count == maxNumPools)
          throw new Exception("Exceed max number of pools.");
        CommonSessionPool newPool = new CommonSessionPool(con);
        poolList.Add(newPool);
        CCM.incrementCounter(CCMenum.PoolCount);
        newPool.fill(con);
        return newPool;
      }
    }

    private void maintain(object state)
    {
      lock (this)
      {
        foreach (CommonSessionPool pool in poolList)
        {
          pool.maintain();
        }
      }
    }

    internal int PoolCount
    {
      get
      {
        return poolList.Count;
      }
    }

    /// <summary>
    /// Sums the pool counts without taking the manager lock.
    /// </summary>
    internal int SessionCount
    {
      get
      {
        int count = 0;
        foreach (CommonSessionPool pool in poolList)
        {
          count += pool.Count;
        }
        return count;
      }
    }
  }
}
