using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Windows;
using System.Windows.Media;
using Selvinex.Common;
namespace Selvinex.WPF {
	/// <summary>Represents utility methods used by Selvinex UI framework.</summary>
	public static class Helpers {
		#region Resources
		/// <summary>
		/// Resolves "/Selvinex;component/WPF/&lt;TypeName&gt;.xaml", so the XAML file must carry the
		/// type's simple name; renaming the class breaks loading.
		/// </summary>
		internal static void LoadComponent(object target, Type type) {
			Application.LoadComponent(target, new Uri(String.Format("/Selvinex;component/WPF/{0}.xaml", type.Name), UriKind.Relative));
		}

		/// <summary>
		/// The name is used as the XAML file name under the assembly's WPF folder, without the
		/// ".xaml" extension.
		/// </summary>
		internal static ResourceDictionary LoadDictionary(String name) {
			return (ResourceDictionary)Application.LoadComponent(new Uri(String.Format("/Selvinex;component/WPF/{0}.xaml", name), UriKind.Relative));
		}

		/// <summary>
		/// The style is looked up by the Type key inside the dictionary named after that type; it
		/// returns null if the entry is not a Style.
		/// </summary>
		internal static Style LoadStyle(Type type) {
			return LoadDictionary(type.Name)[type] as Style;
		}
		#endregion
		#region Colors
		/// <summary>Creates a composite color integer.</summary>
		/// <param name="color">The source color.</param>
		/// <returns>32bit color integer.</returns>
		public static Int32 ColorToArgb(Color color) {
			// Packs the channels as 0xAARRGGBB, e.g. A=255,R=16,G=32,B=48 gives 0xFF102030
			// (negative as Int32 whenever A >= 128).
			return (Byte)color.A << 24 | (Byte)color.R << 16 | (Byte)color.G << 8 | (Byte)color.B;
		}
		/// <summary>Creates a color from a composite color integer.</summary>
		/// <param name="argb">The source composite color integer.</param>
		/// <returns>The color for the source composite color integer.</returns>
		public static Color ArgbToColor(Int32 argb) {
			// Each Byte cast keeps only the low 8 bits of the shifted value, so this is the exact
			// inverse of ColorToArgb.
			return Color.FromArgb((Byte)(argb >> 24), (Byte)(argb >> 16), (Byte)(argb >> 8), (Byte)argb);
		}
		#endregion
		#region Visual Tree Navigation
		/// <summary>Enumerates visual tree child elements of the type 'T'.</summary>
		/// <typeparam name="T">Element type.</typeparam>
		/// <param name="parent">The source element.</param>
		/// <returns>An enumerator performing visual tree forward iteration through child elements of the type 'T'.</returns>
		public static IEnumerable<T> FindVisualChildren<T>(DependencyObject parent) where T : DependencyObject {
			// A null parent yields an empty sequence rather than throwing.
			if (parent == null) { yield break; }
			for(Int32 i = 0; i < VisualTreeHelper.GetChildrenCount(parent); ++i) {
				var child = VisualTreeHelper.GetChild(parent, i);

				// Matches are yielded before their own descendants: depth-first, pre-order.
				if (child != null && (child is T)) {
					yield return child as T;
				}

				// Recursion also descends through children that are not T, so matches nested under
				// other element types are found.
				foreach (T childOfChild in FindVisualChildren<T>(child)) {
					yield return childOfChild;
				}
			}
		}
		#endregion
		#region Logical Tree Navigation
		/// <summary>Enumerates logical tree child elements of the type 'T'.</summary>
		/// <typeparam name="T">Element type.</typeparam>
		/// <param name="parent">The source element.</param>
		/// <returns>An enumerator performing logical tree forward iteration through child elements of the type 'T'.</returns>
		public static IEnumerable<T> FindLogicalChildren<T>(DependencyObject parent) where T : DependencyObject {
			// A null parent yields an empty sequence rather than throwing.
			if (parent == null) { yield break; }
			foreach (Object child in LogicalTreeHelper.GetChildren(parent)) {
				// Logical children may be plain objects such as strings; only DependencyObjects
				// are matched or descended into.
				if (child is DependencyObject) {
					if (child is T) {
						yield return child as T;
					}

					foreach (T childOfChild in FindLogicalChildren<T>(child as DependencyObject)) {
						yield return childOfChild;
					}
				}
			}
		}
		#endregion
	}
}
