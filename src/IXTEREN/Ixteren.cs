/*
 * Static helpers turn gripper device codes and flags into display text, map gripper type numbers
 * to product names and feature checks, translate data types between the SMP and JSON-socket enums,
 * convert serial numbers between an eight-character letter-and-digit form and a 32-bit number, and
 * list embedded parameter metadata resources. Every label passes through Localizer, which receives
 * either an enum value or an English/German text pair. The short-name list methods call the
 * single-flag methods once for each set bit. GetParameterMetadataVersions builds on the sorted
 * resource list from GetParameterMetadataResources, so both share the same file-name pattern.
 * Nothing here keeps state between calls.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using Selvinex.Common;
using Selvinex.IO;
using Selvinex.SMP;

namespace Selvinex.IXTEREN
{
    public static class Ixteren
    {
        #region CONSTANTS

        /// <summary>
        /// The resource filter and the version parser both use this name, and the sort regex
        /// repeats it literally, so renaming it means changing that pattern too.
        /// </summary>
        private const string PARAMETER_FILE_NAME      = "IxterenParameters";
        /// <summary>
        /// Matched with EndsWith, without a leading dot, and the version parser assumes exactly one
        /// dot comes before it.
        /// </summary>
        private const string PARAMETER_FILE_EXTENSION = "meta";

        #endregion

        #region METHODS

        #region GetIdentifier

        /// <summary>
        ///     Get the identifier of the given parameter code.
        /// </summary>
        /// <param name="code">
        ///     The parameter code for which the identifier should be returned
        /// </param>
        /// <returns>
        ///     The identifier from the metadata file if available, otherwise the uint16 representation of the code. Example:
        ///     0x0004 '1001 _MinWpAngle'.
        /// </returns>
        public static string GetParameterIdentifier(IxterenParameterCode code)
        {
            // X4 zero-pads to four hex digits, so code 4 becomes "0x0004". Only values defined in
            // the enum get the localized name in quotes; undefined values return just the number.
            return Enum.IsDefined(typeof(IxterenParameterCode), code)
                ? $"0x{(ushort) code:X4} '{Localizer.GetString(code)}'"
                : $"0x{(ushort) code:X4}";
        }

        /// <summary>
        ///     Get the identifier of the given command code.
        /// </summary>
        /// <param name="code">
        ///     The command code for which the identifier should be returned
        /// </param>
        /// <returns>
        ///     The identifier from the metadata file if available, otherwise the uint8 representation of the code. Example:
        ///     0xDB 'RebootDevice'.
        /// </returns>
        public static string GetCommandIdentifier(IxterenCommandCode code)
        {
            // Unlike parameter codes, the quoted part is the enum member name itself and is not
            // localized; X2 gives two hex digits, for example "0xDB".
            return Enum.IsDefined(typeof(IxterenCommandCode), code) ? $"0x{(byte) code:X2} '{code}'" : $"0x{(byte) code:X2}";
        }

        #endregion

        #region StatusFlags

        /// <summary>
        ///     Get the short name of the given status flag
        /// </summary>
        /// <param name="flag">
        ///     The status flag of which the short name should be returned
        /// </param>
        /// <returns>
        ///     A short string for displaying the status flag
        /// </returns>
        public static string GetStatusFlagShortName(IxterenStatusFlags flag)
        {
            // Each case passes an English/German pair to Localizer, which chooses the text to
            // show.
            switch (flag)
            {
                case IxterenStatusFlags.GpeActivated:     return Localizer.GetString(("GPE activated",                  "GPE aktiviert"));
                case IxterenStatusFlags.WpLost:           return Localizer.GetString(("Wp lost",                        "Werkst. verloren"));
                case IxterenStatusFlags.WrongWpGripped:   return Localizer.GetString(("Wrong wp gripped",               "Falsches Werkst."));
                case IxterenStatusFlags.BrakeReleased:    return Localizer.GetString(("Manual movement released",       "Man. Bwg. freigegeben"));
                case IxterenStatusFlags.SoftlimitReached: return Localizer.GetString(("Softlimit reached",              "Softlimit"));
                case IxterenStatusFlags.Referenced:       return Localizer.GetString(("Referenced",                     "Referenziert"));
                case IxterenStatusFlags.NoWpDetected:     return Localizer.GetString(("No wp detected",                 "Kein Werkstück"));
                case IxterenStatusFlags.WpGripped:        return Localizer.GetString(("Wp gripped",                     "Gegriffen"));
                case IxterenStatusFlags.PosReached:       return Localizer.GetString(("Pos reached",                    "Positioniert"));
                case IxterenStatusFlags.WpPreGripStarted: return Localizer.GetString(("Wp pre-grip started",            "Nachgreifen"));
                case IxterenStatusFlags.ReadyForOp:       return Localizer.GetString(("Ready for op",                   "Betriebsbereit"));
                case IxterenStatusFlags.CtrlAuthorityFb:  return Localizer.GetString(("Ctrl authority fb",              "Feldbus"));
                case IxterenStatusFlags.ReadyForSd:       return Localizer.GetString(("Ready for sd",                   "Abschaltbereit"));
                case IxterenStatusFlags.NotFeasible:      return Localizer.GetString(("Not feasible",                   "Nicht durchführb."));
                case IxterenStatusFlags.CmdSuccess:       return Localizer.GetString(("Cmd success",                    "Kdo. erfolgreich"));
                case IxterenStatusFlags.CmdRcvdTgl:       return Localizer.GetString(("Cmd rcvd tgl",                   "Kommandowechsel"));
                case IxterenStatusFlags.Warning:          return Localizer.GetString(("Warning",                        "Warnung"));
                case IxterenStatusFlags.Error:            return Localizer.GetString(("Error",                          "Fehler"));
                // Reached for None, combined or undefined values: Enum.ToString gives the member
                // name, a comma-separated list of names, or the plain number.
                default:                              return flag.ToString();
            }
        }

        /// <summary>
        ///     Get all short names of the status flags in the given enumeration
        /// </summary>
        /// <param name="flags">
        ///     The combined status flags of which the short names will be returned
        /// </param>
        /// <returns>
        ///     An enumeration of all short-names of the includes flags
        /// </returns>
        public static IEnumerable<string> GetStatusShortNames(IxterenStatusFlags flags)
        {
            // None is handled on its own because HasFlag(None) is true for every value, so the
            // loop below has to skip it and would otherwise return nothing at all.
            if (flags != IxterenStatusFlags.None)
            {
                // Enum.GetValues returns members in ascending numeric order, so names come out
                // lowest bit first. Set bits that match no defined member are dropped without
                // notice. A defined member that combines several bits is listed whenever all of
                // its bits are set.
                foreach (IxterenStatusFlags flag in Enum.GetValues(typeof(IxterenStatusFlags)))
                    if (flags.HasFlag(flag) && flag != IxterenStatusFlags.None)
                        yield return GetStatusFlagShortName(flag);
            }
            else
                yield return Localizer.GetString(("None", "Keine"));
        }

        #endregion

        #region ControlFlags

        /// <summary>
        ///     Get the short name of the given control flag
        /// </summary>
        /// <param name="flag">
        ///     The control flag of which the short name should be returned
        /// </param>
        /// <returns>
        ///     A short string for displaying the control flag
        /// </returns>
        public static string GetControlFlagShortName(IxterenControlFlags flag)
        {
            // Same pattern as the status flags: a localized English/German pair for each single
            // control flag.
            switch (flag)
            {
                case IxterenControlFlags.ActivateGpe:   return Localizer.GetString(("Activate GPE",               "GPE aktivieren"));
                case IxterenControlFlags.GrpWpAtPos:    return Localizer.GetString(("Grp wp at pos",              "Werkst. greifen an erw. Pos."));
                case IxterenControlFlags.JogNegative:   return Localizer.GetString(("Jog-",                      "Tipp-"));
                case IxterenControlFlags.JogPositive:   return Localizer.GetString(("Jog+",                      "Tipp+"));
                case IxterenControlFlags.Ref:           return Localizer.GetString(("Reference",                 "Referenzieren"));
                case IxterenControlFlags.ReleaseWp:     return Localizer.GetString(("Release wp",                "Werkst. freigeben"));
                case IxterenControlFlags.GrpWp:         return Localizer.GetString(("Grp wp",                    "Werkst. greifen"));
                case IxterenControlFlags.PosAbsolute:   return Localizer.GetString(("Pos absolute",              "Pos. absolut"));
                case IxterenControlFlags.PosRelative:   return Localizer.GetString(("pos relative",              "Pos. relativ"));
                case IxterenControlFlags.FastStop:      return Localizer.GetString(("Fast stop",                 "Schnellstopp"));
                case IxterenControlFlags.Stop:          return Localizer.GetString(("Stop",                      "Stopp"));
                case IxterenControlFlags.Ack:           return Localizer.GetString(("Ack",                       "Quittieren"));
                case IxterenControlFlags.PrepShutdown:  return Localizer.GetString(("Prep shutdown",             "Herunterf. vorb."));
                case IxterenControlFlags.Softreset:     return Localizer.GetString(("Softreset",                 "Neustart"));
                case IxterenControlFlags.ReleaseBrk:    return Localizer.GetString(("Release manual movement",   "Man. Bwg. freigeben"));
                case IxterenControlFlags.RptCmdTgl:     return Localizer.GetString(("Rpt cmd tgl",               "Kdo. wiederh."));
                case IxterenControlFlags.GripDir:       return Localizer.GetString(("Grip dir",                  "Greifrichtung"));
                // None, combined or undefined control values fall back to the enum's own ToString
                // text.
                default:                            return flag.ToString();
            }
        }

        /// <summary>
        ///     Get all short names of the control flags in the given enumeration
        /// </summary>
        /// <param name="flags">
        ///     The combined control flags of which the short names will be returned
        /// </param>
        /// <returns>
        ///     An enumeration of all short-names of the includes flags
        /// </returns>
        public static IEnumerable<string> GetControlShortNames(IxterenControlFlags flags)
        {
            // Mirrors GetStatusShortNames: None gives the single localized word, and any other
            // value is split into its defined single members in ascending numeric order.
            if (flags != IxterenControlFlags.None)
            {
                foreach (IxterenControlFlags flag in Enum.GetValues(typeof(IxterenControlFlags)))
                    if (flags.HasFlag(flag) && flag != IxterenControlFlags.None)
                        yield return GetControlFlagShortName(flag);
            }
            else
                yield return Localizer.GetString(("None", "Keine"));
        }

        #endregion

        #region FieldbusType/GripperType

        /// <summary>
        ///     Get a suffix string which represents the given fieldbus type.
        /// </summary>
        /// <param name="fieldbus">
        ///     The fieldbus type to convert
        /// </param>
        /// <param name="abbreviation">
        ///     Contains the suffix string if the method returns <see langword="true" /> otherwise an empty string.
        /// </param>
        /// <returns>
        ///     Returns <see langword="true" /> if a suffix string was found for the given fieldbus type, otherwise
        ///     <see langword="false" />.
        /// </returns>
        public static bool GetFieldbusAbbreviation(IxterenFieldbusType fieldbus, out string abbreviation)
        {
            // Set before the switch so the out parameter is always assigned, including for
            // fieldbus types that have no case.
            abbreviation = string.Empty;

            switch (fieldbus)
            {
                case IxterenFieldbusType.Profinet:  abbreviation = "PN"; break;
                case IxterenFieldbusType.EtherNetIP:  abbreviation = "EI"; break;
                case IxterenFieldbusType.EtherCAT:  abbreviation = "EC"; break;
                case IxterenFieldbusType.IOLink:  abbreviation = "IL"; break;
                case IxterenFieldbusType.ModbusRTU:  abbreviation = "MB"; break;
            }

            // The return value only reports whether one of the five cases matched, since each case
            // sets a non-empty two-letter code.
            return abbreviation != string.Empty;
        }

        /// <summary>
        ///     Gets the product line name in SAP NM-Format
        /// </summary>
        /// <param name="gripper">
        ///     Gripper type to get product line name from
        /// </param>
        /// <returns>
        ///     The resulting product line string (e.g. 'EGU-EI70-2-P-OF')
        /// </returns>
        public static string GetProductName(IxterenGripperType gripper, IxterenFieldbusType? fieldbus = null)
        {
            // The suffix is inserted only for type numbers 6 to 27, the union of the IsEGU and
            // IsEGK ranges, and only when a fieldbus is given and has an abbreviation. It goes in
            // at character index 6 of the localized name, so that name needs at least six
            // characters or Insert throws ArgumentOutOfRangeException. For example, with EtherCAT,
            // "-EC" follows the sixth character.
            string abbreviation;

            // fieldbus suffix for electric grippers
            if (gripper >= IxterenGripperType.EGU50NB && gripper <= IxterenGripperType.EGU80MSD
                && fieldbus != null && GetFieldbusAbbreviation(fieldbus.Value, out abbreviation))
                return Localizer.GetString(gripper).Insert(6, "-" + abbreviation);
            else
                return Localizer.GetString(gripper);
        }

        /// <summary>
        ///     Returns whether the gripper has an integrated controller
        /// </summary>
        /// <param name="type">
        ///     Gripper type to check
        /// </param>
        public static bool IsEGI(IxterenGripperType type)
        {
            return type == IxterenGripperType.EGI_40 || type == IxterenGripperType.EGI_80;
        }

        /// <summary>
        ///     Returns whether the gripper has an external controller
        /// </summary>
        /// <param name="type">
        ///     Gripper type to check
        /// </param>
        public static bool IsEGU(IxterenGripperType type)
        {
            // Two separate ranges, 6 to 13 and 20 to 27, with IsEGK's 14 to 19 falling between
            // them, so no type number is in both IsEGU and IsEGK.
            return (type >= IxterenGripperType.EGU50NB && type <= IxterenGripperType.EGU80MB) ||
                   (type >= IxterenGripperType.EGU50NSD && type <= IxterenGripperType.EGU80MSD);
        }

        /// <summary>
        ///     Returns whether the gripper has a mp-li controller
        /// </summary>
        /// <param name="type">
        ///     Gripper type to check
        /// </param>
        public static bool IsEGK(IxterenGripperType type)
        {
            // Covers exactly the gap of 14 to 19 that IsEGU leaves out.
            return type >= IxterenGripperType.EGK25NB && type <= IxterenGripperType.EGK50MB;
        }

        /// <summary>
        ///     Returns whether the gripper has a brake
        /// </summary>
        /// <param name="type">
        ///     Gripper type to check
        /// </param>
        public static bool HasBrake(IxterenGripperType type)
        {
            // Three named types plus the upper four numbers of each block: 10 to 13 and 24 to 27
            // from the IsEGU ranges, and 17 to 19 from the IsEGK range.
            return type == IxterenGripperType.EGI_80 || type == IxterenGripperType.EGL2_90 || type == IxterenGripperType.EGL_C
                   || (type >= IxterenGripperType.EGU50MB && type <= IxterenGripperType.EGU80MB)
                   || (type >= IxterenGripperType.EGK25MB && type <= IxterenGripperType.EGK50MB)
                   || (type >= IxterenGripperType.EGU50MSD && type <= IxterenGripperType.EGU80MSD);
        }

        /// <summary>
        ///     Returns whether the gripper has a dustseal
        /// </summary>
        /// <param name="type">
        ///     Gripper type to check
        /// </param>
        public static bool HasDustSeal(IxterenGripperType type)
        {
            // Equal to the upper IsEGU range, so every type with a dust seal also counts as IsEGU.
            return type >= IxterenGripperType.EGU50NSD && type <= IxterenGripperType.EGU80MSD;
        }

        /// <summary>
        ///     Converts from <see cref="Selvinex.SMP.SmpDataType" /> to <see cref="Selvinex.IO.JsonSocketDataType" />
        /// </summary>
        /// <remarks>
        ///     <see cref="Selvinex.SMP.SmpDataType.DT_UNKNOWN" /> will simply be converted into
        ///     <see cref="Selvinex.IO.JsonSocketDataType.UNDEFINED" />
        /// </remarks>
        public static JsonSocketDataType ConvertDataType(SmpDataType type)
        {
            // DT_STRING maps to CHAR and DT_BINARY to OCTET. All other listed types map one-to-one
            // by width and signedness.
            switch (type)
            {
                case SmpDataType.DT_UINT8:   return JsonSocketDataType.UINT8;
                case SmpDataType.DT_INT8:    return JsonSocketDataType.SINT8;
                case SmpDataType.DT_UINT16:  return JsonSocketDataType.UINT16;
                case SmpDataType.DT_INT16:   return JsonSocketDataType.SINT16;
                case SmpDataType.DT_UINT32:  return JsonSocketDataType.UINT32;
                case SmpDataType.DT_INT32:   return JsonSocketDataType.SINT32;
                case SmpDataType.DT_UINT64:  return JsonSocketDataType.UINT64;
                case SmpDataType.DT_INT64:   return JsonSocketDataType.SINT64;
                case SmpDataType.DT_FLOAT:   return JsonSocketDataType.FLOAT;
                case SmpDataType.DT_STRING:  return JsonSocketDataType.CHAR;
                case SmpDataType.DT_BOOL:    return JsonSocketDataType.BOOL;
                case SmpDataType.DT_BINARY:  return JsonSocketDataType.OCTET;
                case SmpDataType.DT_ENUM:    return JsonSocketDataType.ENUM;
            }

            // DT_UNKNOWN and any value without a case end up here.
            return JsonSocketDataType.UNDEFINED;
        }

        /// <summary>
        ///     Converts from <see cref="Selvinex.IO.JsonSocketDataType" /> to <see cref="Selvinex.SMP.SmpDataType" />
        /// </summary>
        /// <remarks>
        ///     <see cref="Selvinex.IO.JsonSocketDataType.UNDEFINED" /> will simply be converted into
        ///     <see cref="Selvinex.SMP.SmpDataType.DT_UNKNOWN" />
        /// </remarks>
        public static SmpDataType ConvertDataType(JsonSocketDataType type)
        {
            // The exact inverse of the overload above, so the thirteen mapped types survive a
            // round trip in either direction.
            switch (type)
            {
                case JsonSocketDataType.BOOL:    return SmpDataType.DT_BOOL;
                case JsonSocketDataType.SINT8:   return SmpDataType.DT_INT8;
                case JsonSocketDataType.SINT16:  return SmpDataType.DT_INT16;
                case JsonSocketDataType.SINT32:  return SmpDataType.DT_INT32;
                case JsonSocketDataType.UINT8:   return SmpDataType.DT_UINT8;
                case JsonSocketDataType.UINT16:  return SmpDataType.DT_UINT16;
                case JsonSocketDataType.UINT32:  return SmpDataType.DT_UINT32;
                case JsonSocketDataType.CHAR:    return SmpDataType.DT_STRING;
                case JsonSocketDataType.ENUM:    return SmpDataType.DT_ENUM;
                case JsonSocketDataType.OCTET:   return SmpDataType.DT_BINARY;
                case JsonSocketDataType.SINT64:  return SmpDataType.DT_INT64;
                case JsonSocketDataType.UINT64:  return SmpDataType.DT_UINT64;
                case JsonSocketDataType.FLOAT:   return SmpDataType.DT_FLOAT;
            }

            // UNDEFINED and any unmapped JSON-socket type become DT_UNKNOWN.
            return SmpDataType.DT_UNKNOWN;
        }

        #endregion

        #region Miscelaneous

        /// <summary>
        ///     Checks if serial number is a valid SAP serial.
        /// </summary>
        /// <param name="s">String to check.</param>
        /// <returns>True if string is a valid SAP serial number.</returns>
        public static bool IsValidSapSerial(string s)
        {
            // Requires exactly four uppercase letters from a 21-letter alphabet with no vowels,
            // followed by four digits. Regex.IsMatch throws ArgumentNullException on null.
            return System.Text.RegularExpressions.Regex.IsMatch(s, @"^[BCDFGHJKLMNPQRSTVWXYZ]{4}\d{4}$");
        }

        /// <summary>
        ///     Converts a 4-digit SAP number into it's 11-digit serial number (PX521).
        /// </summary>
        /// <param name="serial">SAP number.</param>
        /// <returns>11-Digit serial number.</returns>
        public static uint ConvertSapSerial(string serial)
        {
            // Validation comes first, so the indexing below can rely on exactly eight characters,
            // four alphabet letters followed by four digits.
            if (!IsValidSapSerial(serial))
                throw new ArgumentException();

            // A double is exact here, because the largest possible result, 194480 * 10000 + 9999 =
            // 1944809999, is far below 2^53 and also fits in a uint.
            double value = 0;

            // Each pass adds one digit, weighted 10^index from the right end, and one letter, read
            // as a base-21 digit weighted 21^index and shifted by 10000. For "BBCP5412" the digits
            // give 5412, and the letters B, B, C, P have indices 0, 0, 1, 11, giving 1 * 21 + 11 =
            // 32. The total is 325412.
            for (int index = 0; index < 4; index++)
            {
                value += (serial[7 - index] - '0') * Math.Pow(10, index);
                value += "BCDFGHJKLMNPQRSTVWXYZ".IndexOf(serial[3 - index]) * Math.Pow(21, index) * 10000;
            }

            // The cast cannot overflow because validation limits the value to at most 1944809999.
            return (uint) value;
        }

        /// <summary>
        ///     Converts a 11-digit serial number (PX521) into a 4-digit SAP number - form: BBCP5412
        /// </summary>
        /// <param name="serial">11-Digit serial number.</param>
        /// <returns>4-digit SAP number.</returns>
        public static string ConvertSapSerial(uint serial)
        {
            // The low four decimal digits become the digit tail, padded with zeros. For 325412 the
            // tail is "5412" and 32 remains.
            string tail = (serial % 10000).ToString("0000");
            serial /= 10000;

            // Letters are produced as base-21 digits, least significant first, and each one is put
            // in front of the tail. From 32 this gives P (11), then C (1), then B and B, so the
            // result is "BBCP5412". Any part of the value above 21^4 - 1 is lost after four
            // passes, so the round trip holds only up to 1944809999.
            for (int index = 0; index < 4; index++)
            {
                // serial % 21 is always below 21, so the byte cast and the index into the
                // 21-letter alphabet stay in range.
                tail = $"BCDFGHJKLMNPQRSTVWXYZ"[(byte) (serial % 21)] + tail;
                serial /= 21;
            }

            return tail;
        }

        /// <summary>
        ///     Gets all Resource Paths of parameter metadata files ordered ascending by their datetime-version
        /// </summary>
        /// <returns>Array of resource paths</returns>
        public static string[] GetParameterMetadataResources()
        {
            // Reads only the resource names embedded in the assembly that contains Ixteren. A name
            // passes if it contains the file name anywhere and ends with the extension.
            var resources = new List<string>(Array.FindAll(Assembly.GetAssembly(typeof(Ixteren)).GetManifestResourceNames(), i => i.Contains(PARAMETER_FILE_NAME) && i.EndsWith(PARAMETER_FILE_EXTENSION)));

            // List.Sort orders the names in place, comparing only the last of the four numbers
            // between the file name and ".meta". If either name does not match the pattern, the
            // pair is treated as equal.
            resources.Sort((s1, s2) =>
                           {
                               var      regex = new System.Text.RegularExpressions.Regex("^.*IxterenParameters\\.\\d+\\.\\d+\\.\\d+\\.(\\d+)\\.meta$");
                               System.Text.RegularExpressions.Match m = regex.Match(s1);
                               uint version1, version2;

                               // The second regex match and parse run only when the first one
                               // succeeds, so version2 is read only when both parses have set
                               // their values.
                               return m.Success && uint.TryParse(m.Groups[1].Value, out version1)
                                      && ((m = regex.Match(s2)).Success && uint.TryParse(m.Groups[1].Value, out version2)) ? version1.CompareTo(version2) : 0;
                           });

            // The array comes back in ascending order of that last version number, or in the order
            // left by the fallback above.
            return resources.ToArray();
        }

        /// <summary>
        ///     Gets all available Versions of parameter metadata files ordered ascending
        /// </summary>
        /// <returns>Array of versions</returns>
        public static Version[] GetParameterMetadataVersions()
        {
            // The order follows the sorted resource list, so callers receive the versions in the
            // same order as GetParameterMetadataResources.
            var versions = new List<Version>();

            foreach (string resource in GetParameterMetadataResources())
            {
                // LastIndexOf finds the file name closest to the end, so a namespace prefix before
                // it does not matter.
                int begin = resource.LastIndexOf(PARAMETER_FILE_NAME);
                Version version;
                
                if (Version.TryParse(resource.Substring(begin + PARAMETER_FILE_NAME.Length + 1, resource.Length - begin - PARAMETER_FILE_NAME.Length - PARAMETER_FILE_EXTENSION.Length - 2), out version))
                    versions.Add(version);
            }

            return versions.ToArray();
        }

        #endregion

        #endregion
    }
}
