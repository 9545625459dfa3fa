/*
 * Holds a status code and a row descriptor for a ref cursor. The parameter binder creates one for
 * REF CURSOR binds and drops it on Reset, which turns HasCursor false.
 */
namespace JalroNia.Oracle
{
	class RefCursorState
	{
		short statusCode;

		RowDescriptor descriptor;

		internal short StatusCode {
			get { return this.statusCode; }
			set { this.statusCode = value; }
		}

		internal RowDescriptor Descriptor {
			get { return this.descriptor; }
			set { this.descriptor = value; }
		}
	}
}
