namespace JalroNia.DB2
{
	using System;
	using System.Data;
	using System.Globalization;
	using JalroNia.DB2.DRDA;

	//
	// The DB2 Package Manager class.
	//
	internal sealed class DB2PackageManager
	{
		internal const string footprint = "$Revision:   1.16  $";

		DB2Session				m_session;
		DRDACommunication		Communication;

		static string[]			PackageSets    = {"A", "B", "C"};
		static string[]			PackageIsolSets= {"S", "R", "C", "U", "N"};

		internal DRDASectionState[]       SectionAStates;
		internal DRDASectionState[]       SectionBStates;
		internal DRDASectionState[]       SectionCStates;
		internal WeakReference[] SectionALastOwner;
		internal WeakReference[] SectionBLastOwner;
		internal WeakReference[] SectionCLastOwner;
		internal int             NextSectionA = 1;
		internal int             NextSectionB = 1;
		internal int             NextSectionC = 1;

		private DB2Session Session
		{
			get
			{
				return m_session;
			}

			set
			{
				m_session = value;
				if (m_session != null)
					Communication = m_session.Communication;
			}
		}

		int m_maxSections;
		internal int MaxSections
		{
			get
			{
				return m_maxSections;
			}
		}

		internal DB2PackageManager(DB2Session session)
		{
			Session = session;
			m_maxSections = session.DynamicSections;	// first guess	
		}

		//
		// Object ownership methods.  These methods allow query objects
		// to know when they've been bumped from a cached dynamic package
		// ID.  Since we can't be sure of the order that .NET will finalize
		// objects when we go away, we must keep track of the last object
		// that we gave the section number away to.  We use it to determine
		// whether this object still owns the package section number.
		//
		internal void SetSectionObjectLastOwner(DRDAPkgNamCsn packageSection, object owner)
		{
			// Records which object last received this section number, so that object can later
			// tell whether it still holds the section.
			int secNum;
			string pkgname, subPkg;

			if (packageSection == null || packageSection.SectionNumber == 0)
				return;

			secNum = packageSection.SectionNumber;
			// TrimEnd with an empty array trims trailing white space, so the last remaining
			// character is the sub-package letter ("A", "B" or "C").
			pkgname = packageSection.PackageName.TrimEnd(new char[] {});
			subPkg = pkgname.Substring(pkgname.Length - 1, 1);

			if (subPkg == "A")
			{
				// Section numbers are 1-based, so the array slot is secNum-1; a WeakReference is
				// created once per slot and then retargeted so the owner itself can still be
				// collected.
				if (SectionALastOwner[secNum-1] == null)
					SectionALastOwner[secNum-1] = new WeakReference(owner);
				else
					SectionALastOwner[secNum-1].Target = owner;
			}
			else if (subPkg == "B")
			{
				if (SectionBLastOwner[secNum-1] == null)
					SectionBLastOwner[secNum-1] = new WeakReference(owner);
				else
					SectionBLastOwner[secNum-1].Target = owner;
			}
			else if (subPkg == "C")
			{
				if (SectionCLastOwner[secNum-1] == null)
					SectionCLastOwner[secNum-1] = new WeakReference(owner);
				else
					SectionCLastOwner[secNum-1].Target = owner;
			}
		}

		internal object GetSectionObjectLastOwner(DRDAPkgNamCsn packageSection)
		{
			int secNum;
			string pkgname, subPkg;

			// Section 0 means no section was assigned, so there is no owner to look up.
			if (packageSection == null || packageSection.SectionNumber == 0)
				return null;

			secNum = packageSection.SectionNumber;
			pkgname = packageSection.PackageName.TrimEnd(new char[] {});
			subPkg = pkgname.Substring(pkgname.Length - 1, 1);

			// Returns the owner only while it is still alive; an owner that has been collected
			// counts as no owner.
			if (subPkg == "A" && SectionALastOwner[secNum-1] != null && SectionALastOwner[secNum-1].IsAlive)
				return SectionALastOwner[secNum-1].Target;
			else if (subPkg == "B" && SectionBLastOwner[secNum-1] != null && SectionBLastOwner[secNum-1].IsAlive)
				return SectionBLastOwner[secNum-1].Target;
			else if (subPkg == "C" && SectionCLastOwner[secNum-1] != null && SectionCLastOwner[secNum-1].IsAlive)
				return SectionCLastOwner[secNum-1].Target;
			
			return null;
		}

		// Map a DB2 isolation level code to an IsolationLevel enum
		internal static IsolationLevel IsolCode2IsolationLevel(string isolCode)
		{
			// Codes are compared without regard to case; "N" and any code not listed map to
			// Unspecified.
			if (isolCode.Equals("U", StringComparison.InvariantCultureIgnoreCase))
				return IsolationLevel.ReadUncommitted;
			else if (isolCode.Equals("C", StringComparison.InvariantCultureIgnoreCase))
				return IsolationLevel.ReadCommitted;
			else if (isolCode.Equals("R", StringComparison.InvariantCultureIgnoreCase))
				return IsolationLevel.RepeatableRead;
			else if (isolCode.Equals("S", StringComparison.InvariantCultureIgnoreCase))
				return IsolationLevel.Serializable;
			else 
				return IsolationLevel.Unspecified;
		}

		//
		// Create a complete set of packages
		//
		internal void CreateAllPackages()
		{
			// Binds the full set of packages, one per sub-package A/B/C for each isolation code,
			// and commits after each sub-package's set of isolation packages. An authorization
			// error ends up as MISSING_BIND_AUTH.
			string                  declareCursorStr;
			DRDABindRequest         bind;
			int                     pkgSetCnt, pkgIsolCnt;
			DRDATransactionRequest	reqCommit;
			string                  cursorStmt;	// cursor statement
			string                  holdCursorStmt;	// cursor statement with hold
			// Parameter datatypes for CLI-endorsed stored procedures
			const DB2Type PARAM_CHAR		= DB2Type.Char;
			const DB2Type PARAM_NUM			= DB2Type.Integer;
			const DB2Type PARAM_SMALLINT		= DB2Type.SmallInt;
			const DB2Type PARAM_CLOB		= DB2Type.Clob;
			const DB2Type PARAM_BLOB		= DB2Type.Blob;
			const DB2Type PARAM_DBCLOB		= DB2Type.DbClob;
			const DB2Type PARAM_CLOB_LOCATOR	= DB2Type.ClobLocator;
			const DB2Type PARAM_BLOB_LOCATOR	= DB2Type.BlobLocator;
			const DB2Type PARAM_DBCLOB_LOCATOR	= DB2Type.DbClobLocator;
			// Parameter allocation sizes
			const long PS_INPUT_ALLOCSIZE			= 44;
			const long PS_INPUT_DESC_ALLOCSIZE		= 44;
			const long PS_OUTPUT_LOB_ALLOCSIZE		= 4;
			const long PS_INPUT_MAX_LOB_ALLOCSIZE		= 2097152000;
			const long PS_INPUT_CLOB_IND_ALLOCSIZE		= 2;
			const long PS_OUTPUT_LOBLEN_ALLOCSIZE		= 4;

			// Re-Initialize all package space
			InitializePackageSections();

			try
			{
			    // Initialize the static section cursor statements
			    cursorStmt = "DECLARE C0{0:D} CURSOR FOR S0{0:D}";
			    holdCursorStmt = "DECLARE C0{0:D} CURSOR WITH HOLD FOR S0{0:D}";

			    // do for every package
			    bind = new DRDABindRequest(Session);
			            
			    for (pkgSetCnt=0; pkgSetCnt < PackageSets.Length; pkgSetCnt++)
			    {
				    // Package A declares plain cursors and package B declares WITH HOLD cursors.
				    // Package C takes the statement branch below, so its empty format string is
				    // never used.
				    if ( PackageSets[pkgSetCnt] == "A" )
					    declareCursorStr = cursorStmt;
				    else
				    if ( PackageSets[pkgSetCnt] == "B" ) 
					    declareCursorStr = holdCursorStmt;
				    else
					    declareCursorStr = string.Empty;

				    for (pkgIsolCnt=0; pkgIsolCnt < PackageIsolSets.Length; pkgIsolCnt++)
				    {
				        // Builds a name such as "DDAC300A": the isolation code comes after "DDA",
				        // and the sub-package letter comes last. The section lookups read that
				        // last letter.
				        bind.PackageName = "DDA" + PackageIsolSets[pkgIsolCnt] + "300"
					    + PackageSets[pkgSetCnt];
                        bind.IsolationLevel = IsolCode2IsolationLevel(PackageIsolSets[pkgIsolCnt]);

				        // Each bind step is written, sent and answered in turn. The begin, the
				        // statements and the end must keep this order within one package.
				        bind.writeBGNBND(); // begin the bind process
				        bind.submitRequest(-1);
				        bind.processReply();

				        // bind section
				        if ( PackageSets[pkgSetCnt] == "C" )
				        {
					        DRDABindParameterCollection oparams = new DRDABindParameterCollection();
					            
					        // statement 1
					        if (!Communication.EnableRealStoredProcPrepare)
					        {
					            oparams.Clear();
						        oparams.Add(new DRDABindParameter("SPName", 
							        PARAM_CHAR, PS_INPUT_ALLOCSIZE));
						        bind.writeBNDSQLSTT("CALL :H", 1, oparams);
						        bind.submitRequest(-1);
						        bind.processReply();
						        
						        // statement 2
					            oparams.Clear();
						        oparams.Add(new DRDABindParameter("SPName", 
							        PARAM_CHAR, PS_INPUT_ALLOCSIZE));	
						        oparams.Add(new DRDABindParameter("SPSqlDa", 
							        PARAM_CHAR, PS_INPUT_DESC_ALLOCSIZE));
						        bind.writeBNDSQLSTT("CALL :H USING DESCRIPTOR :H", 
							        2, oparams);
						        bind.submitRequest(-1);
						        bind.processReply();
					        }
					        
					        // Full-size lob support
					        if (Communication.EnableFullSizeLobs)
					        {
					            // clob values
					            oparams.Clear();
						        oparams.Add(new DRDABindParameter("ClobLocator", 
							        PARAM_CLOB_LOCATOR, PS_OUTPUT_LOB_ALLOCSIZE));
						        oparams.Add(new DRDABindParameter("ClobValue", 
							        PARAM_CLOB, PS_INPUT_MAX_LOB_ALLOCSIZE));
						        oparams.Add(new DRDABindParameter("Indicator",
							        PARAM_SMALLINT, PS_INPUT_CLOB_IND_ALLOCSIZE));
						        bind.writeBNDSQLSTT("VALUES (:H) INTO :H :H", 3, oparams);
						        bind.submitRequest(-1);
						        bind.processReply();
						        
						        // clob lengths
						        oparams.Clear();
						        oparams.Add(new DRDABindParameter("ClobLocator",
							        PARAM_CLOB_LOCATOR, PS_OUTPUT_LOB_ALLOCSIZE));
						        oparams.Add(new DRDABindParameter("ClobLength",
							        PARAM_NUM, PS_OUTPUT_LOBLEN_ALLOCSIZE));
						        oparams.Add(new DRDABindParameter("Indicator",
							        PARAM_SMALLINT, PS_INPUT_CLOB_IND_ALLOCSIZE));
						        bind.writeBNDSQLSTT("VALUES LENGTH(:H) INTO :H :H", 
								        4, oparams);
						        bind.submitRequest(-1);
						        bind.processReply();
						        
						        // blob values 
						        oparams.Clear();
						        oparams.Add(new DRDABindParameter("BlobLocator", 
							        PARAM_BLOB_LOCATOR, PS_OUTPUT_LOB_ALLOCSIZE));
						        oparams.Add(new DRDABindParameter("BlobValue", 
							        PARAM_BLOB, PS_INPUT_MAX_LOB_ALLOCSIZE));
						        oparams.Add(new DRDABindParameter("Indicator", 
							        PARAM_SMALLINT, PS_INPUT_CLOB_IND_ALLOCSIZE));
						        bind.writeBNDSQLSTT("VALUES (:H) INTO :H :H", 5, oparams);
						        bind.submitRequest(-1);
						        bind.processReply();
						        
						        // blob lengths
						        oparams.Clear();
						        oparams.Add(new DRDABindParameter("BlobLocator", 
							        PARAM_BLOB_LOCATOR, PS_OUTPUT_LOB_ALLOCSIZE));
						        oparams.Add(new DRDABindParameter("BlobLength", 
							        PARAM_NUM, PS_OUTPUT_LOBLEN_ALLOCSIZE));
						        oparams.Add(new DRDABindParameter("Indicator", 
							        PARAM_SMALLINT, PS_INPUT_CLOB_IND_ALLOCSIZE));
						        bind.writeBNDSQLSTT("VALUES LENGTH(:H) INTO :H :H", 6, oparams);
						        bind.submitRequest(-1);
						        bind.processReply();
						        
						        // dbclob values
						        oparams.Clear();
						        oparams.Add(new DRDABindParameter("DbclobLocator", 
							        PARAM_DBCLOB_LOCATOR, PS_OUTPUT_LOB_ALLOCSIZE));
						        oparams.Add(new DRDABindParameter("DbclobValue", 
							        PARAM_DBCLOB, PS_INPUT_MAX_LOB_ALLOCSIZE));
						        oparams.Add(new DRDABindParameter("Indicator", 
							        PARAM_SMALLINT, PS_INPUT_CLOB_IND_ALLOCSIZE));
						        bind.writeBNDSQLSTT("VALUES (:H) INTO :H :H", 7, oparams);
						        bind.submitRequest(-1);
						        bind.processReply();
						        
						        // dbclob lengths
						        oparams.Clear();
						        oparams.Add(new DRDABindParameter("DbclobLocator", 
							        PARAM_DBCLOB_LOCATOR, PS_OUTPUT_LOB_ALLOCSIZE));
						        oparams.Add(new DRDABindParameter("DbclobLength", 
							        PARAM_NUM, PS_OUTPUT_LOBLEN_ALLOCSIZE));
						        oparams.Add(new DRDABindParameter("Indicator", 
							        PARAM_SMALLINT, PS_INPUT_CLOB_IND_ALLOCSIZE));
						        bind.writeBNDSQLSTT("VALUES LENGTH(:H) INTO :H :H", 8, oparams);
						        bind.submitRequest(-1);
						        bind.processReply();
					        }	
				        }
				        else
				        {
				             // Binds one cursor declaration for each section from 1 to
				             // m_maxSections. This count has to match the size of the state
				             // arrays, or a section handed out later would have no bound
				             // statement.
				             for( int c=1; c <= m_maxSections; c++)
				             {
						        bind.writeBNDSQLSTT(string.Format(CultureInfo.InvariantCulture, declareCursorStr, c, c), c, null);
						        bind.submitRequest(-1);
						        bind.processReply();
				             }
				        }

				        bind.writeENDBND(0);		// end the bind process
				        bind.submitRequest(-1);        // flush
				        bind.processReply();
				    }

				    // we have generated a set of new packages - commit them
				    reqCommit = new DRDATransactionRequest(Session);
				    // Commits after each sub-package's packages have all been bound.
				    reqCommit.submitRequest(-1, DRDAUowDsp.COMMITTED);
				    reqCommit.processReply();
				    reqCommit.SetSession(null);
				    reqCommit = null;
			    }
			}
			catch(DB2Exception exc)
			{
				// These three codes become the missing-bind-authority reason, with the original
				// exception kept as the inner error. Any other error is rethrown unchanged.
				if (exc.Number == -551 || exc.Number == -552 || exc.Number == -567)
				{
					throw DB2Exception.create(DB2ExceptionReason.MISSING_BIND_AUTH, exc);
				}
				else
				{
					throw;
				}
			}
		}

		//
		// Grants EXECUTE on a complete set of packages.
		//
		internal void GrantAllPackages()
		{
			// Grants EXECUTE on every DDA package to Session.Grantee. The grantee is quoted with
			// its quotes doubled, except PUBLIC, which is left unquoted.
			string 		pkgFQNAME;
			string 		grantStr;
			string 		granteeStr;
		    
			DB2Command	cmd = new DB2Command();
			bool pooled = false;
			// A pooled connection that is not open gets this session attached for the duration of
			// the commands; the finally block always detaches it again.
			if (Session.OwningConnection != null && Session.OwningConnection.State != ConnectionState.Open)
			{
				Session.OwningConnection.Session = Session;
				pooled = true;
			}
			cmd.Connection = Session.OwningConnection;
			
		    grantStr = "GRANT EXECUTE ON PACKAGE ";

		    if (Session.Grantee.Equals("PUBLIC"))
		        granteeStr = " TO PUBLIC";
		    else
		        granteeStr = " TO \"" + Session.Grantee.Replace("\"", "\"\"") + "\"";
		    
			try
			{
			    // do for every package
			    for (int pkgSetCnt=0; pkgSetCnt < PackageSets.Length; pkgSetCnt++)
			    {
				    for (int pkgIsolCnt=0; pkgIsolCnt < PackageIsolSets.Length; pkgIsolCnt++)
				    {
					    // Packages A and B are always granted; package C is granted only when it
					    // has statements bound for this session.
					    if (PackageSets[pkgSetCnt] != "C" || !Communication.EnableRealStoredProcPrepare || Communication.EnableFullSizeLobs)
					    {
						    // for all DYNAMIC packages ...
						    // create the package name
						    pkgFQNAME = Session.PackageCollection + ".DDA" 
							    + PackageIsolSets[pkgIsolCnt] + "300" + PackageSets[pkgSetCnt];
						    cmd.CommandText = grantStr + pkgFQNAME + granteeStr;
						    cmd.ExecuteNonQuery();
					    }
				    }
			    }
			}
			finally
			{
				if (pooled)
					Session.OwningConnection.Session = null;
			}
		}

		//
		// This method will check the number of dynamic sections used to create
		// the DDA packages.
		//
		internal bool AdjustMaxSections()
		{
			// Asks the catalog how many sections the package was bound with and stores the result
			// in m_maxSections. Returns true only if the value changed.
			string sql;
			int newMaxSections = m_maxSections;
			bool pooled = false;
			if (Session.OwningConnection != null && Session.OwningConnection.State != ConnectionState.Open)
			{
				Session.OwningConnection.Session = Session;
				pooled = true;
			}
			DB2Command cmd = new DB2Command();
			cmd.Connection = Session.OwningConnection;
			DB2DataReader rdr = null;
			bool isUpdated = false;

			// Queries the isolation-"C" package of sub-package A as the sample package.
			string pkgname = "DDA" + PackageIsolSets[2] + "300"
				+ PackageSets[0];

			cmd.CommandTimeout = Session.Options.ConnectionTimeout;

			if (Communication.ServerType == DRDAPlatform.AS400)
			{
				sql = "SELECT ISOLATION " +
					"FROM QSYS2.SYSPACKAGE " +
					"WHERE PACKAGE_NAME = '" + pkgname + "'";
			}
			else if (Communication.ServerType == DRDAPlatform.MVS)
			{
				sql = "SELECT COUNT(*) FROM SYSIBM.SYSPACKSTMT " +
					"WHERE NAME ='" + pkgname + 
					"' and COLLID = '" + Session.PackageCollection.Trim().Replace("'", "''") +
					"' AND LOCATION = '' " +
					"AND (SEQNO <> 0 OR STMTNO <> 0 OR SECTNO <> 0)";
			}
			else	// LUW and SQL-REMOTE
			{
				sql = "SELECT TOTALSECT FROM SYSIBM.SYSPLAN " +
					"WHERE NAME = '" + pkgname + 
					"' and CREATOR = '" + Session.PackageCollection.Trim().Replace("'", "''") + "'";
			}

			cmd.CommandText = sql;

			try
			{
				// This will try to get the number of sections from the server
				rdr = cmd.ExecuteReader();
				if (rdr.Read())
				{
					if (Communication.ServerType == DRDAPlatform.AS400)
					{
						// On this platform the row only shows that the package exists; the section
						// count is then set to a fixed 200.
						rdr.GetValue(0);
						newMaxSections = 200;
					}
					else
					{
						newMaxSections = rdr.GetInt32(0);
					}
				}
			}
			catch (DB2Exception e)
			{
				// If packages are not found, rebind and regrant the packages:
				// They are older packages that need to be rebuilt:
				if (e.Number == -805)
				{
				    CreateAllPackages();
				    GrantAllPackages();
				}
			}
			finally
			{
				try
				{
					if (rdr != null)
						rdr.Close();
				}
				finally
				{
					if (pooled)
						Session.OwningConnection.Session = null;
				}
			}
			
			// Change value of MaxSections only if neccesary
			if (newMaxSections != m_maxSections)
			{
				m_maxSections = newMaxSections;
				isUpdated = true;
			}
			
			return isUpdated;
		}

		//
		// reinitializes all section states of the DB2 Package Manager,
		// allocating missing section arrays and marking every section free.
		//
		internal void InitializePackageSections()
		{
			Object[]	secArray;
			if (SectionAStates == null)
				SectionAStates = new DRDASectionState[m_maxSections];

			if (SectionBStates == null)
				SectionBStates = new DRDASectionState[m_maxSections];

			if (SectionCStates == null)
				SectionCStates = new DRDASectionState[2];

			// The three owner arrays are created together, so this single null check covers all of
			// them.
			if (SectionALastOwner == null)
			{
				SectionALastOwner = new WeakReference[m_maxSections];
				SectionBLastOwner = new WeakReference[m_maxSections];
				SectionCLastOwner = new WeakReference[2];
			}

			secArray = new Object[] { SectionAStates, SectionBStates, 
							     SectionCStates};

			NextSectionA = 1;
			NextSectionB = 1;
			NextSectionC = 1;
			
			// Set all sections to free
			for (int i = 0; i < secArray.Length; i++)
			{
				DRDASectionState[] sectionStateArray = (DRDASectionState[]) secArray[i];
				for (int j = 0, len = sectionStateArray.Length; j < len; j++)
				{
					sectionStateArray[j] = DRDASectionState.SECTION_FREE;
				}
			}
		}
	
		/// <summary>
		/// Returns a 1-based section number and marks that section in use. Stored procedures always
		/// get fixed section 1 or 2 of package C, even if that section is already in use.
		/// </summary>
		internal int GetAvailableSectionNumber(bool isStoredProc, bool hasParams)
		{	
			int secNum = 0;
			
			//
			// How to pick a section number for static cursor packages:
			//
			// If Stored Procedure:
			// 1. If it does have parameters, use section 2 of package C.
			//
			// 2. If it doesn't have parameters, use section 1 of package C.
			//
			if (isStoredProc)
			{
				if (hasParams == true)
				{
					secNum = 2;
					SectionCStates[1] = DRDASectionState.SECTION_IN_USE;
				}
				else
				{
					secNum = 1;
					SectionCStates[0] = DRDASectionState.SECTION_IN_USE;
				}

				if (NextSectionC < secNum) 
					NextSectionC = secNum;
			}
			else
			{
				if (Session.CursorsWithHold)
				{				
					secNum = SearchForFreeSection(SectionBStates, NextSectionB);
				}
				else
				{
					secNum = SearchForFreeSection(SectionAStates, NextSectionA);
				}
			}
			
			return secNum;
		}
		
		/// <summary>
		/// Scans forward from startingSection and then wraps around to the start. The first free
		/// slot becomes in use; if none is free, NO_MORE_STATEMENTS is thrown.
		/// </summary>
		private int SearchForFreeSection(DRDASectionState[] section, int startingSection)
		{
			int secNum = -1;
			
			// Find a free section
			for (int i = startingSection-1; i < m_maxSections; i++)
			{
				if (section[i] == DRDASectionState.SECTION_FREE)
				{
					secNum = i;
					section[i] = DRDASectionState.SECTION_IN_USE;
					break;
				}
			}
			// If All sections from startingSection to max are in use,
			// Wrap around to the beginning of the section
			if (secNum == -1)
			{
				for (int i = 0; i < startingSection-1; i++)
				{
					if (section[i] == DRDASectionState.SECTION_FREE)
					{
						secNum = i;
						section[i] = DRDASectionState.SECTION_IN_USE;
						break;
					}
				}
			}
			// No more free package sections
			if (secNum == -1)
				throw DB2Exception.create(DB2ExceptionReason.NO_MORE_STATEMENTS);
			
			// Increment the next section number
			secNum++;	// changed from 0 to 1 base
			
			if (section == SectionAStates)  
			{
				NextSectionA = secNum + 1;
				// The hint goes back to 1 when it reaches the array length. The search still
				// reaches the last slot through the wrap-around.
				if (NextSectionA >= SectionAStates.Length) 
					NextSectionA = 1;
			}
			else if (section == SectionBStates) 
			{
				NextSectionB = secNum + 1;
				if (NextSectionB >= SectionBStates.Length) 
					NextSectionB = 1;
			}
			else if (section == SectionCStates) 
			{
				NextSectionC = secNum + 1;
				if (NextSectionC >= SectionCStates.Length) 
					NextSectionC = 1;
			}
			
			return secNum;
		}
		
		/// <summary>
		/// Frees only marked sections at or below the next-section position for each package.
		/// Marked sections above that point stay marked.
		/// </summary>
		internal void FreeMarkedPackageSections()
		{
			int i;
			int tmpSecNum = NextSectionA-1;
			
			for (i = tmpSecNum; i >= 0; i--)
			{
				if (SectionAStates[i] == DRDASectionState.SECTION_MARKED_FOR_CLOSE)
				{
					SectionAStates[i] = DRDASectionState.SECTION_FREE;
				}
			}

			tmpSecNum = NextSectionB - 1;
			
			for (i = tmpSecNum; i >= 0; i--)
			{
				if (SectionBStates[i] == DRDASectionState.SECTION_MARKED_FOR_CLOSE)
				{
					SectionBStates[i] = DRDASectionState.SECTION_FREE;
				}
			}

			tmpSecNum = NextSectionC-1;
			
			for (i = tmpSecNum; i >= 0; i--)
			{
				if (SectionCStates[i] == DRDASectionState.SECTION_MARKED_FOR_CLOSE)
				{
					SectionCStates[i] = DRDASectionState.SECTION_FREE;
				}
			}
		}

		//
		// Mark a section to close, not using a package section
		// object.  This shouldn't be called if using a package
		// section object.
		//
		// *** CRITICAL ***
		// This method does NOT mark the ownership of the package
		// section object; use with caution.
		//
		internal void FreeThisSectionNumber(int secNum, string subPackage)
		{
		    // Section 0 stands for "none", and null arrays are treated as nothing to free. The
		    // owner records are not touched.
		    if (secNum == 0) return;
		    
		    if (subPackage == "A")
		    {
		        if (SectionAStates == null) return;
		        SectionAStates[secNum-1] = DRDASectionState.SECTION_FREE;
		    }
		    else if (subPackage == "B")
		    {
		        if (SectionBStates == null) return;
		        SectionBStates[secNum-1] = DRDASectionState.SECTION_FREE;
		    }
		    else if (subPackage == "C")
		    {
		        if (SectionCStates == null) return;
		        SectionCStates[secNum-1] = DRDASectionState.SECTION_FREE;
		    }
		}
		
		//
		// Section state access; used internally and by some query objects
		//
		internal DRDASectionState GetSectionObjectState(DRDAPkgNamCsn packageSection)
		{
			int secNum;
			string pkgname, subPkg;

			// A null object, section 0, an unknown letter or arrays that have not been allocated
			// all read as free.
			if (packageSection == null)
				return DRDASectionState.SECTION_FREE;

			secNum = packageSection.SectionNumber;
			pkgname = packageSection.PackageName.TrimEnd(new char[] {});
			subPkg = pkgname.Substring(pkgname.Length - 1, 1);

		    return GetSectionNumberState(secNum, subPkg);
		}


		internal DRDASectionState GetSectionNumberState(int secNum, string subPackage)
		{
		    if (secNum == 0)
		        return DRDASectionState.SECTION_FREE;
		    
		    if (subPackage == "A")
		    {
		        if (SectionAStates == null) 
		            return DRDASectionState.SECTION_FREE;
		        return SectionAStates[secNum-1];
		    }
		    else if (subPackage == "B")
		    {
		        if (SectionBStates == null) 
		            return DRDASectionState.SECTION_FREE;
		        return SectionBStates[secNum-1];
		    }
		    else if (subPackage == "C")
		    {
		        if (SectionCStates == null) 
		            return DRDASectionState.SECTION_FREE;
		        return SectionCStates[secNum-1];
		    }
		    
		    return DRDASectionState.SECTION_FREE; // section can be free for non-existent sections
		}
		
		// Get a package section object based on a known type
		internal DRDAPkgNamCsn GetStaticPackageSectionObject(DRDAStaticStmtType stmtType)
		{
			string subPackage="C";
			string isolLevel;
			string pkgName;
			// The statement type's numeric value is used directly as the package C section number.
			// For example, the type with value 3 maps to the clob-values statement bound as number
			// 3.
			int secNum = (int)stmtType; // Static sections always equal DRDA_STATIC_STMT_TYPE
		    switch (Session.IsolationLevel)
		    {
				case IsolationLevel.Unspecified:
					isolLevel = "N";
					break;
				case IsolationLevel.ReadUncommitted:
					isolLevel = "U";
					break;
				case IsolationLevel.ReadCommitted:
					isolLevel = "C";
					break;
				case IsolationLevel.RepeatableRead:
					isolLevel = "R";
					break;
				case IsolationLevel.Serializable:
					isolLevel = "S";
					break;
				// Any isolation level not listed here falls back to the read-committed package.
				default:
					isolLevel = "C";
					break;
			}
			// Get package name
			pkgName = "DDA" + isolLevel + "300" + subPackage;

			return new DRDAPkgNamCsn(Session.DatabaseName, Session.PackageCollection, pkgName, secNum, null);
		}

		//
		// This method is called to get a free cursor section or package token
		// object from the DB2 Package Manager class; the package and its
		// section number are determined here.
		// It takes a boolean for stored proc and one for has parameters.
		//
		// Stored procedures use package C, with one section for calls
		// with parameters and one for calls without.
		//
		internal DRDAPkgNamCsn GetFreePackageSectionObject(bool storedProc, bool hasParams)
		{
			string subPackage;
			string isolLevel;
			int secNum;
			// Support stored proce with a regular package
			if (storedProc && !Communication.EnableRealStoredProcPrepare)
			{
				subPackage = "C";
				
				if (hasParams)
					secNum = GetAvailableSectionNumber(true, true);
				else
					secNum = GetAvailableSectionNumber(true, false);
			}
			else
			{
			    if (Session.CursorsWithHold)
			    {
				    subPackage = "B";
			    }
			    else
			    {
			        subPackage = "A";
				}
			      
				// The following function will return the 
				// package section number to use
				secNum = GetAvailableSectionNumber(false, false);
			}
			
			switch (Session.IsolationLevel)
		    {
				case IsolationLevel.Unspecified:
					isolLevel = "N";
					break;
				case IsolationLevel.ReadUncommitted:
					isolLevel = "U";
					break;
				case IsolationLevel.ReadCommitted:
					isolLevel = "C";
					break;
				case IsolationLevel.RepeatableRead:
					isolLevel = "R";
					break;
				case IsolationLevel.Serializable:
					isolLevel = "S";
					break;
				default:
					isolLevel = "C";
					break;
			}

			//
			// Construct package name based on the isolation level,
			// and whether we're using With Hold or not
			//
			string pkgName;
				
			// Get package name
			pkgName = "DDA" + isolLevel + "300" + subPackage;

			return new DRDAPkgNamCsn(Session.DatabaseName, 
				Session.PackageCollection, pkgName, secNum, null);
		}
		
		//
		// This function returns the package section object, 
		// marking it as free
		//
		internal void FreePackageSectionObject(DRDAPkgNamCsn packageSection)
		{
			int secNum;
			string pkgname, subPkg;

			if (packageSection == null)
				return;

			secNum = packageSection.SectionNumber;
			pkgname = packageSection.PackageName.TrimEnd(new char[] {});
			subPkg = pkgname.Substring(pkgname.Length - 1, 1);
			
			FreeThisSectionNumber(secNum, subPkg);
		}
		
		/// <summary>
		/// The section stays unusable until FreeMarkedPackageSections runs. Section 0 and null
		/// tokens are ignored.
		/// </summary>
		public void MarkPackageSectionForClose(DRDAPkgNamCsn token)
		{
			if (token == null || token.SectionNumber == 0)
				return;

			// Uses Trim() rather than TrimEnd. Only the last character matters, and any other
			// letter is ignored.
			string pkgName = token.PackageName.Trim();
			
			char quadName = pkgName[pkgName.Length - 1];
			
			switch (quadName)
			{
				case 'A':
					SectionAStates[token.SectionNumber - 1] = 
						DRDASectionState.SECTION_MARKED_FOR_CLOSE;
					break;
				case 'B':
					SectionBStates[token.SectionNumber - 1] = 
						DRDASectionState.SECTION_MARKED_FOR_CLOSE;
					break;
				case 'C':
					SectionCStates[token.SectionNumber - 1 ] = 
						DRDASectionState.SECTION_MARKED_FOR_CLOSE;
					break;
			}

		}

	}
}
