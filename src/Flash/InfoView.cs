/*
 * Interprets a firmware info block inside a byte array. FindOffset locates the start sign and
 * checks that a full data block follows it, and the constructor then reads fields at fixed offsets
 * from that point. ParseSoftwareCode maps the four-character identifier at +150 to a software
 * code, and ParseBoardType and ParseFirmwareType find the enum value that contains that code as
 * flags. The board type picks which FirmwareSettings subclass wraps the same bytes, and
 * CopySettingsFrom copies settings only between views of the same structure type. The view holds
 * the caller's array itself, so the properties always read its current contents.
 */
using Selvinex.Common;
using System;
using System.Linq;
using System.Text;

namespace Selvinex.Flash
{
    /// <summary>
    /// Provides base members for the firmware infoview.
    /// </summary>
    public class InfoView
    {
        /// <summary>
        /// Specifies the firmware identifier start sign.
        /// </summary>
        public const string START_SIGN = "Sam_Taylor_DEFAULT";

        /// <summary>
        /// {0} receives the trimmed identifier when the constructor meets a board type that has no
        /// settings class.
        /// </summary>
        static readonly LocalizerText TEXT_NOT_SUPPORTED = ("Firmware with the identifier '{0}' is not supported!", "Firmware mit der Kennung '{0}' wird nicht unterstützt!");

        /// <summary>
        /// {0} is the source view's structure type and {1} is this view's.
        /// </summary>
        static readonly LocalizerText TEXT_INCOMPATIBLE_SETTINGS = ("Firmware settings of type '{0}' and '{1}' are not compatible!", "Flash-Einstellungen vom Typ '{0}' und '{1}' sind nicht kompatibel!");

        /// <summary>
        /// Specifies the firmware data length.
        /// </summary>
        public const byte DATA_LENGTH = 214;

        /// <summary>
        /// Gets the source data of this <see cref="InfoView"/> instance.
        /// </summary>
        public byte[] SourceData { get; private set; }

        /// <summary>
        /// Gets the data offset of this <see cref="InfoView"/> instance.
        /// </summary>
        public int SourceOffset { get; private set; }

        /// <summary>
        /// Gets the firmware flash sector index.
        /// </summary>
        public int SectorIndex { get; private set; }

        /// <summary>
        /// Gets the firmware parameters of this <see cref="InfoView"/> instance.
        /// </summary>
        public FirmwareSettings FirmwareParameters { get; private set; }

        /// <summary>
        /// Gets the firmware version.
        /// </summary>
        public ushort FirmwareVersion
        {
            get
            {
                // The two bytes at +2, in BitConverter byte order; each access reads the array
                // again.
                return BitConverter.ToUInt16(SourceData, SourceOffset + 2);
            }
        }

        /// <summary>
        /// Gets the protocol version.
        /// </summary>
        public ushort ProtocolVersion
        {
            get
            {
                // The protocol version at +4; for the Pta board it chooses between SixSettings
                // (above 3) and PtaSettings.
                return BitConverter.ToUInt16(SourceData, SourceOffset + 4);
            }
        }

        /// <summary>
        /// Gets the firmware identification string.
        /// </summary>
        public string FirmwareIdentifier
        {
            get
            {
                // The 16-bit words at +150 and +152 are swapped before the bytes become text.
                // Stored bytes 'A', ' ', 'P', 'T' at +150 to +153 yield "PTA ", which Trim turns
                // into "PTA".
                string marker = Strings.FromNullTerminated(new byte[] {
                        SourceData[SourceOffset + 152],
                        SourceData[SourceOffset + 153],
                        SourceData[SourceOffset + 150],
                        SourceData[SourceOffset + 151]
                    });

                return marker.Trim();
            }
        }

        /// <summary>
        /// Gets the guessed processor of this <see cref="InfoView"/> instance.
        /// </summary>
        public FlashProgramTargetProcessor GuessedProcessor
        {
            get
            {
                // Eamv and Ddfi boards map to F28035, and every other board type, Pta included,
                // maps to F281x. An identifier that no board type covers makes ParseBoardType
                // throw here.
                if (ParseBoardType(FirmwareIdentifier) == InfoViewBoardType.Eamv
                    || ParseBoardType(FirmwareIdentifier) == InfoViewBoardType.Ddfi)
                {
                    return FlashProgramTargetProcessor.F28035;
                }

                return FlashProgramTargetProcessor.F281x;
            }
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="InfoView"/> class using the specified data and offset.
        /// </summary>
        /// <param name="data">The source data to use for this <see cref="InfoView"/> instance.</param>
        /// <param name="offset">The source data offset to use for this <see cref="InfoView"/> instance.</param>
        /// <param name="sector">The flash sector index.</param>
        public InfoView(byte[] data, int offset, int sector)
        {
            // data is kept by reference, not copied, and offset must point just past the start
            // sign, as FindOffset returns it.
            SourceData = data;
            SourceOffset = offset;
            SectorIndex = sector;

            // ParseBoardType runs again for each comparison, and the chosen settings class
            // receives the same data and offset.
            if (ParseBoardType(FirmwareIdentifier) == InfoViewBoardType.Pta)
            {
                // For example, ProtocolVersion 4 selects SixSettings, while 3 or lower selects
                // PtaSettings.
                if (ProtocolVersion > 3)
                {
                    FirmwareParameters = new SixSettings(data, offset);
                }
                else
                {
                    FirmwareParameters = new PtaSettings(data, offset);
                }
            }
            else if (ParseBoardType(FirmwareIdentifier) == InfoViewBoardType.Eamv)
            {
                FirmwareParameters = new EamvSettings(data, offset);
            }
            else if (ParseBoardType(FirmwareIdentifier) == InfoViewBoardType.Ddfi)
            {
                FirmwareParameters = new DdfiSettings(data, offset);
            }
            else
            {
                // A board type without a settings class ends construction with ErrorInfo naming
                // the identifier.
                throw new ErrorInfo(Localizer.GetString(TEXT_NOT_SUPPORTED, FirmwareIdentifier));
            }
        }

        /// <summary>
        /// Finds the offset of an firmware infoview inside the specified byte data.
        /// </summary>
        /// <param name="data">The byte data to search the infoview in.</param>
        /// <param name="start">The start offset to inside the byte data to begin the search at.</param>
        /// <param name="amount">The number of bytes checked during the search.</param>
        /// <param name="offset">When this function returns, contains the firmware infoview offset.</param>
        /// <returns><c>true</c> if an offset was found; otherwise, <c>false</c>.</returns>
        public static bool FindOffset(byte[] data, int start, int amount, out int offset)
        {
            // start and amount are passed to Bytes.Search to limit where it looks, and the sign is
            // compared as its ASCII bytes.
            offset = Bytes.Search(data, Encoding.ASCII.GetBytes(START_SIGN), start, amount);
            // A match counts only if the sign and all DATA_LENGTH (214) bytes after it fit in
            // data. Otherwise false is returned and offset keeps the raw search result, which can
            // still be a real match position.
            if (offset >= 0 && data.Length - offset >= START_SIGN.Length + DATA_LENGTH)
            {
                // On success offset points at the first byte after the sign, which is where the
                // constructor's field offsets are counted from.
                offset += START_SIGN.Length;
                return true;
            }

            return false;
        }

        /// <summary>
        /// Copies firmware settings from another <see cref="InfoView"/> instance.
        /// </summary>
        /// <param name="info">The source instance.</param>
        public void CopySettingsFrom(InfoView info)
        {
            // The structure types must match exactly; otherwise ErrorInfo is thrown and nothing is
            // copied.
            if (info.FirmwareParameters.StructureType == FirmwareParameters.StructureType)
                FirmwareParameters.CopyFrom(info.FirmwareParameters);
            else
                throw new ErrorInfo(Localizer.GetString(TEXT_INCOMPATIBLE_SETTINGS, info.FirmwareParameters.StructureType, FirmwareParameters.StructureType));
        }

        /// <summary>
        /// Parses the specified firmware identifier to determine its software code.
        /// </summary>
        /// <param name="identifier">The firmware identifier.</param>
        /// <returns>The resulting software code depending on the firmware identifier.</returns>
        public static InfoViewSoftwareCode ParseSoftwareCode(string identifier)
        {
            // Matching is exact and case-sensitive after trimming, so "PTAd" gives PtaDebug while
            // "PTAD" gives PtaCanOpenDebug. Unlisted text gives Unknown instead of throwing, but a
            // null identifier throws from Trim.
            switch (identifier.Trim())
            {
                case "PTA":
                    return InfoViewSoftwareCode.Pta;

                case "PTAd":
                case "PTA_DEBUG":
                    return InfoViewSoftwareCode.PtaDebug;

                case "eefr":
                    return InfoViewSoftwareCode.PtaObsolete;

                case "ERS":
                    return InfoViewSoftwareCode.Ers;

                case "ERSd":
                case "ERS_DEBUG":
                    return InfoViewSoftwareCode.ErsDebug;

                case "EVG":
                    return InfoViewSoftwareCode.Evg;

                case "EVGd":
                case "EVG_DEBUG":
                    return InfoViewSoftwareCode.EvgDebug;

                case "WIN":
                    return InfoViewSoftwareCode.Wintertechnik;

                case "WINd":
                    return InfoViewSoftwareCode.WintertechnikDebug;

                case "VEN":
                    return InfoViewSoftwareCode.Eamv;

                case "VENd":
                    return InfoViewSoftwareCode.EamvDebug;

                case "VCU":
                    return InfoViewSoftwareCode.Vcu;

                case "VCUd":
                    return InfoViewSoftwareCode.VcuDebug;

                case "PPU":
                    return InfoViewSoftwareCode.Ppu;

                case "PPUd":
                    return InfoViewSoftwareCode.PpuDebug;

                case "SRU":
                    return InfoViewSoftwareCode.Sru;

                case "SRUd":
                    return InfoViewSoftwareCode.SruDebug;

                case "MAG":
                    return InfoViewSoftwareCode.Mag;

                case "MAGd":
                    return InfoViewSoftwareCode.MagDebug;

                case "DDF":
                    return InfoViewSoftwareCode.Ddfi;

                case "DDFd":
                    return InfoViewSoftwareCode.DdfiDebug;

                case "PTAo":
                case "PG+o":
                    return InfoViewSoftwareCode.PtaCanOpen;

                case "PTAD":
                case "PG+D":
                    return InfoViewSoftwareCode.PtaCanOpenDebug;

                case "ERBo":
                    return InfoViewSoftwareCode.ErbCanOpen;

                case "ERBD":
                    return InfoViewSoftwareCode.ErbCanOpenDebug;

                case "LWAo":
                    return InfoViewSoftwareCode.LwaCanOpen;

                case "LWAD":
                    return InfoViewSoftwareCode.LwaCanOpenDebug;

                default:
                    return InfoViewSoftwareCode.Unknown;
            }
        }

        /// <summary>
        /// Parses the specified firmware identifier to determine its firmware type.
        /// </summary>
        /// <param name="identifier">The firmware identifier.</param>
        /// <returns>The resulting firmware type depending on the firmware identifier.</returns>
        public static InfoViewFirmwareType ParseFirmwareType(string identifier)
        {
            var code = Selvinex.Flash.InfoView.ParseSoftwareCode(identifier);

            // Each firmware type value is cast to InfoViewSoftwareCode and tested as a bit set.
            // The first value in Enum.GetValues order (ascending unsigned value) whose bits
            // include all bits of code wins. A code of zero matches the first value, because
            // HasFlag of zero is always true.
            foreach (InfoViewFirmwareType type in Enum.GetValues(typeof(InfoViewFirmwareType)))
            {
                if (((InfoViewSoftwareCode)type).HasFlag(code))
                {
                    return type;
                }
            }

            // Reached only when no firmware type contains the code.
            throw new ArgumentOutOfRangeException(nameof(identifier));
        }

        /// <summary>
        /// Parses the specified firmware identifier to determine its board type.
        /// </summary>
        /// <param name="identifier">The firmware identifier.</param>
        /// <returns>The resulting board type depending on the firmware identifier.</returns>
        public static InfoViewBoardType ParseBoardType(string identifier)
        {
            // Same bit-set lookup as ParseFirmwareType, but against the board type values; the
            // constructor and GuessedProcessor depend on it.
            var code = Selvinex.Flash.InfoView.ParseSoftwareCode(identifier);

            foreach (InfoViewBoardType type in Enum.GetValues(typeof(InfoViewBoardType)))
            {
                if (((InfoViewSoftwareCode)type).HasFlag(code))
                {
                    return type;
                }
            }

            // Thrown when no board type contains the code; the constructor does not catch it.
            throw new ArgumentOutOfRangeException(nameof(identifier));
        }
    }
}
