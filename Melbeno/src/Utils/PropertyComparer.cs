/*
 * Compares two objects of type T by one property read through a PropertyDescriptor. It uses
 * Comparer<P>.Default, where P is the property's type, obtained through reflection, and multiplies
 * the result by 1 or -1 for the sort direction. SetPropertyAndDirection lets the same instance be
 * reused for a new sort.
 */
using System;
using System.Collections;
using System.ComponentModel;
using System.Reflection;
using System.Collections.Generic;

namespace Melbeno.Utils;
/// <summary>
/// This class is an implementation of the 'IComparer' interface.
/// </summary>
public class PropertyComparer<T> : IComparer<T>
{
    private IComparer comparer;
    private PropertyDescriptor propertyDescriptor;
    /// <summary>
    /// 1 for ascending, -1 for descending. For example, Default returning 1 becomes -1 in a
    /// descending sort.
    /// </summary>
    private int reverse;

    public PropertyComparer(PropertyDescriptor property, ListSortDirection direction)
    {
        SetPropertyDescriptor(property);
        SetListSortDirection(direction);
    }

    #region IComparer<T> Members
    public int Compare(T x, T y)
    {
        return reverse * comparer.Compare(propertyDescriptor.GetValue(x), propertyDescriptor.GetValue(y));
    }
    #endregion

    private void SetPropertyDescriptor(PropertyDescriptor descriptor)
    {
        propertyDescriptor = descriptor;
        // The closed Comparer<> type has to be built at runtime, because the property type is
        // known only from the descriptor.
        Type comparerForPropertyType = typeof(Comparer<>).MakeGenericType(descriptor.PropertyType);
        comparer = (IComparer)comparerForPropertyType.InvokeMember("Default", BindingFlags.Static | BindingFlags.GetProperty | BindingFlags.Public, null, null, null);
    }

    private void SetListSortDirection(ListSortDirection direction)
    {
        reverse = direction == ListSortDirection.Ascending ? 1 : -1;
    }

    public void SetPropertyAndDirection(PropertyDescriptor descriptor, ListSortDirection direction)
    {
        SetPropertyDescriptor(descriptor);
        SetListSortDirection(direction);
    }
}
