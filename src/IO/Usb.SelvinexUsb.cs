using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using Selvinex.Common;
using Selvinex.Wrapping;

namespace Selvinex.IO
{
  // ------------------------------------------------------------------------
  /// <summary>
  /// Represents a USB communication channel implementation for an SELVINEX USB-motion-bus controller board - aka 'SUBC'.
  /// </summary>
  public class SelvinexUsb: SingleUsbPort
  {
    #region Properties
    /// <summary>
    /// Gets the unique class guid representing devices of this type.
    /// </summary>
    public static readonly Guid     CLASS_GUID           = new Guid("500F1BC4-6B17-4105-AB81-42A1AD21B51A");

    /// <summary>
    /// Gets the vendor of this communication port instance, in other words, the manufacturer or device publisher.
    /// </summary>
    public new const CommunicationPortInterfaceVendor INTERFACE_VENDOR   = CommunicationPortInterfaceVendor.SELVINEX;

    /// <summary>
    /// Gets the vendor identifier for this type of device.
    /// </summary>
    private const UInt16           VID                  = 0x1cbe;

    /// <summary>
    /// Gets the product identifier for this type of device.
    /// </summary>
    private const UInt16           PID                  = 0x173;

    /// <summary>
    /// Gets a value indicating whether the DFU driver is installed or not.
    /// </summary>
    public Boolean                    IsDfuInstalled
    {
      get
      {
        // Builds the expected device path for the firmware-update interface from VID, PID, the
        // serial number with "U" appended, and the firmware-update GUID in braced form.
        return Array.Exists(Utils.ListDevices(DFU_GUID, false), i => i.Equals(@"\\?\USB#" + VID_PREFIX + VID.ToString("X4")+ "&" + PID_PREFIX + PID.ToString("X4") + "#" + Summary.SerialNumber + "U#" + DFU_GUID.ToString("B"), StringComparison.InvariantCultureIgnoreCase));
      }
    }
    #endregion
    #region Fields
    private static readonly Guid    DFU_GUID             = new Guid("D17C772B-AF45-4041-9979-AAFE96BF6398");
    #endregion
    #region Constructor
    /// <summary>
    /// Instanciates a new case of this communication port interface implementation.
    /// </summary>
    /// <param name="unique">A unique string representing the a hardware-oriented serial number used to identify the device.</param>
    public SelvinexUsb(string unique): base(CommunicationPortInterfaceVendor.SELVINEX, string.Format(@"\\?\USB#VID_{0:X4}&PID_{1:X4}&MI_00#{2}#{3:B}", VID, PID, unique, CLASS_GUID))
    {
      _Pipe= new WinUsbPipe(Path);
    }

    /// <summary>
    /// Instanciates a new case of this communication port interface implementation.
    /// </summary>
    /// <param name="index">The device index to use as a unique reference when detecting devices of this type.</param>
    public SelvinexUsb(Byte index): this("DEV" + index)
    {
    }
    #endregion
    #region Methods
    /// <summary>
    /// Attempts to parse a textual description of this communication port interface implementation into it's value semantics.
    /// </summary>
    /// <param name="s">The textual description to parse.</param>
    /// <param name="result">The resulting instance if successful, null if not.</param>
    /// <returns>True if successful, false if not.</returns>
    public static Boolean TryParse(String s, out SelvinexUsb result)
    {
      var   names= Strings.GetWords(s);

      result= null;

      if (names.Length == 3 && names[0] == CommunicationPortInterfaceType.USB.ToString() && names[1] == CommunicationPortInterfaceVendor.SELVINEX.ToString())
      {
        // "DEV" followed by a byte number builds the instance from that index. Anything else,
        // including "DEV" with a non-numeric tail, is taken as a literal serial.
        if (names[2].StartsWith("DEV") && Byte.TryParse(names[2].Substring("DEV".Length), out byte index))
        {
          result= new SelvinexUsb(index);
        }
        else
        {
          result= new SelvinexUsb(names[2]);
        }
      }

      return result != null;
    }

    /// <summary>
    /// Invoked when this usb port instance is required to open all underlying ports.
    /// </summary>
    /// <returns>The port duration summary.</returns>
    /// <exception cref="MotionBusErrorCode.OpenInsufficientResources">If not resources were available to process the request.</exception>
    /// <exception cref="MotionBusErrorCode.OpenInvalidName">If the path supplied was invalid.</exception>
    /// <exception cref="MotionBusErrorCode.OpenProcessing">If the port was unable to process the request in time.</exception>
    /// <exception cref="MotionBusErrorCode.OpenPipe">If the port was unable to open the interfacing pipe with the USB driver.</exception>
    /// <exception cref="MotionBusErrorCode.OpenAccessForbidden">If the required user access was not granted.</exception>
    /// <exception cref="MotionBusErrorCode.OpenAccessDeviceNotFound">If the device specified was not found.</exception>
    /// <exception cref="MotionBusErrorCode.OpenDeviceAlreadyInUse">If the device specified was already in use.</exception>
    protected override WinUsbPipeDeviceSummary OpenUsb()
    {
      return _Pipe.Open(true);
    }

    /// <summary>
    /// Invoked when this usb port instance is required to close all underlying ports.
    /// </summary>
    protected override void ClosePort()
    {
      _Pipe.Close();
    }

    /// <summary>
    /// Invoked when this usb port instance is required to flush all input data off of the readable buffers in case they contain old data.
    /// </summary>
    protected override void FlushPort()
    {
      _Pipe.Flush();
    }

    /// <summary>
    /// Invoked when this motion port instance is required to send data of an arbitrary length to a slave device.
    /// </summary>
    /// <param name="data">The data to send.</param>
    protected override void SendData(byte[] data)
    {
      // Waits 1 ms before every send, which spaces consecutive writes to the device at least 1 ms
      // apart.
      Thread.Sleep(1);
      _Pipe.Send(data);
    }

    /// <summary>
    /// Invoked when this motion port instance is required to receive data of potentially an arbitrary length from a slave device.
    /// </summary>
    /// <param name="limit">The timeout limit to wait for incoming data.</param>
    /// <param name="data">The data received or null if nothing received.</param>
    protected override void ReceiveData(int limit, out byte[] data)
    {
      _Pipe.Receive(limit, out data);
    }

    /// <summary>
    /// Puts the device in SELVINEX DFU mode.
    /// </summary>
    /// <param name="duration">The duration in seconds to wait.</param>
    /// <param name="handle">The file handle used to issue further commands.</param>
    /// <returns>True if the SELVINEX Digital Motor Unit is in SELVINEX DFU mode.</returns>
    public bool EnterDfuMode(Int32 duration, out IntPtr handle)
    {
      Lmdfu.Assert(Lmdfu.LMDFUInit());

      // The firmware-update interface path is derived by replacing interface 00 with 01 and
      // swapping the class GUID for the update GUID. If no device matches, the index is -1 and is
      // passed to the open call unchanged.
      var index = Array.FindIndex(Utils.ListDevices(DFU_GUID, true), i => i.Equals(Path.Replace("00#", "01#").Replace(CLASS_GUID.ToString(), DFU_GUID.ToString()), StringComparison.InvariantCultureIgnoreCase));
      Lmdfu.Assert(Lmdfu.LMDFUDeviceOpen(index, out LmdfuDeviceInfo info, out handle));
      if (info.DfuMode)
      {
        return true;
      }

      // After the switch the device comes back as a new device, so it is reopened about once a
      // second until the duration runs out. The first successful open decides the result.
      Lmdfu.Assert(Lmdfu.LMDFUModeSwitch(handle));

      var limit = DateTime.Now.AddSeconds(duration);

      do
      {
        if (Lmdfu.LMDFUDeviceOpen(index, out info, out handle) == LmdfuReturnCode.Ok)
        {
          return info.DfuMode;
        }
        Thread.Sleep(1000);
      }
      while (limit > DateTime.Now);

      return false;
    }

    /// <summary>
    /// Finds all available devices of this type using a scan instance.
    /// </summary>
    /// <returns>The serial numbers of the devices found.</returns>
    public static String[] Find()
    {
      var scan= new SelvinexUsbScan();
      scan.Launch();
      // Waits up to 3000 ms; a scan that is still running then leaves Result as the empty default.
      scan.Terminate(3000);
      return scan.Result;
    }
    #endregion
    #region Interop
    private WinUsbPipe                _Pipe;
    #endregion
  }

  // ------------------------------------------------------------------------
  /// <summary>
  /// Represents a USB scanning device task implementation that automatically finds SELVINEX devices available to the system.
  /// </summary>
  public class SelvinexUsbScan: TaskThread
  {
    #region Methods
    /// <summary>
    /// Executes the contents of the <see cref="WorkerThread"/> once and when the method exits, the thread will terminate.
    /// </summary>
    protected override void ExecuteTask()
    {
      Result= GetAvailable();
    }

    /// <summary>
    /// Constructs a list containing the serial numbers of all available device interfaces of this type.
    /// </summary>
    /// <returns>An array of strings containing the serial numbers of all available device interfaces.</returns>
    public static String[] GetAvailable()
    {
      var result= new List<string>();

      foreach (var device in Utils.ListDevices(SelvinexUsb.CLASS_GUID, true))
      {
        // Only paths that SplitPath can parse contribute a serial; the VID, PID and GUID it
        // extracts are ignored.
        if (SingleUsbPort.SplitPath(device, out ushort vid, out ushort pid, out string serial, out Guid unknown))
        {
          result.Add(serial);
        }
      }
      
      return result.ToArray();
    }
    #endregion
    #region Fields
    /// <summary>
    /// Contains the serial numbers of all available device interfaces.
    /// </summary>
    public String[]               Result= new String[0];
    #endregion
  }
}
