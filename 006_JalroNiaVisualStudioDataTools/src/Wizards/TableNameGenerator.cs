/*
 * Produces table names as a base name plus a counter, keeping each name within a maximum length
 * (128 by default); the generator keeps the base and the counter between calls.
 */
namespace JalroNia.VisualStudio.DataTools.Wizards {
	#region Using Directives
	#endregion

	internal class TableNameGenerator {
		private string baseName;
		private uint suffix;
		private uint maxNameLength;

		internal TableNameGenerator(string baseName) : this(baseName, 128) {
		}

		internal TableNameGenerator(string baseName, uint maxNameLength) {
			this.baseName = baseName;
			this.maxNameLength = maxNameLength;
		}

		internal bool GetTableName(out string tableName) {
			bool hindsightIs20_20 = true;
			tableName = baseName + suffix++;
			// With a maximum of 4 and base "Tab", "Tab0" through "Tab9" are returned, then "Tab10"
			// is too long, so the base shrinks to "Ta" and the next name is "Ta0"; when the base
			// is one character or shorter, false is returned.
			if (tableName.Length > maxNameLength) {
				if (baseName.Length <= 1) {
					hindsightIs20_20 = false;
					suffix = 0;
					tableName = baseName + suffix;
				} else {
					// Make base name shorter and start the suffix over
					baseName = baseName.Substring(0, baseName.Length - 1);
					suffix = 0;
					hindsightIs20_20 = GetTableName(out tableName);
				}
			}
			return hindsightIs20_20;
		}
	}
}
