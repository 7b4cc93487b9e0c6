/*
 * Loads XAML components from the WPF folder of the Selvinex assembly, packs colours into 32-bit
 * integers and back, and walks the visual and logical trees for descendants or ancestors of a
 * type.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Media;

namespace Selvinex.WPF
{
    public static class Helpers
    {
        internal static void LoadComponent(object target, Type type)
        {
            Application.LoadComponent(target, new Uri(string.Format("/{0};component/{1}/{2}.xaml", "Selvinex", "WPF", type.Name), UriKind.Relative));
        }

        internal static ResourceDictionary LoadDictionary(string name)
        {
            return (ResourceDictionary)Application.LoadComponent(new Uri(string.Format("/{0};component/{1}/{2}.xaml", "Selvinex", "WPF", name), UriKind.Relative));
        }

        /// <summary>
        /// Each call loads a fresh dictionary. The style is looked up under the Type itself as key,
        /// and null comes back when that entry is missing or is not a Style.
        /// </summary>
        internal static Style LoadStyle(Type type)
        {
            return LoadDictionary(type.Name)[type] as Style;
        }

        /// <summary>
        /// Alpha fills the top byte, so an alpha of 128 or more gives a negative int. Hex A FF, R
        /// 10, G 20, B 30 packs to FF102030, which is -15720400.
        /// </summary>
        public static int ColorToArgb(Color color)
        {
            int argb = color.A << 24;
            argb |= color.R << 16;
            argb |= color.G << 8;
            argb |= color.B;

            return argb;
        }

        public static Color ArgbToColor(int argb)
        {
            // Right-shifting a negative value copies the sign bit, but each byte cast keeps only
            // the low eight bits, so ColorToArgb output round-trips exactly.
            return Color.FromArgb((byte)(argb >> 24), (byte)(argb >> 16), (byte)(argb >> 8), (byte)argb);
        }

        /// <summary>
        /// A lazy depth-first walk that excludes parent and yields each match before its
        /// descendants.
        /// </summary>
        public static IEnumerable<T> FindVisualChildren<T>(DependencyObject parent) where T : DependencyObject
        {
            if (parent == null) yield break;

            for (int i = 0; i < VisualTreeHelper.GetChildrenCount(parent); i++)
            {
                DependencyObject child = VisualTreeHelper.GetChild(parent, i);

                if (child is T dependency_object) yield return dependency_object;

                foreach (T descendant in FindVisualChildren<T>(child))
                    yield return descendant;
            }
        }

        public static IEnumerable<T> FindLogicalChildren<T>(DependencyObject parent) where T : DependencyObject
        {
            if (parent == null) yield break;

            // Logical children can be plain objects such as strings. These are skipped and not
            // descended into.
            foreach (object child in LogicalTreeHelper.GetChildren(parent))
            {
                if (child is DependencyObject dependency_object)
                {
                    if (dependency_object is T element)
                        yield return element;

                    foreach (T descendant in FindLogicalChildren<T>(dependency_object))
                        yield return descendant;
                }
            }
        }

        public static T GetVisualParent<T>(DependencyObject child) where T : DependencyObject
        {
            // The search starts above child, so child itself never matches. The result is null
            // when no ancestor is a T.
            DependencyObject parent = child != null ? VisualTreeHelper.GetParent(child) : null;

            while (parent != null && !(parent is T))
                parent = VisualTreeHelper.GetParent(parent);

            return parent as T;
        }
    }
}
