/*
 * Sorts ListView items by the text of one subitem column using culture-sensitive String.Compare,
 * and negates the result for descending order. With no arguments it sorts column 0 ascending.
 */
using System;
using System.Collections;
using System.Windows.Forms;

namespace Melbeno.Utils;

/// <summary>
/// This class is an implementation of the 'IComparer' interface.
/// </summary>
public class ListViewItemComparer : IComparer
{
    /// <summary>
    /// Specifies the column to be sorted
    /// </summary>
    private readonly int _col;
    private readonly SortOrder _order;

    public ListViewItemComparer()
    {
        _col = 0;
        _order = SortOrder.Ascending;
    }

    public ListViewItemComparer(int column, SortOrder order)
    {
        _col = column;
        _order = order;
    }

    public int Compare(object x, object y)
    {
        int returnValue;
        try
        {
            // Any failure, such as a column index past an item's subitems or an argument that
            // isn't a ListViewItem, is written to the console, and the pair then compares as
            // equal.
            returnValue = String.Compare(((ListViewItem)x).SubItems[_col].Text,
                ((ListViewItem)y).SubItems[_col].Text);
            if (_order == SortOrder.Descending)
            {
                returnValue *= -1;
            }
            return returnValue;
        }
        catch (Exception e)
        {
            Console.WriteLine(e);
        }
        return 0;
    }
}
