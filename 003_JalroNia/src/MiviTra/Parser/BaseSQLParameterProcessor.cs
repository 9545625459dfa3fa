using System;
using System.Collections;

namespace MiviTra.Parser
{
	/// <summary>
	/// Collects the bind variable nodes of a parse tree.
	/// </summary>
	internal sealed class BaseSQLParameterProcessor:
		BaseSQLTreeTraversalVisitor
	{
		internal const string footprint = "$Revision:   1.7  $";
		//
		private ArrayList  parameterNodes = null;

		//=================

		internal ArrayList getParameterNodes(BaseSQLTreeNode root)
		{
			BaseSQLTreePreOrderTraverser traverser = new BaseSQLTreePreOrderTraverser();
			//
			traverser.setVisitor(this);
			traverser.traverse(root);
			//
			return parameterNodes;
		}

		//=================

		internal override bool visit(BaseSQLTreeNode node,
									 int level)
		{
			//
			// specifically watching for a sub class type
			//  named bind_variable
			//  simply collecting every such node
			//
			if (node.Type == 1018)
			{
				//
				// handle lazy instantiate
				//
				if (parameterNodes == null)
				{
					// Created only on the first bind variable, so a tree without any returns null
					// rather than an empty list.
					parameterNodes = new ArrayList();
				}
				//
				parameterNodes.Add(node);
			}
			// Always continues, so every bind variable in the whole tree is collected in
			// pre-order.
			return true;
		}
	}
}
