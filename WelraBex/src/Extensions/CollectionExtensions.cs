/*
 * Adds ListView.GetItemAt, which hit-tests a point relative to the list and walks up visual
 * parents to the first ListViewItem, returning null on a miss or when no item encloses the hit.
 */
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace WelraBex.Extensions
{
    public static class CollectionExtensions
    {
        public static ListViewItem GetItemAt(this ListView listView, Point clientRelativePosition)
        {
            HitTestResult hitResult = VisualTreeHelper.HitTest(listView, clientRelativePosition);
            DependencyObject visual = hitResult != null ? hitResult.VisualHit : null;

            while (visual != null)
            {
                if (visual is ListViewItem)
                    break;
                visual = VisualTreeHelper.GetParent(visual);
            }
            return (ListViewItem)visual;
        }
    }
}
