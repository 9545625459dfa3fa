using System.Linq;
using System.Web.UI.WebControls;
using NORSAREL.Business.Web;
using Xunit;

namespace NORSAREL.Tests
{
	public class ListBoxTests
	{
		private static ListBox Make(params string[] selected)
		{
			var lb = new ListBox();
			foreach (var s in new[] { "A", "B", "C", "D" })
				lb.Items.Add(new ListItem(s) { Selected = selected.Contains(s) });
			return lb;
		}

		private static string Order(ListBox lb)
		{
			return string.Concat(lb.Items.Cast<ListItem>().Select(i => i.Text));
		}

		[Fact]
		public void SelectedItemsMoveUpAndDown()
		{
			var lb = Make("B", "D");
			UI.ListBoxes.MoveSelectedListItemsUp(ref lb);
			Assert.Equal("BADC", Order(lb));

			lb = Make("A");
			UI.ListBoxes.MoveSelectedListItemsDown(ref lb);
			Assert.Equal("BACD", Order(lb));

			lb = Make("A", "B", "C", "D");
			UI.ListBoxes.MoveSelectedListItemsUp(ref lb);
			Assert.Equal("ABCD", Order(lb));
		}
	}
}
