/*
 * Describes one acyclic device parameter: its code, the index and subindex packed into that code,
 * its unit, write flag, group and raw Data. Subclasses turn the Data into text through Value and
 * Validity. A snapshot keeps a separate copy of Data, so IsSnapshotAlike can detect changes and
 * CopyDataFromSnapshot can undo them. CreateAll builds the full catalogue of parameters with their
 * units and groups.
 */
using Selvinex.Common;
using Selvinex.SMP;
using System;
using System.Collections.Generic;

namespace Selvinex.IOL
{
    /// <summary>
    /// Subclasses supply Type, Value, Validity and CloneParameter, while the base holds the code,
    /// unit, write flag, group and bytes.
    /// </summary>
    public abstract class IolParameter
    {
        public IolIsduCode Code { get; private set; }

        public string Name { get { return Localizer.GetString(Code); } }

        /// <summary>
        /// Code packs the index into its upper bits and the subindex into its low byte. For
        /// example, 0x6502 gives Index 0x65 and Subindex 0x02.
        /// </summary>
        public ushort Index { get { return (ushort)((int)Code >> 8); } }

        public byte Subindex { get { return (byte)(0xff & (int)Code); } }

        public abstract string Type { get; }

        public string Unit { get; private set; }

        /// <summary>
        /// Blank or whitespace units count as none, so the empty-string units in CreateAll leave
        /// values without a unit.
        /// </summary>
        public bool HasUnit { get { return string.IsNullOrWhiteSpace(Unit) == false; } }

        public bool Writable { get; private set; }

        public IolParameterGroup Group { get; private set; }

        /// <summary>
        /// Data is publicly settable, and the gripper's write methods place new bytes here before
        /// sending.
        /// </summary>
        public byte[] Data { get; set; }

        public bool IsValid { get { return Validity == IolParameterValidity.Ok; } }

        public abstract IolParameterValidity Validity { get; }

        public abstract string Value { get; set; }

        /// <summary>
        /// Invalid data shows the localized Validity instead, so Value is read only when Validity
        /// is Ok.
        /// </summary>
        public string ValueOrError { get { return IsValid == true ? Value : Localizer.GetString(Validity); } }

        /// <summary>
        /// Value and Unit are joined with Strings.WordSequence only when the data is valid and a
        /// unit exists. Otherwise the plain Value or the localized Validity is shown.
        /// </summary>
        public string ValueWithUnitOrError { get { return IsValid == true ? HasUnit == true ? Strings.WordSequence(Value, Unit) : Value : Localizer.GetString(Validity); } }

        /// <summary>
        /// This copy of Data is taken by CopyDataToSnapshot and stays null until then.
        /// </summary>
        private byte[] snapshot = null;
        public bool IsSnapshotAlike
        {
            get
            {
                // Two nulls count as alike, and one null next to one array never does. Otherwise
                // the bytes are compared with Bytes.Identical.
                if ((Data == null) && (snapshot == null))
                {
                    return true;
                }

                return (Data != null) && (snapshot != null) && Bytes.Identical(Data, snapshot) == true;
            }
        }

        /// <summary>
        ///     Initialize a new instance of the IolParameter class.
        /// </summary>
        /// <param name="code">The code of the acyclic parameter</param>
        /// <param name="unit">The unit of the parameter value</param>
        /// <param name="write">Is the parameter writable?</param>
        /// <param name="group">The group of the parameter</param>
        protected IolParameter(IolIsduCode code, string unit, bool write, IolParameterGroup group)
        {
            this.Code = code;
            this.Unit = unit;
            this.Writable = write;
            this.Group = group;
        }

        public override string ToString()
        {
            return Localizer.GetString(Code);
        }

        public IolParameter Clone()
        {
            // CloneParameter lets the concrete type make the new instance. Data and snapshot are
            // then cloned, so the copy shares no byte array with this instance.
            IolParameter clone = CloneParameter();
            if (Data != null)
            {
                clone.Data = (byte[])Data.Clone();
            }
            if (snapshot != null)
            {
                clone.snapshot = (byte[])snapshot.Clone();
            }
            return clone;
        }

        protected abstract IolParameter CloneParameter();

        public void CopyDataToSnapshot()
        {
            // Data is cloned rather than referenced, so later writes into the Data array do not
            // alter the snapshot.
            snapshot = Data == null ? null : ((byte[])Data.Clone());
        }

        public void CopyDataFromSnapshot()
        {
            // A copy is restored, so the snapshot stays intact for further restores or
            // comparisons.
            Data = snapshot == null ? null : ((byte[])snapshot.Clone());
        }

        /// <summary>
        ///     Create a new instance of any acyclic parameter.
        /// </summary>
        /// <returns>A new instance of any acyclic parameter</returns>
        /// <exception cref="ErrorInfo" />
        public static IolParameter[] CreateAll()
        {
            // Each call builds new instances with units localized at call time, so every caller
            // gets its own Data and snapshot. The fixed entries come first, thirty-one of them.
            List<IolParameter> result = new List<IolParameter>()
            {
                new IolParameterAscii(IolIsduCode.VendorName, string.Empty, false, IolParameterGroup.Identification, 63),
                new IolParameterAscii(IolIsduCode.VendorText, string.Empty, false, IolParameterGroup.Identification, 63),
                new IolParameterAscii(IolIsduCode.ProductName, string.Empty, false, IolParameterGroup.Identification, 63),
                new IolParameterAscii(IolIsduCode.ProductId, string.Empty, false, IolParameterGroup.Identification, 63),
                new IolParameterAscii(IolIsduCode.ProductText, string.Empty, false, IolParameterGroup.Identification, 63),
                new IolParameterAscii(IolIsduCode.SerialNumber, string.Empty, false, IolParameterGroup.Identification, 16),
                new IolParameterAscii(IolIsduCode.HardwareVersion, string.Empty, false, IolParameterGroup.Identification, 63),
                new IolParameterAscii(IolIsduCode.FirmwareVersion, string.Empty, false, IolParameterGroup.Identification, 63),
                new IolParameterAscii(IolIsduCode.FirmwareTechnosoft, string.Empty, false, IolParameterGroup.Identification, 16),
                new IolParameterAscii(IolIsduCode.ApplicationSpecificTag, string.Empty, true, IolParameterGroup.Identification, 32),

                new IolParameterFloat32(IolIsduCode.CurrentPosition, Localizer.GetString(Localizer.TEXT_UNIT_MILLI_METRE), false, IolParameterGroup.Monitoring, 3),
                new IolParameterFloat32(IolIsduCode.InstantCurrent, Localizer.GetString(Localizer.TEXT_UNIT_AMPERE), false, IolParameterGroup.Monitoring, 3),
                new IolParameterFloat32(IolIsduCode.CurrentVoltage, Localizer.GetString(Localizer.TEXT_UNIT_VOLT), false, IolParameterGroup.Monitoring, 3),
                new IolParameterFloat32(IolIsduCode.CurrentTemperature, Localizer.GetString(Localizer.TEXT_UNIT_CELSIUS), false, IolParameterGroup.Monitoring, 1),
                new IolParameterBoolean(IolIsduCode.HardwareSwitch1, false, IolParameterGroup.Monitoring),
                new IolParameterBoolean(IolIsduCode.HardwareSwitch2, false, IolParameterGroup.Monitoring),

                new IolParameterEnumeration(IolIsduCode.DeviceStatus, false, IolParameterGroup.Status, 1, typeof(IolDeviceStatus)),
                new IolParameterBinary(IolIsduCode.DetailledDeviceStatusAll, string.Empty, false, IolParameterGroup.Status, 12),
                new IolParameterBinary(IolIsduCode.DetailledDeviceStatus1, string.Empty, false, IolParameterGroup.Status, 3),
                new IolParameterBinary(IolIsduCode.DetailledDeviceStatus2, string.Empty, false, IolParameterGroup.Status, 3),
                new IolParameterBinary(IolIsduCode.DetailledDeviceStatus3, string.Empty, false, IolParameterGroup.Status, 3),
                new IolParameterBinary(IolIsduCode.DetailledDeviceStatus4, string.Empty, false, IolParameterGroup.Status, 3),
                new IolParameterEnumeration(IolIsduCode.LastError, false, IolParameterGroup.Status, 1, typeof(SmpErrorCode)),

                new IolParameterEnumeration(IolIsduCode.DeviceAccessLocks, true, IolParameterGroup.Common, 2, typeof(IolWriteLock)),
                new IolParameterInt32(IolIsduCode.MaintananceCounterInterval, string.Empty, true, IolParameterGroup.Common),
                new IolParameterEnumeration(IolIsduCode.ReferenceMode, true, IolParameterGroup.Common, 1, typeof(IolGripMode)),
                new IolParameterFloat32(IolIsduCode.MaximalStroke, Localizer.GetString(Localizer.TEXT_UNIT_MILLI_METRE), false, IolParameterGroup.Common, 3),

                new IolParameterUInt16(IolIsduCode.ErrorCounter, string.Empty, false, IolParameterGroup.Counters),
                new IolParameterUInt32(IolIsduCode.CycleCounter, string.Empty, false, IolParameterGroup.Counters),
                new IolParameterUInt32(IolIsduCode.ImpulseCounter, string.Empty, false, IolParameterGroup.Counters),
                new IolParameterInt32(IolIsduCode.MaintenanceCounter, string.Empty, false, IolParameterGroup.Counters)
            };
            // This adds eight sets of four writable parameters. On pass i the codes run from
            // 0x6501 + i*0x100 to 0x6504 + i*0x100, so Index rises by one per pass while
            // subindexes 1 to 4 repeat, and the group is enum value 5 + i. For example, i = 2
            // gives codes 0x6701 to 0x6704 in group value 7.
            for (int i = 0; i < 8; i++)
            {
                result.Add(new IolParameterFloat32((IolIsduCode)(0x6501 + i * 0x100), Localizer.GetString(Localizer.TEXT_UNIT_MILLI_METRE), true, (IolParameterGroup)(5 + i), 3));
                result.Add(new IolParameterFloat32((IolIsduCode)(0x6502 + i * 0x100), Localizer.GetString(Localizer.TEXT_UNIT_MILLI_METRE), true, (IolParameterGroup)(5 + i), 3));
                result.Add(new IolParameterEnumeration((IolIsduCode)(0x6503 + i * 0x100), true, (IolParameterGroup)(5 + i), 1, typeof(IolGripForce)));
                result.Add(new IolParameterEnumeration((IolIsduCode)(0x6504 + i * 0x100), true, (IolParameterGroup)(5 + i), 1, typeof(IolGripSite)));
            }
            // The array keeps the list order: the fixed entries first, then the thirty-two
            // generated ones, sixty-three in all.
            return result.ToArray();
        }
    }
}
