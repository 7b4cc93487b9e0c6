using System;
using System.Runtime.InteropServices;

using Selvinex.Common;

namespace Selvinex.Wrapping {

	public static class Biodaq {
		public const string DLL_NAME = "BioDaq.dll";

		[DllImport(Biodaq.DLL_NAME, EntryPoint = "AdxDeviceOpen")]
		public static extern BiodaqReturnCode AdxDeviceOpen(
			uint index,
			BiodaqAccessMode access,
			out IntPtr device);
		[DllImport(Biodaq.DLL_NAME, EntryPoint = "AdxDeviceClose")]
		public static extern BiodaqReturnCode AdxDeviceClose(
			IntPtr device);
		[DllImport(Biodaq.DLL_NAME, EntryPoint = "AdxDeviceReset")]
		public static extern BiodaqReturnCode AdxDeviceReset(
			IntPtr device, 
			uint state);
		[DllImport(Biodaq.DLL_NAME, EntryPoint = "AdxDeviceGetModuleHandle")]
		public static extern BiodaqReturnCode AdxDeviceGetModuleHandle(
			IntPtr device, 
			BiodaqModuleType type, 
			uint index, 
			out IntPtr module);

		[DllImport(Biodaq.DLL_NAME, EntryPoint = "AdxDiReadPorts")]
		public static extern BiodaqReturnCode AdxDiReadPorts(
			IntPtr module, 
			uint first, 
			uint count, 
			byte[] buffer);
		[DllImport(Biodaq.DLL_NAME, EntryPoint = "AdxDoWritePorts")]
		public static extern BiodaqReturnCode AdxDoWritePorts(
			IntPtr module, 
			uint first, 
			uint count, 
			byte[] buffer);

		[DllImport(Biodaq.DLL_NAME, EntryPoint = "AdxAiReadSamples")]
		public static unsafe extern BiodaqReturnCode AdxAiReadSamples(
			IntPtr module, 
			uint first, 
			uint count, 
			void* raw, 
			double* scaled);
		[DllImport(Biodaq.DLL_NAME, EntryPoint = "AdxAoWriteSamples")]
		public static unsafe extern BiodaqReturnCode AdxAoWriteSamples(
			IntPtr module, 
			uint first, 
			uint count, 
			void* raw, 
			double* scaled);

		[DllImport(Biodaq.DLL_NAME, EntryPoint = "AdxPropertyRead")]
		public static unsafe extern BiodaqReturnCode AdxPropertyRead(
			IntPtr handle, 
			BiodaqDeviceProperty property, 
			int size, 
			void* buffer, 
			int* length, 
			int* attribute);
		[DllImport(
			Biodaq.DLL_NAME, 
			EntryPoint = "AdxPropertyWrite")]
		public static unsafe extern BiodaqReturnCode AdxPropertyWrite(
			IntPtr handle, 
			BiodaqDeviceProperty property, 
			int length, 
			void* buffer, 
			int notify);

        public static void Assert(BiodaqReturnCode code) {
			// Only codes whose top byte is 0xE0 throw; for example 0xE0000001 >> 24 is 0xE0, while
			// any other code is returned to the caller unchanged.
			if (((uint)code >> 24) == 0xE0) {
				throw new ErrorInfo(Localizer.GetString(code));
			}
		}

		public static unsafe BiodaqReturnCode ReadAnalogPort(
			IntPtr module,
			uint index,
			out double value
			) {

			// The out target may live on the managed heap, so it is pinned while the driver writes
			// one scaled sample into it. A null raw pointer means no raw sample is requested.
			fixed (double* buffer = &value) {
				return Biodaq.AdxAiReadSamples(module, index, 1, null, buffer);
			}
		}

		public static unsafe BiodaqReturnCode WriteAnalogPort(
			IntPtr module,
			uint index,
			double value) {
			// The value is a stack parameter, so its address needs no pinning.
			return Biodaq.AdxAoWriteSamples(module, index, 1, null, &value);
		}

		public static unsafe BiodaqReturnCode SetProperty(
			IntPtr handle,
			BiodaqDeviceProperty property,
			Int32 value) {
			// The length of 4 must match sizeof(Int32).
			return Biodaq.AdxPropertyWrite(handle, property, 4, &value, 0);
		}

		public static unsafe BiodaqReturnCode GetProperty(
			IntPtr handle,
			BiodaqDeviceProperty property,
			out Int32 value) {
			// An int property is 4 bytes.
			fixed (Int32* buffer = &value) {
				return Biodaq.AdxPropertyRead(handle, property, 4, buffer, null, null);
			}
		}

		public static unsafe BiodaqReturnCode SetProperty(
			IntPtr handle,
			BiodaqDeviceProperty property,
			int count,
			Int32[] values) {
			// An array of count ints is count * 4 bytes.
			fixed (Int32* buffer = values) {
				return Biodaq.AdxPropertyWrite(handle, property, count * 4, buffer, 0);
			}
		}

		public static unsafe BiodaqReturnCode SetProperty(
			IntPtr handle,
			BiodaqDeviceProperty property,
			double value) {
			// The length of 8 must match sizeof(double).
			return Biodaq.AdxPropertyWrite(handle, property, 8, &value, 0);
		}
	}
}
