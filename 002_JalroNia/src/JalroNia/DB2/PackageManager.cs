using System;
using System.Collections.Generic;
using System.Data;
using JalroNia.DB2.DRDA;

namespace JalroNia.DB2
{
	internal sealed class PackageManager
	{
		internal const string RevisionTag = "$Revision:   1.21.4.0  $";

		private Dictionary<string,ErrorContext> firstContexts;
		private Dictionary<string,ErrorContext> secondContexts;
		private Dictionary<string,ErrorContext> thirdContexts;
		private Dictionary<string,ErrorContext> fourthContexts;

		internal PackageManager(ConnectionSession session)
		{
			this.session = session;
			firstContexts = new Dictionary<string,ErrorContext>();
			secondContexts = new Dictionary<string,ErrorContext>();
			thirdContexts = new Dictionary<string,ErrorContext>();
			fourthContexts = new Dictionary<string,ErrorContext>();
		}

		////////////////////////////////////////
		// defines and readers for properties //
		////////////////////////////////////////

		int maxPackagesA = 200;
		internal int _Deleted
		{
			get
			{
				return maxPackagesA;
			}
		}

		/// <summary>
		/// Matching ignores case, so "s" and "S" both give Serializable; any other code, including
		/// "N", gives Unspecified. A null code throws here.
		/// </summary>
		internal static IsolationLevel ParseIsolationLevel(string code)
		{
			if (code.Equals("U", StringComparison.InvariantCultureIgnoreCase))
				return IsolationLevel.ReadUncommitted;
			if (code.Equals("C", StringComparison.InvariantCultureIgnoreCase))
				return IsolationLevel.ReadCommitted;
			if (code.Equals("R", StringComparison.InvariantCultureIgnoreCase))
				return IsolationLevel.RepeatableRead;
			if (code.Equals("S", StringComparison.InvariantCultureIgnoreCase))
				return IsolationLevel.Serializable;
			return IsolationLevel.Unspecified;
		}

		private static string[] packageSetNames =
		new string []
		{
			"A",
			"B",
			"C"
		};

		private static string[] isolationCodes =
		new string []
		{
			"S", // ISOLATION_SERIALIZABLE
			"R", // ISOLATION_REPEATABLE_READ
			"C", // ISOLATION_READ_COMMITTED
			"U", // ISOLATION_READ_UNCOMMITTED
			"N"  // ISOLATION_NONE
		};

		/// <summary>
		/// Unspecified maps to "N", which ParseIsolationLevel turns back into Unspecified.
		/// </summary>
		private string GetIsolationCode(IsolationLevel level)
		{
			switch (level)
			{
			case IsolationLevel.Unspecified:
				return "N";

			case IsolationLevel.ReadUncommitted:
				return "U";

			case IsolationLevel.ReadCommitted:
				return "C";

			case IsolationLevel.RepeatableRead:
				return "R";

			case IsolationLevel.Serializable:
				return "S";
			}
			// Any level not matched above, such as Chaos or Snapshot, falls back to the
			// read-committed code.
			return "C";
		}

		/// <summary>
		/// The name is fixed text, the one-letter code, more fixed text, then the suffix, e.g.
		/// Serializable with suffix "7" gives "DDAS3207".
		/// </summary>
		private string BuildPackageName(IsolationLevel level, string suffix)
		{
			return "DDA" +
				this.GetIsolationCode(level) +
				"320" +
				suffix;
		}

		int maxPackagesB = 200;
		int maxPackagesC = 2;

		private int counterA;
		private int counterB;
		private int counterC;

		/// <summary>
		/// Each set has its own counter; the first call returns 1, and a value past the set's
		/// maximum wraps back to 1, so results stay in 1..max (A and B: 1..200, C: 1..2). An
		/// unknown set name always gets 1 and moves no counter.
		/// </summary>
		private int NextPackageNumber(string packageSet)
		{
			switch (packageSet)
			{
			case "A":
				this.counterA++;
				if (this.counterA > this.maxPackagesA)
					this.counterA = 1;
				return this.counterA;

			case "B":
				this.counterB++;
				if (this.counterB > this.maxPackagesB)
					this.counterB = 1;
				return this.counterB;

			case "C":
				this.counterC++;
				if (this.counterC > this.maxPackagesC)
					this.counterC = 1;
				return this.counterC;
			}
			return 1;
		}

		/// <summary>
		/// The section of set C that a built-in statement runs in: the section number is the
		/// statement's kind, the package is the one of the connection's isolation level (as the
		/// older GetStaticPackageSectionObject).
		/// </summary>
		internal ErrorContext Create(CursorKind kind)
		{
			DB2ConnectionOptions options = session.ConnectionOptions;
			return new ErrorContext(options.Database, options.PackageCollection, BuildPackageName(options.IsolationLevel, packageSetNames[2]), (int)kind, DefaultToken());
		}

		/// <summary>
		/// The next section of set A for a statement the connection runs itself (as the older
		/// getFreePackageSectionObject gave setAllRegisters); the sections are taken in turn.
		/// </summary>
		internal ErrorContext CreateDynamic()
		{
			DB2ConnectionOptions options = session.ConnectionOptions;
			return new ErrorContext(options.Database, options.PackageCollection, BuildPackageName(options.IsolationLevel, packageSetNames[0]), NextPackageNumber(packageSetNames[0]), DefaultToken());
		}

		/// <summary>
		/// The consistency token of the sections made here: the older DRDAPkgNamCsn's default for
		/// a section given none, in the EBCDIC the package names go in.
		/// </summary>
		private byte[] DefaultToken()
		{
			return session.drdaConnection.EbcdicEncoding.GetBytes("ADO.NET ");
		}

		private ConnectionSession session;
	} // internal sealed class PackageManager
} // namespace JalroNia.DB2
