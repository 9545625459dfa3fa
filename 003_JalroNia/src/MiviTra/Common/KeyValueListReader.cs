/*
 * Walks a key/value list in a parse tree ended by a "}" node, using two independent cursors that
 * share one currentType. The constructor fixes listStart. On its first call MoveNextKey descends
 * while the node is a list token (1035, 1036 or 1037); each call then steps along until the "}"
 * node, exposing the key through GetKeyText and a type through CurrentType. MoveNextValue walks
 * from listStart in steps of two method_17 calls and stops at a node of type 1038; GetValueText
 * and GetNextValueText read the current value node. Text comes from the base's converter, and any
 * exception it throws becomes null.
 */
using System;
using Formula.Parser;
namespace MiviTra.Common
{
	internal class KeyValueListReader : ParseNodeWrapper
	{
		internal const string SourceRevision = "$Revision:   1.2.6.0  $";
		internal const int ContinueType = 1036;
		internal const int EndType = 1037;
		internal const int StartType = 1035;
		private SqlToken listStart;
		private SqlToken keyCursor;
		private SqlToken valueCursor;
		private int currentType;
		private SqlToken keyNode;
		private SqlToken valueNode;
		/// <summary>
		/// Each cursor is positioned on its first call; these flags mark whether that first call
		/// has happened.
		/// </summary>
		private bool firstKey = true;
		private bool firstValue = true;
		internal KeyValueListReader(SqlToken token) : base(token)
		{
			this.listStart = token.method_16();
			this.listStart = this.listStart.method_17();
			this.listStart = this.listStart.method_17();
		}
		internal bool MoveNextKey()
		{
			bool result = true;
			if (this.firstKey)
			{
				this.keyCursor = this.listStart;
				while (this.IsListToken(this.keyCursor.method_0()))
				{
					this.keyCursor = this.keyCursor.method_16();
					this.keyCursor = this.keyCursor.method_17();
					this.keyCursor = this.keyCursor.method_17();
				}
				this.firstKey = false;
			}
			this.keyCursor = this.keyCursor.method_17();
			if (this.keyCursor.method_2().Equals("}"))
			{
				result = false;
			}
			if (result)
			{
				this.keyNode = this.keyCursor.method_17();
				// currentType comes from the node reached by method_11, not from keyNode itself.
				this.keyCursor = this.keyCursor.method_11();
				this.currentType = this.keyCursor.method_0();
			}
			else
			{
				this.keyNode = null;
				// At the end keyNode is cleared, so GetKeyText returns null, and currentType
				// becomes 1016.
				this.currentType = 1016;
				result = false;
			}
			return result;
		}
		internal bool MoveNextValue()
		{
			bool result = true;
			if (this.firstValue)
			{
				this.valueCursor = this.listStart;
				// The first value call overwrites any type that MoveNextKey left in currentType.
				this.currentType = this.valueCursor.method_0();
				this.valueCursor = this.valueCursor.method_16();
				this.valueNode = this.valueCursor;
				this.firstValue = false;
			}
			else
			{
				this.valueCursor = this.valueCursor.method_17();
				this.valueCursor = this.valueCursor.method_17();
				// A node whose type is not 1023, not a list token and not 1038 leaves valueNode
				// where it was and still returns true.
				if (this.valueCursor.method_0() == 1023)
				{
					this.valueNode = this.valueCursor;
				}
				else
				{
					if (this.IsListToken(this.valueCursor.method_0()))
					{
						this.valueCursor = this.valueCursor.method_16();
						this.valueNode = this.valueCursor;
					}
					else
					{
						if (this.valueCursor.method_0() == 1038)
						{
							result = false;
							this.valueNode = null;
						}
					}
				}
			}
			return result;
		}
		private bool IsListToken(int tokenType)
		{
			return 1035 == tokenType || 1036 == tokenType || 1037 == tokenType;
		}
		internal string GetKeyText()
		{
			if (this.keyNode == null)
			{
				return null;
			}
			string result;
			try
			{
				result = this.converter.method_0(this.keyNode, false);
			}
			catch (Exception)
			{
				result = null;
			}
			return result;
		}
		internal int CurrentType()
		{
			return this.currentType;
		}
		internal string GetValueText()
		{
			// Needs a prior MoveNextValue that returned true; once it has returned false,
			// valueNode is null.
			SqlToken token = this.valueNode.method_16();
			string result;
			try
			{
				result = this.converter.method_0(token, false);
			}
			catch (Exception)
			{
				result = null;
			}
			return result;
		}
		internal string GetNextValueText()
		{
			SqlToken token = this.valueNode.method_16();
			token = token.method_17();
			// Unlike GetValueText, this returns null when the value has no following node.
			if (token == null)
			{
				return null;
			}
			string result;
			try
			{
				result = this.converter.method_0(token, false);
			}
			catch (Exception)
			{
				result = null;
			}
			return result;
		}
	}
}
