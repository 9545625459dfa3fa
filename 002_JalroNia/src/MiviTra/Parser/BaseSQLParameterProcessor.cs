using System;
using System.Collections;

namespace MiviTra.Parser
{
	/// <summary>
	///
	///  This visitor class determines whether any of the nodes are identified
	///  as parameter markers (i.e. "?" in SQL queries)
	///
	/// </summary>
	/// 
	internal sealed class BaseSQLParameterProcessor : BaseSQLTreeTraversalVisitor
	{
		internal const string footprint = "$Revision:   1.7  $";

		private const int ParameterValueToken = 1018;

		private ArrayList parameterNodes;

		/// <summary>
		/// Returns null, not an empty list, when the tree holds no parameter markers.
		/// </summary>
		internal ArrayList getParameterNodes(BaseSQLTreeNode root)
		{
			BaseSQLTreePreOrderTraverser thePreOrderTraverser = 
				new BaseSQLTreePreOrderTraverser();
			thePreOrderTraverser.setVisitor(this);
			thePreOrderTraverser.traverse(root);
			return parameterNodes;
		}
		
		internal override bool visit(BaseSQLTreeNode node, int level)
		{
			if (node.Type == ParameterValueToken)
			{
				// Created lazily, so the list is never reset between calls and a second call on
				// the same instance appends to the first result.
				if (parameterNodes == null)
					parameterNodes = new ArrayList();
				parameterNodes.Add(node);
			}

			// Always true so that every marker in the tree is collected.
			return true;
		}
	}
}
