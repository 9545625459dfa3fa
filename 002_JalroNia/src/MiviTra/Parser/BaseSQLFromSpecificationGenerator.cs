/*
 * Pre-order visitor that collects token values after the first FROM node seen, skipping type-1020
 * nodes and values starting with ';'. It stops when the walk returns to FROM's level or above. A
 * second FROM discards the collection, so the count becomes 0.
 */
namespace MiviTra.Parser {
	using System;
	using System.Collections;

	/// <footprint>
	/// $Revision:   1.6  $
	/// </footprint>
	internal class BaseSQLFromSpecificationGenerator : BaseSQLTreeTraversalVisitor
	{
		internal const string footprint = "$Revision:   1.6  $";

		private int fromLevel = 0;
		private ArrayList objectsInSpecification;

		internal override bool visit(BaseSQLTreeNode node, int level) 
		{
			bool moreToParse = true;

			if ((node.Value != null) && (node.Type != 1020) && node.Value[0] != ';') 
			{
				if (node.equalsIgnoreCase("FROM")) 
				{
					if (this.objectsInSpecification == null)
					{
						this.objectsInSpecification = new ArrayList();
						this.fromLevel = level;
					}
					else 
					{
						this.objectsInSpecification = null;
						moreToParse = false;
					}
				}
				else 
				{
					if (this.objectsInSpecification != null)
					{
						// Nodes at or above FROM's level end the walk, so only tokens nested under
						// FROM's level are kept.
						if (level <= this.fromLevel)
							moreToParse = false;
						else
							this.objectsInSpecification.Add(node.Value);
					}
				}
			}
			return moreToParse;
		}

		internal void generate(BaseSQLTreeNode rootNode)
		{
			BaseSQLTreePreOrderTraverser preOrder = new BaseSQLTreePreOrderTraverser();
			this.fromLevel = 0;
			preOrder.setVisitor(this);
			preOrder.traverse(rootNode);
		}

		internal int getSpecificationObjectCount() 
		{
			int count = 0;
			if (this.objectsInSpecification != null) 
			{
				count = this.objectsInSpecification.Count;
			}
			return count;
		}

		internal string getSpecificationObject(int ordinal)
		{
			string strvalue = (string)this.objectsInSpecification[ordinal];
			return strvalue;
		}
	}
}
