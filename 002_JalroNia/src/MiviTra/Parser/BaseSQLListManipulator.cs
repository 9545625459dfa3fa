/*
 * Base list visitor whose listElements holds flat pairs of element number and node, filled by
 * subclasses during a walk. getElement and getElementNodes return the values or nodes of one
 * element, or null if it has none. setElement parses replacement text and splices it over that
 * element's nodes. Its own visit collects nothing.
 */
namespace MiviTra.Parser {
	using System;
	using System.Collections;

	/// <footprint>
	/// $Revision:   1.9  $
	/// </footprint>
	internal class BaseSQLListManipulator : BaseSQLTreeTraversalVisitor
	{
		internal const string footprint = "$Revision:   1.9  $";

		protected ArrayList listElements;

		internal BaseSQLListManipulator()
		{
			this.listElements = new ArrayList();
		}

		internal ArrayList getElement(int index) 
		{
			ArrayList list = new ArrayList();
			int size = this.listElements.Count;

			for (int i = 0; i < size; i++) 
			{
				// Pairs are read two slots at a time, so [0, a, 1, b, 1, c] gives getElement(1)
				// the values of b and c.
				int elementNumber = (int)this.listElements[i];
				i++;
				BaseSQLTreeNode node = (BaseSQLTreeNode)this.listElements[i];
				if (elementNumber == index) 
				{
					list.Add(node.Value);
				}
			}

			if (list.Count == 0) list = null;
			return list;
		}

		internal ArrayList getElementNodes(int index) 
		{
			ArrayList list = null;
			int size = this.listElements.Count;

			list = new ArrayList();
			for (int i = 0; i < size; i++) 
			{
				int elementNumber = (int)this.listElements[i];
				i++;
				BaseSQLTreeNode node = (BaseSQLTreeNode)this.listElements[i];
				if (elementNumber == index) 
				{
					list.Add(node);
				}
			}

			if (list.Count == 0) list = null;
			return list;
		}

		internal void setElement(int index, string newValue)
		{
			BaseSQLTreeNode firstCandidate = null;
			BaseSQLTreeNode secondCandidate = null;

			int size = this.listElements.Count;
			for (int i = 0; i < size; i++) 
			{
				int elementNumber = (int)this.listElements[i];
				i++;
				BaseSQLTreeNode node = (BaseSQLTreeNode)this.listElements[i];
				if (elementNumber == index) 
				{
					// secondCandidate ends as the element's first node with non-blank text and
					// firstCandidate as its last node, so leading blank nodes stay outside the
					// replaced range.
					if (secondCandidate == null && node.Value.Trim().Length != 0)
					{
						secondCandidate = node;
					}
						
					firstCandidate = node;
				}

			}

			if (firstCandidate != null) 
			{
				// The snippet is parsed by a fresh parser with no owning BaseSQL.
				BaseSQLParser p = new BaseSQLParser();
				p.setUp(null);
				BaseSQLTreeNode snippetTree = p.parse(newValue, '"');
	
				BaseSQLTreeNode parent = secondCandidate.getParent();
				parent.replaceRange(secondCandidate, firstCandidate, snippetTree);
			}
		}

		internal override bool visit(BaseSQLTreeNode node, int level)
		{
			return true;
		}
	}
	
}
