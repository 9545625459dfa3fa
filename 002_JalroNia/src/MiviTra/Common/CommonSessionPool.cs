using System;
using System.Collections;
using System.Threading;

namespace MiviTra.Common
{

   /// <summary>
   /// Holds idle sessions for one connection string (and logon name under integrated security);
   /// numSessionsCreated counts sessions handed out plus idle ones.
   /// </summary>
   class CommonSessionPool
   {

      private bool msPooling;
      private int maxPoolSize;    // connection pool size, range 1-65535
      private int minPoolSize;    // 0-65535
      private int maxLifetime;    // lifetime of a session in seconds, 0=forever
      private string connectString = null;
      internal int numSessionsCreated = 0;
      private bool waiting = false;
      private ArrayList sessionList = null;
      private string logonName = null;

      // constructor
      internal CommonSessionPool(CommonConnectionImpl con)
      {
         // get options and initialize
         connectString = con.ConnectionString;    // these assigned at construct

         sessionList = new ArrayList();

         CommonConnectOptionCollection ccoc = con.Options;
         // Boolean.Parse and Int32.Parse throw on malformed option text, so construction fails
         // rather than using a default.
         string temp = ccoc.Get("MS Pooling");  // string parse to bool, else exception
         msPooling = Boolean.Parse(temp);

         temp = ccoc.Get("Max Pool Size");  // string parse, must be >0
         maxPoolSize = Int32.Parse(temp);  // exception if not
         if (maxPoolSize < 1 || maxPoolSize > 65535)
            throw new ArgumentException();

         temp = ccoc.Get("Min Pool Size");  // string parse, >=0
         minPoolSize = Int32.Parse(temp);
         if (minPoolSize < 0 || minPoolSize > 65535)
            throw new ArgumentException();

         temp = ccoc.Get("Connection Lifetime");  // string parse, >=0
         maxLifetime = Int32.Parse(temp);
         if (maxLifetime < 0 || maxLifetime > 65535)
            throw new ArgumentException();

         // The logon name is kept only with integrated security, so match then also compares it.
         temp = ccoc.Get("Integrated Security");
         if (temp != null)
            if (Boolean.Parse(temp))   // if true
               logonName = con.LogonName;
      }

      // call this to find out if con matches pool
      internal bool match(CommonConnectionImpl con)
      {
         if (this.connectString != con.ConnectionString)
            return false;

         // Without integrated security logonName stays null and any logon matches.
         if (logonName != null && logonName != con.LogonName)
            return false;

         return true;
      }

      // MS Pooling: blocks until session available or timeout
      // Else     : does not block.  If not avail then creates a new one
      internal CommonSession getSession(CommonConnectionImpl con)
      {
         CommonSession session = null;
         int timer;
         CommonSession returnSession;

         // Without MS Pooling a null return tells the caller no idle session was available.
         if (!msPooling)
         {
            returnSession = pop(); // could be null
         }
         else
         {
            timer = 0;
            // Seconds to milliseconds; a timeout of 0 disables the timeout check so the loop waits
            // until a session frees up.
            int timerOut = con.ConnectionTimeout * 1000;  // ConnectionTimeout is in seconds, wait factor is ms
            while (true)
            {
               lock (this)
               {
                  // Set true only while a caller is blocked, which makes maintain skip its work.
                  waiting = false;
                  session = pop();
                  if (session != null)
                  {
                     returnSession = session;  // CP_ACTIVE_SESSION will be pushed up by caller
                     break;
                  }
                  else if (numSessionsCreated < maxPoolSize)
                  {
                     session = con.openNewSession();
                     session.setStartTime();
                     session.pool = this;
                     ++numSessionsCreated;
                     returnSession = session;
                     break;
                  }
                  else if (timerOut > 0 && timer >= timerOut)  // ConnectionTimeout is on entire getSession
                     throw CEM.create(CEMR.CONNECTION_POOL_TIMEOUT);  // timer exceeds timerOut

                  else
                     waiting = true;
               }  // end lock
               // Sleeps outside the lock so other threads can return sessions; each pass adds 500
               // ms, e.g. 15 s timeout allows 30 passes.
               Thread.Sleep(500);
               timer += 500;
            }
         }
         return returnSession;
      }

      // return a session to the pool
      internal void add(CommonSession session)
      {
         // An invalid session is dropped, not pooled, and no longer counts toward maxPoolSize.
         if (!session.isValid())
         {
            lock (this)
            {
               --numSessionsCreated;
            }
            // non-pooled.  Caller must also decrement ACTIVE_SESSION
            return;
         }
         if (!msPooling)
         {
            // Non-MS mode caps only idle sessions; a surplus one is closed instead of stored.
            if (sessionList.Count >= maxPoolSize)
            {
               session.close();
               return;
            }
            session.setStartTime();
         }

         lock (this)
         {
            sessionList.Add(session);
            session.pool = this;  // this is used for backpointer when a session returned.
         }
         // Counter tracks idle sessions; pop and remove decrement it.
         CCM.incrementCounter(1);
      }

      // Pop a session off the stack. If stack is empty, return null
      internal CommonSession pop()
      {
         CommonSession session;
         CommonSession returnSession;
         lock (this)
         {
            while (true)
            {
               if (sessionList.Count == 0)
               {
                  returnSession = null;
                  break;
               }
               // Taking index 0 makes the pool first-in first-out, returning the longest-idle
               // session.
               session = (CommonSession)sessionList[0];
               sessionList.Remove(session);
               CCM.decrementCounter(1);

               if (session.isValid())
               {
                  returnSession = session;
                  break;
               }
               else  // session marked invalid.  Ignore
                  numSessionsCreated--;
            }
         }  // end lock

         return returnSession;
      }

      // remove a session from the pool and close it
      internal void remove(CommonSession session)
      {
         lock (this)
         {
            sessionList.Remove(session);
            --numSessionsCreated;
         }
         CCM.decrementCounter(1);
         session.close();
      }

      // fill pool with MS Pooling minimum pool size
      internal void fill(CommonConnectionImpl con)
      {
         if (!msPooling)
            return;

         CommonSession session;

         lock (this)
         {
            // fill adds minPoolSize sessions on every call regardless of how many already exist.
            for (int i = 0; i < minPoolSize; i++)
            {
               session = con.openNewSession();
               session.setStartTime();
               this.add(session);
               ++numSessionsCreated;
            }
         }
      }

      // number of sessions waiting in the pool
      internal int Count
      {
         get
         {
            return sessionList.Count;
         }
      }

      // maintain the pool
      // if life is exceeded, break the session
      // if enough are in it already then stop work
      internal int maintain()
      {
         // Lifetime 0 means sessions never expire, so nothing is trimmed.
         if (maxLifetime == 0)  // 0 means no maintenance
            return 0;

         // Skipped while a caller waits so sessions are not closed under it.
         if (waiting)
            return 0;

         // lock since multiple threads
         lock (this)
         {
            while (true)
            {
               // Under MS Pooling the floor is total sessions created; otherwise it is idle
               // sessions in the list.
               if (this.msPooling)
               {
                  if (numSessionsCreated <= minPoolSize)
                     return 0;
               }
               else if (sessionList.Count <= minPoolSize)
                  return 0;

               CommonSession sessionToRemove = null;

               // Only the first invalid or expired session is found per pass, since removing it
               // would invalidate the enumerator.
               foreach (CommonSession session in sessionList)
               {
                  if (!session.isValid()) //may have been invalidated since added to pool
                  {
                     sessionToRemove = session;
                     break;
                  }
                  if (session.Lifetime >= maxLifetime)
                  {
                     sessionToRemove = session;
                     break;
                  }
               }
               if (sessionToRemove == null)
                  return 0;
               // remove re-enters the lock this thread already holds, which Monitor allows.
               remove(sessionToRemove);  // no ++numSessionsCreated because we closed it.
               // loop, maybe close another
            }  // end while
         }  // end lock
      }
   }  // end class
}  // end namespace
