/*
 * Moves the selected items of a ListBox one position up or down by building a reordered
 * ListItemCollection and then clearing and refilling the box's Items with it. Each move first asks
 * GetContiguosityBreakpoint for the first unselected index counted from the end the items move
 * toward; selected items in the block before that index are already at the edge and keep their
 * places.
 */
using System;
using System.Web;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;

namespace NORSAREL.Business.Web
{
    public static class UI
    {
        public static class ListBoxes
        {
            public static void MoveSelectedListItemsUp(ref ListBox lb)
            {
                // value tells which row must stay between each contiguous region
                int ContiguosBreakpoint = GetContiguosityBreakpoint(lb.Items, false);

                // create new list
                ListItemCollection newList = new ListItemCollection();
                int i;
                ListItem li;

                // build the new list
                for (i = 0; i < lb.Items.Count; i++)
                {
                    li = lb.Items[i];
                    // A selected item past the breakpoint goes in front of the last item placed,
                    // swapping one step up: with A, B(selected), C the breakpoint is 0, so B lands
                    // before A, giving B, A, C.
                    if ((i > ContiguosBreakpoint) && (newList.Count > 0) && (li.Selected))
                        newList.Insert(newList.Count - 1, li);
                    else
                        newList.Add(li);
                }

                // copy the new list to the listbox
                lb.Items.Clear();
                foreach (ListItem l in newList)
                    lb.Items.Add(l);
            }

            public static void MoveSelectedListItemsDown(ref ListBox lb)
            {
                // value tells which row must stay between each contiguous region
                int ContiguosBreakpoint = GetContiguosityBreakpoint(lb.Items, true);

                // create new list
                ListItemCollection newList = new ListItemCollection();
                ListItem li;
                int i;

                // build the new list
                foreach (ListItem l in lb.Items)
                {
                    // Unselected items are laid down first in their original order, and the
                    // selected items are then inserted among them.
                    if (!l.Selected)
                        newList.Add(l);
                }
                for (i = 0; i < lb.Items.Count; i++)
                {
                    if (lb.Items[i].Selected)
                    {
                        // Index at or beyond the last unselected one means the item is in the
                        // trailing selected block, so it goes back to its own index. For
                        // A(selected), B, C the breakpoint is 2, newList is B, C, and A at index 0
                        // takes the final branch, giving B, A, C.
                        if (i >= ContiguosBreakpoint)
                            newList.Insert(i, lb.Items[i]);
                        else if (i == 2)
                            newList.Insert(3, lb.Items[i]);
                        else if (i == (lb.Items.Count - 1)) // move bottom item to the beginning
                            newList.Insert(0, lb.Items[i]);
                        else if (i < newList.Count)
                            newList.Insert(i + 1, lb.Items[i]);
                        else if (i == newList.Count)
                            newList.Add(lb.Items[i]);
                    }
                }

                // copy the new list to the listbox
                lb.Items.Clear();
                foreach (ListItem l in newList)
                    lb.Items.Add(l);
            }

            /// <summary>
            /// Returns the index of the first unselected item, scanning from the bottom when
            /// CountBackwards is set and from the top otherwise.
            /// </summary>
            private static int GetContiguosityBreakpoint(ListItemCollection lic, bool CountBackwards)
            {
                int i;
                if (CountBackwards)
                {
                    // backwards
                    i = lic.Count - 1;
                    while (i >= 0)
                    {
                        if (!lic[i].Selected)
                            return i;
                        i--;
                    }

                    // Every item is selected; with breakpoint 0 each selected item is re-inserted
                    // at its own index, so the order is kept.
                    return 0;
                }
                else
                {
                    // forwards
                    for (i = 0; i < lic.Count; i++)
                    {
                        if (!lic[i].Selected)
                            return i;
                    }

                    // Every item is selected; no index exceeds Count - 1, so moving up keeps the
                    // order.
                    return lic.Count - 1;
                }
            }
        }
    }
}
