/*
 * Wraps the parse-tree root of an escape clause and reads its parts by walking child and sibling
 * nodes, turning nodes back into SQL text with a per-instance BaseSQLStringGenerator. EscapeType
 * is the root node's Type, compared against the constants below. CommonEscapeParameterList finds
 * the first parameter node at construction through a virtual hook and then scans its siblings.
 * CommonCallEscape supplies that hook for call escapes and also exposes the procedure name and,
 * for function calls, the return parameter.
 */
namespace MiviTra.Common {
	using System;
	using System.Text;
	using MiviTra.Parser;
	

	internal class CommonEscape {
		internal const string footprint = "$Revision:   1.3  $";

		internal MiviTra.Parser.BaseSQLStringGenerator generator;
        internal MiviTra.Parser.BaseSQLTreeNode escapeRoot;

		
		internal int EscapeType{
			get { return escapeRoot.Type;}		
		}
		internal const int TIME = 8193;
		internal const int DATE = 8194;
		internal const int TIMESTAMP = 8196;
		internal const int FUNCTION = 8200;
		internal const int OUTER_JOIN = 8208;
		internal const int CALL_PROCEDURE = 8209;
		internal const int CALL_FUNCTION = 8210;
		internal const int ESCAPE = 8212;
		internal const int EXTENSION = 8214;


		internal CommonEscape( MiviTra.Parser.BaseSQLTreeNode escapeRoot) {			
			this.escapeRoot = escapeRoot;
			this.generator = new BaseSQLStringGenerator();			
		}
	}


	internal class CommonEscapeParameterList:CommonEscape {
		internal const string footprint = "$Revision:   1.2  $";
		
		internal MiviTra.Parser.BaseSQLTreeNode leftmostParameter;

		/// <summary>
		/// The base constructor has already set escapeRoot and generator, so the virtual
		/// setLeftmostparameter can use them. The base version leaves leftmostParameter null, which
		/// makes the count 0.
		/// </summary>
		internal CommonEscapeParameterList(MiviTra.Parser.BaseSQLTreeNode escapeRoot):base(escapeRoot) {
			setLeftmostparameter();
		}

		internal virtual void setLeftmostparameter(){
		}	
		/// <summary>
		/// Counts only siblings whose Type is 1024 and skips every other node in the chain.
		/// </summary>
		internal int ParameterCount{
			get{
				MiviTra.Parser.BaseSQLTreeNode temp = leftmostParameter;
				int count = 0;
				while (temp != null) {
					if (temp.Type == 1024) {
						count += 1;
					}
					temp = temp.getRightSibling();
				}
				return count;
			}
		}

		/// <summary>
		/// parameterIndex is 1-based and counts only type-1024 nodes, so 0 or an index beyond the
		/// count returns null. A node whose text fails to generate gives an empty builder.
		/// </summary>
		public StringBuilder getParameter(int parameterIndex){
			MiviTra.Parser.BaseSQLTreeNode temp = leftmostParameter;
			int count = 0;
			while (temp != null) {
				if (temp.Type == 1024) {
					count += 1;
					if (count == parameterIndex) {
						return new StringBuilder(generateText(temp));
					}
				}
				temp = temp.getRightSibling();
			}
			return null;
		}

		/// <summary>
		/// Emits the text of each type-1024 node and ", " for each type-1019 node, in sibling
		/// order.
		/// </summary>
		public string getAllParameters(){
			StringBuilder result = new StringBuilder();
			MiviTra.Parser.BaseSQLTreeNode temp = leftmostParameter;
			while (temp != null) {
				if (temp.Type == 1024) {
						result.Append(generateText(temp));
				} else if (temp.Type == 1019) {
					result.Append(", ");
				}
				temp = temp.getRightSibling();
			}
			return result.ToString();
		}

		/// <summary>
		/// Any generator exception is swallowed and reported as null.
		/// </summary>
		private string generateText(MiviTra.Parser.BaseSQLTreeNode node){			
			try{
			    string result = generator.generateSQL(node, false);
			    return result;
			}catch(Exception){
				return  null;
			}
		}
	}

	internal class CommonCallEscape:CommonEscapeParameterList {
		internal const string footprint = "$Revision:   1.3  $";
		
		MiviTra.Parser.BaseSQLTreeNode returnParameter;
		
		
		internal CommonCallEscape(MiviTra.Parser.BaseSQLTreeNode escapeRoot):base(escapeRoot) {
		}
		
		/// <summary>
		/// For CALL_FUNCTION the root's second child becomes returnParameter. The list node is
		/// always the sibling right after the procedure-name node that ProcedureName reaches (sixth
		/// child for functions, fourth for procedures), and the parameters are its children.
		/// </summary>
		internal override void setLeftmostparameter(){
			leftmostParameter = escapeRoot.leftMostChild();
			if (EscapeType == CommonEscape.CALL_FUNCTION) {
				leftmostParameter = leftmostParameter.getRightSibling();
				returnParameter = leftmostParameter;
				leftmostParameter = leftmostParameter.getRightSibling();
			}
			leftmostParameter = leftmostParameter.getRightSibling();
			leftmostParameter = leftmostParameter.getRightSibling();
			leftmostParameter = leftmostParameter.getRightSibling();
			leftmostParameter = leftmostParameter.leftMostChild();			
		}

		/// <summary>
		/// Set only for CALL_FUNCTION, and unlike the other accessors it lets generator exceptions
		/// propagate.
		/// </summary>
		internal string ReturnParameter{
			get{return generator.generateSQL(returnParameter,false);}
		}
		
		/// <summary>
		/// The procedure-name node is the third child for CALL_PROCEDURE and the fifth otherwise;
		/// it returns null if the text cannot be generated.
		/// </summary>
		internal StringBuilder ProcedureName{
			get{
				MiviTra.Parser.BaseSQLTreeNode temp = escapeRoot.leftMostChild();
				if (this.EscapeType == CALL_PROCEDURE) {
					temp = temp.getRightSibling();	// OPEN
					temp = temp.getRightSibling();	// procedure
				} else {
					temp = temp.getRightSibling();	// OPEN
					temp = temp.getRightSibling();	// param
					temp = temp.getRightSibling();	// EQ
					temp = temp.getRightSibling();	// procedure
				}
				try{
					return new StringBuilder(generator.generateSQL(temp,false));
				}catch(Exception){
					return null;
				}
			}
		}
	}
}
