/*
 * Wraps a GET_CONFIG_EXT response whose data holds a parameter code in bytes 0 and 1, a data type
 * in byte 2 and then the value. Fixed-size types store the value from byte 3. Other types put a
 * length byte at 3 and the value from byte 4. TryCreate accepts a response only when the message
 * length matches this layout exactly.
 */
using Selvinex.Common;
using System;

namespace Selvinex.SMP
{
	/// <summary>
	/// SMP response message containing parameter data.
	/// </summary>
	/// <remarks>
	/// Contains the code and value of parameters that have been read with a GET_CONFIG_EXT command.
	/// </remarks>
	public class ParameterData : ResponseMessage
	{
		/// <summary>
		/// Parameter code.
		/// </summary>
		public SmpAdiParamCode Code => (SmpAdiParamCode)BitConverter.ToUInt16(Data, 0);

		/// <summary>
		/// Parameter data type.
		/// </summary>
		public SmpDataType Type => (SmpDataType)Data[2];

		/// <summary>
		/// Raw bytes containing the parameter's value.
		/// </summary>
		/// <remarks>
		/// Use the associated type to construct a value from those bytes.
		/// </remarks>
		public byte[] Value
		{
			get
			{
				// Variable types take Data[3] bytes from index 4; fixed types take their size from
				// index 3.
				if (!HasConstantValueSize(Type, out int size)) return Bytes.Extract(Data, 4, Data[3]);
				return Bytes.Extract(Data, 3, size);
			}
		}

		private ParameterData(byte address, SmpCmdCode command, byte[] data, int offset, int length) : base(address, command, data, offset, length)
		{
		}

		public override string ToString() => Strings.WordSequence(GetType().Name, Address, Code, Type, BitConverter.ToString(Value));

		public static bool TryCreate(byte address, SmpCmdCode command, byte[] data, int offset, int length, out ResponseMessage response)
		{
			response = null;

			// At least four bytes are needed so that code, type and byte 3 exist before they are
			// read.
			if (command == SmpCmdCode.GET_CONFIG_EXT && length >= 4)
			{
				ParameterData parameter = new ParameterData(address, command, data, offset, length);

				int size;
				// Expected size after the three header bytes: for DT_UINT32 it is 4, so length
				// must be 7; for a variable type with length byte 5 it is 6, so length must be 9.
				if (!HasConstantValueSize(parameter.Type, out size)) size = data[offset + 3] + 1;
				if (size == length - 3) response = parameter;
			}

			return response != null;
		}

		/// <summary>
		/// Any type not listed reports false with size 0 and is then read as length-prefixed.
		/// </summary>
		public static bool HasConstantValueSize(SmpDataType type, out int size)
		{
			size = 0;
			switch (type)
			{
				case SmpDataType.DT_BOOL:
				case SmpDataType.DT_UINT8: case SmpDataType.DT_INT8:
					size = 1;
					break;
				case SmpDataType.DT_UINT16: case SmpDataType.DT_INT16: case SmpDataType.DT_ENUM:
					size = 2;
					break;
				case SmpDataType.DT_UINT32: case SmpDataType.DT_INT32: case SmpDataType.DT_FLOAT:
					size = 4;
					break;
				case SmpDataType.DT_UINT64: case SmpDataType.DT_INT64: case SmpDataType.DT_DOUBLE:
					size = 8;
					break;
			}
			return size > 0;
		}
	}
}
