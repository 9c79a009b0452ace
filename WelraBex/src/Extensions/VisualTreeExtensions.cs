using System;
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Media3D;

namespace WelraBex.Extensions
{
    public static class VisualTreeExtensions
    {
        /// <summary>
        /// https://stackoverflow.com/questions/39967143/check-if-usercontrol-is-hidden-using-c-sharp/39967267?r=SearchResults#39967267
        /// Given a DependencyObject, will return the root in its Visual/Visual3D tree.
        /// If the root is not a Visual/Visual3D, then when the visual property will
        /// contain the last visual in the tree (most likely a framework element),
        /// the root variable will contain the root object which will not be a visual.
        /// </summary>
        /// <param name="d"></param>
        /// <returns></returns>
        internal static DependencyObject FindVisualTreeRoot(this DependencyObject d)
        {
            // Climbs the logical tree and stops at the first Visual or Visual3D. If none is found,
            // the last logical ancestor is returned.
            DependencyObject visual = d;
            DependencyObject root = d;
            while (visual != null)
            {
                root = visual;
                if ((visual is Visual) || (visual is Visual3D))
                {
                    break;
                }
                visual = LogicalTreeHelper.GetParent(visual);
            }
            return root;
        }

        /// <summary>
        /// https://stackoverflow.com/questions/39967143/check-if-usercontrol-is-hidden-using-c-sharp/39967267?r=SearchResults#39967267
        /// Will return the first ancestor of specified type T
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="d"></param>
        /// <returns></returns>
        public static T GetVisualAncestor<T>(this DependencyObject d) where T : class
        {
            // Get the root of the visual tree.
            DependencyObject root = d.FindVisualTreeRoot();

            // Will return null if the root is not a Visual (i.e. if it is a FrameworkElement that has not yet
            // been added to the visual tree.).
            DependencyObject current = VisualTreeHelper.GetParent(root);

            // Visual parents are walked upward from the root's parent. Null means no ancestor of
            // type T exists.
            while (current != null)
            {
                if (current is T found)
                {
                    return found;
                }
                else
                {
                    current = VisualTreeHelper.GetParent(current);
                }
            }
            return null;
        }

        /// <summary>
        /// Depth-first search that returns the first descendant of type T in child order. Null
        /// means there is no match or the parent is null.
        /// </summary>
        public static T GetVisualChild<T>(DependencyObject parent) where T : DependencyObject
        {
            if (parent != null)
            {
                var childrenCount = VisualTreeHelper.GetChildrenCount(parent);
                for (var i = 0; i < childrenCount; i++)
                {
                    var child = VisualTreeHelper.GetChild(parent, i);
                    // Only non-matching children are searched further, so a match is returned
                    // before its own descendants.
                    if (!(child is T))
                    {
                        child = GetVisualChild<T>(child);
                    }
                    if (child is T found)
                    {
                        return found;
                    }
                }
            }
            return null;
        }

        /// <summary>
        /// True when any part of the element's bounds overlaps the container. Edges that only touch
        /// also count as visible. TransformToAncestor throws if the container is not a visual
        /// ancestor of the element.
        /// </summary>
        public static bool IsElementVisible(FrameworkElement element, FrameworkElement container)
        {
            if (element == null || !element.IsVisible)
            {
                return false;
            }
            if (container == null)
            {
                return false;
            }

            // Retrieve the bounding rectangle of the region we are checking against.
            var boundsOfElement = element.TransformToAncestor(container).TransformBounds(
                new Rect(0.0, 0.0, element.ActualWidth, element.ActualHeight));

            // Retrieve bounding rectangle of the parent item.
            var parentBounds = new Rect(0.0, 0.0, container.ActualWidth, container.ActualHeight);

            // Standard rectangle-overlap test, in container coordinates.
            if (parentBounds.Left > boundsOfElement.Right
                || parentBounds.Right < boundsOfElement.Left
                || parentBounds.Bottom < boundsOfElement.Top
                || parentBounds.Top > boundsOfElement.Bottom)
            {
                return false;
            }

            // Element is at least partially visible within container.
            return true;
        }

        /// <summary>
        /// Only the logical Parent is used. The same exception is thrown when the element is null
        /// and when its parent is not a FrameworkElement.
        /// </summary>
        public static bool IsElementVisibleWithinParent(FrameworkElement element)
        {
            if (element?.Parent is FrameworkElement parent)
            {
                return IsElementVisible(element, parent);
            }

            throw new ArgumentNullException("element", "The element must have a FrameworkElement as a parent");
        }
    }
}
