using System;
using System.Collections.Generic;
using System.Data;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net;
using System.Reflection;
using System.Runtime.InteropServices;
using Selvinex.Wrapping;

namespace Selvinex.Common
{
    /// <summary>
    /// Helpers shared by all folders: embedded resources, application attributes, ranges, dates,
    /// endpoints, device lists and arithmetic text.
    /// </summary>
    public static class Utils
    {
        private const int DIGCF_PRESENT = 0x02;
        private const int DIGCF_DEVICEINTERFACE = 0x10;

        /// <summary>
        /// The embedded resource of that name, or null when the assembly has none.
        /// </summary>
        public static Stream FindResource(Assembly assembly, string name)
        {
            return assembly.GetManifestResourceStream(name);
        }

        /// <summary>
        /// The embedded resources of this library whose names contain the text.
        /// </summary>
        public static Stream[] FindResources(string text)
        {
            var assembly = typeof(Utils).Assembly;
            return assembly.GetManifestResourceNames().Where(i => i.Contains(text)).Select(assembly.GetManifestResourceStream).ToArray();
        }

        private static Assembly Application => Assembly.GetEntryAssembly() ?? typeof(Utils).Assembly;

        public static string GetAppCompany()
        {
            return Application.GetCustomAttribute<AssemblyCompanyAttribute>()?.Company ?? string.Empty;
        }

        /// <summary>
        /// The application's title, or its name when it has no title.
        /// </summary>
        public static string GetAppCaption()
        {
            return Application.GetCustomAttribute<AssemblyTitleAttribute>()?.Title ?? Application.GetName().Name;
        }

        /// <summary>
        /// True when the value lies between minimum and maximum, both included.
        /// </summary>
        public static bool IsInRange<T>(this T value, double minimum, double maximum) where T : IConvertible
        {
            return IsInRange(value, minimum, true, maximum, true);
        }

        public static bool IsInRange<T>(this T value, double minimum, bool includeMinimum, double maximum, bool includeMaximum) where T : IConvertible
        {
            var number = value.ToDouble(CultureInfo.InvariantCulture);
            return (includeMinimum ? number >= minimum : number > minimum) && (includeMaximum ? number <= maximum : number < maximum);
        }

        public static T AdjustToRange<T>(T value, T minimum, T maximum) where T : IComparable<T>
        {
            return value.CompareTo(minimum) < 0 ? minimum : value.CompareTo(maximum) > 0 ? maximum : value;
        }

        public static bool IsValidDate(int year, int month, int day)
        {
            return year >= 1 && year <= 9999 && month >= 1 && month <= 12 && day >= 1 && day <= DateTime.DaysInMonth(year, month);
        }

        public static bool IsValidTime(int hours, int minutes, int seconds)
        {
            return hours >= 0 && hours < 24 && minutes >= 0 && minutes < 60 && seconds >= 0 && seconds < 60;
        }

        /// <summary>
        /// Rounds to the number of fractional digits, which removes the noise that a float value
        /// carries once it is widened to double.
        /// </summary>
        public static double RoundDouble(this double value, int digits = 6)
        {
            return Math.Round(value, digits);
        }

        public static double RoundDouble(this float value, int digits = 6)
        {
            return RoundDouble((double)value, digits);
        }

        /// <summary>
        /// Reads "address:port", as IPEndPoint.ToString writes it.
        /// </summary>
        public static IPEndPoint ParseEndpoint(string text)
        {
            if (!TryParseEndpoint(text, out IPEndPoint result)) throw new FormatException(text);
            return result;
        }

        public static bool TryParseEndpoint(string text, out IPEndPoint result)
        {
            result = null;
            var index = text?.LastIndexOf(':') ?? -1;
            if (index > 0 && IPAddress.TryParse(text.Substring(0, index), out IPAddress address) && ushort.TryParse(text.Substring(index + 1), out ushort port))
                result = new IPEndPoint(address, port);
            return result != null;
        }

        /// <summary>
        /// The device paths of the interfaces of that class, of the attached devices alone when
        /// present is set.
        /// </summary>
        public static string[] ListDevices(Guid guid, bool present)
        {
            var result = new List<string>();
            var set = Setupapi.SetupDiGetClassDevs(ref guid, IntPtr.Zero, IntPtr.Zero, DIGCF_DEVICEINTERFACE | (present ? DIGCF_PRESENT : 0));
            try
            {
                var data = new SetupapiDeviceInterfaceData { Size = Marshal.SizeOf(typeof(SetupapiDeviceInterfaceData)) };
                for (int i = 0; Setupapi.SetupDiEnumDeviceInterfaces(set, IntPtr.Zero, ref guid, i, ref data); i++)
                {
                    int size = 0;
                    Setupapi.SetupDiGetDeviceInterfaceDetail(set, ref data, IntPtr.Zero, 0, ref size, IntPtr.Zero);
                    var detail = Marshal.AllocHGlobal(size);
                    try
                    {
                        // The detail record's size field counts itself and the first character.
                        Marshal.WriteInt32(detail, IntPtr.Size == 8 ? 8 : 4 + Marshal.SystemDefaultCharSize);
                        if (Setupapi.SetupDiGetDeviceInterfaceDetail(set, ref data, detail, size, ref size, IntPtr.Zero))
                            result.Add(Marshal.PtrToStringAuto(detail + 4));
                    }
                    finally
                    {
                        Marshal.FreeHGlobal(detail);
                    }
                }
            }
            finally
            {
                Setupapi.SetupDiDestroyDeviceInfoList(set);
            }
            return result.ToArray();
        }

        /// <summary>
        /// Computes arithmetic text such as "2 * (3 + 0.5)".
        /// </summary>
        public static double ComputeExpression(this string text)
        {
            using (var table = new DataTable { Locale = CultureInfo.InvariantCulture })
                return Convert.ToDouble(table.Compute(text, null), CultureInfo.InvariantCulture);
        }
    }
}
