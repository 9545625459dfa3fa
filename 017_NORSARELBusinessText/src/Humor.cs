/*
 * Declares an empty Humor class with only a parameterless constructor.
 */
namespace NORSAREL.Business.Text
{
	public class Humor
	{
		public Humor()
		{
		}
	}
}
