/*
 * Finds monitors through Windows Forms Screen for a WPF window, a point, or the whole system, and
 * exposes their bounds as WPF rectangles. Instances come only from the static factories, which
 * wrap a Screen object.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows;
using System.Windows.Forms;
using System.Windows.Interop;
using Screen = System.Windows.Forms.Screen;

namespace Selvinex.WPF
{
	public class ScreenInfo
	{
		/// <summary>
		/// Wrapped Windows Forms monitor that the Bounds property reads from.
		/// </summary>
		private readonly Screen screen;

		/// <summary>Границы монитора</summary>
		public Rect Bounds => new Rect(screen.Bounds.X, screen.Bounds.Y, screen.Bounds.Width, screen.Bounds.Height);

		private ScreenInfo(Screen screen)
		{
			this.screen = screen;
		}

		/// <summary>Получение монитора по положению окна</summary>
		/// <param name="window">Окно</param>
		public static ScreenInfo FromWindow(Window window)
		{
			// The window's Win32 handle is used to find the monitor that holds it.
			var helper = new WindowInteropHelper(window);
			return new ScreenInfo(Screen.FromHandle(helper.Handle));
		}

		/// <summary>Получение монитора по расположению точки</summary>
		/// <param name="x">Горизонтальная координата точки</param>
		/// <param name="y">Вертикальная координата точки</param>
		public static ScreenInfo FromPoint(double x, double y)
			=> new ScreenInfo(Screen.FromPoint(new System.Drawing.Point((int)Math.Round(x), (int)Math.Round(y))));

		/// <summary>Получение монитора по расположению точки</summary>
		/// <param name="point">Точка</param>
		public static ScreenInfo FromPoint(System.Windows.Point point)
			=> FromPoint(point.X, point.Y);

		/// <summary>Получение всех мониторов</summary>
		/// <returns>Возвращает список всех подключенных мониторов</returns>
		public static IEnumerable<ScreenInfo> GetAll()
		{
			// A new wrapper is produced lazily for each connected monitor on every enumeration.
			foreach (var monitor in System.Windows.Forms.Screen.AllScreens)
				yield return new ScreenInfo(monitor);
		}

		/// <summary>Получение положения рабочей области виртуального экрана</summary>
		public static Rect GetDesktopArea()
			=> new Rect(SystemParameters.VirtualScreenLeft, SystemParameters.VirtualScreenTop, SystemParameters.VirtualScreenWidth, SystemParameters.VirtualScreenHeight);
	}
}
