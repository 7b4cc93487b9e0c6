using Selvinex.Common;
using Selvinex.Wrapping;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices;
using System.Threading;

namespace Selvinex.IO
{
  // ------------------------------------------------------------------------
  /// <summary>
  /// Represents a Profibus-DP master implementation for Siemens CP5611 A2 and CP5611 A3 card drivers.
  /// </summary>
  public class SiemensProfibus: ProfibusPort
  {
    #region Properties
    /// <summary>
    /// Gets the vendor of this communication port instance, in other words, the manufacturer or device publisher.
    /// </summary>
    public new const CommunicationPortInterfaceVendor INTERFACE_VENDOR   = CommunicationPortInterfaceVendor.Siemens;

    /// <summary>
    /// Gets the profibus card (1 or 2).
    /// </summary>
    public byte Card { get; private set; }
    #endregion
    #region Fields
    /// <summary>
    /// Combined with the card number to form the port name, so "Card2" names card 2; TryParse
    /// expects this same prefix.
    /// </summary>
    private const string     CARD_PREFIX = "Card";
    #endregion
    #region Constructor
    /// <summary>
    /// Instantiates a new case of this communication port interface implementation.
    /// </summary>
    /// <param name="card">The profibus card (1 or 2).</param>
    public SiemensProfibus(byte card): base(CommunicationPortInterfaceVendor.Siemens, CARD_PREFIX + card)
    {
      Card = card;
    }
    #endregion
    #region Methods
    /// <summary>
    /// Attempts to parse a textual description of this communication port interface implementation into it's value semantics.
    /// </summary>
    /// <param name="s">The textual description to parse.</param>
    /// <param name="result">The resulting instance if successful, null if not.</param>
    /// <returns>True if successful, false if not.</returns>
    public static bool TryParse(string s, out SiemensProfibus result)
    {
      byte    card;
      string[] names= Strings.GetWords(s);

      result= null;

      // Accepts exactly three words: the interface type, the vendor, then the prefix followed by a
      // number that fits in a byte, such as "Card1". Any other shape leaves result null and
      // returns false.
      if (names.Length == 3 && names[0] == CommunicationPortInterfaceType.Profibus.ToString() && names[1] == CommunicationPortInterfaceVendor.Siemens.ToString() && names[2].StartsWith(CARD_PREFIX) && byte.TryParse(names[2].Substring(CARD_PREFIX.Length), out card))
      {
        result= new SiemensProfibus(card);
      }

      return result != null;
    }

    /// <summary>
    /// Invoked when this profibus port instance is required to open all underlying ports and subsequently returns all discovered slave instances.
    /// </summary>
    /// <returns>The resulting list of slaves configured for this port instance.</returns>
    protected override CyclicPortSlave[] OpenCyclicPort()
    {
      var                                port= string.Format("CP_L2_{0}:", Card);
      DpbaseErrorInfo                    error = default(DpbaseErrorInfo);
      List<SiemensProfibusSlave>         slaves= new List<SiemensProfibusSlave>();
      byte[]                             config, parameter;
      UInt16                             vendor;
      uint                               reference;
      byte                               addressCounter;
      byte                               outputLength, inputLength;
      int                                offset;

      try
      {
        // A failure here selects the legacy interface instead of ending the open, so the exception
        // is swallowed on purpose.
        Dpbase.DP_start_cp(port, null, out error); Dpbase.Assert(error);

        _Legacy = false;
      }
      catch
      {
        _Legacy= true;
      }

      if (_Legacy)
      {
        _Buffer = new DplibExchangeBuffer {
          Reference = Card,
          Rights    = DplibAccessRights.SystemNotCentral | DplibAccessRights.RoleNotCentral,
        };
        // Only the first init is used, to read the configuration and slave parameters; the bus is
        // reset and initialised again further down with the mask that is built.
        Dplib.Assert(Dplib.dpn_init(ref _Buffer));

        // Caps the configuration read at 126 entries, one per bus address from 0 to 125.
        _Buffer.Length = 126;
        Dplib.Assert(Dplib.dpn_read_cfg(ref _Buffer));
        config = Bytes.Extract(_Buffer.Data, (int)_Buffer.Length);

        // In this table a zero marks a configured slave. The loop rewrites each entry in place,
        // setting a found slave to 2 and any other entry to 0, and the rewritten table is then
        // sent back as the init mask.
        for (var i = (byte)0; i < config.Length; i++)
        {
          if (config[i] == 0)
          {
            _Buffer.Address= i; _Buffer.Length= 255; _Buffer.Slave= DplibSlaveState.NotActive;
            Dplib.Assert(Dplib.dpn_read_slv_par(ref _Buffer));
            // Bytes 4 and 5 of the parameter block hold the vendor identifier, high byte first.
            // For example, 0x80 and 0x1F give 0x801F.
            vendor= (UInt16)((_Buffer.Data[4] << 8) | _Buffer.Data[5]);
            _Buffer.Length = 255; _Buffer.Slave = DplibSlaveState.Ready;
            Dplib.Assert(Dplib.dpn_read_slv_par(ref _Buffer));
            outputLength= 0;
            inputLength = 0;
            // Every identifier byte that has bit 0x20 or 0x10 set adds to the output or input
            // length, so all matching bytes are summed. The low nibble plus one gives the
            // count, and it is doubled when bit 0x40 is set. For example, 0x63 gives (3+1)*2 = 8
            // output bytes.
            for (byte j= 0; j < _Buffer.Length; j++)
            {
              if ((_Buffer.Data[j] & 0x20) != 0)
              {
                outputLength+= (byte)(((_Buffer.Data[j] & 0x0f)+1) * ((_Buffer.Data[j] & 0x40) != 0 ? 2 : 1));
              }

              if ((_Buffer.Data[j] & 0x10) != 0)
              {
                inputLength += (byte)(((_Buffer.Data[j] & 0x0f)+1) * ((_Buffer.Data[j] & 0x40) != 0 ? 2 : 1));
              }
            }

            slaves.Add(new SiemensProfibusSlave(i, vendor, outputLength, inputLength, 0, 0));

            config[i] = 2;
          }
          else
          {
            config[i]= 0;
          }
        }

        // The reset has to come before the second init so the rewritten mask takes effect.
        Dplib.Assert(Dplib.dpn_reset(ref _Buffer));
        _Buffer.Length = (byte)config.Length;
        Buffer.BlockCopy(config, 0, _Buffer.Data, 0, _Buffer.Length);
        Dplib.Assert(Dplib.dpn_init(ref _Buffer));

        // Gives the bus time to start exchanging data before the first inputs are read.
        Thread.Sleep(100);

        foreach (var i in slaves)
        {
          if (i.InputLength > 0)
          {
            _Buffer.Address = i.Address; _Buffer.Length = 255;

            // The result is deliberately not asserted, so a slave that is not yet exchanging
            // leaves Input null instead of failing the open.
            if ((short)Dplib.dpn_in_slv(ref _Buffer) == 0)
            {
              i.Input = Bytes.Extract(_Buffer.Data, (int)i.InputLength);
            }
          }
        }
      }
      else
      {
        Dpbase.DP_open(port, out _Handle, out error); Dpbase.Assert(error);

        Dpbase.DP_get_pointer(_Handle, 1000u, out _Pointer, out error); Dpbase.Assert(error);

        parameter= new byte[255];

        for (addressCounter= (byte)0; addressCounter < 127; addressCounter++)
        {
          // Each address has a 16-byte status record in the mapped memory. The word at offset 0
          // marks the slave as present, and offsets 2 and 4 hold the output and input lengths.
          offset= 425986 + (addressCounter * 16);

          if (Marshal.ReadInt16(_Pointer, offset) != 0 && (int)Dpbase.DP_read_slv_par(_Handle, addressCounter, 1, out vendor, parameter, out error) == 0)
          {
            Dpbase.DP_get_cref(_Handle, addressCounter, out reference, out error); Dpbase.Assert(error);

            // The word at 360696 + address*256 is stored as the starting DiagCounter, so the first
            // diagnostic change is measured against the value seen when the port was opened.
            slaves.Add(new SiemensProfibusSlave(addressCounter, (ushort)((parameter[4] << 8) | parameter[5]), (byte)Marshal.ReadInt16(_Pointer, offset + sizeof(UInt16)), (byte)Marshal.ReadInt16(_Pointer, offset + 2 * sizeof(UInt16)), Marshal.ReadInt16(_Pointer, 360696 + (addressCounter * 256)), reference));
          }
        }

        // Operate is needed before any data exchange. SetMode passes through Clear if the master
        // is not already in a suitable state.
        SetMode(DpbaseDpMode.Operate);
      
        Thread.Sleep(100);

        foreach (var i in slaves)
        {
          if (i.InputLength > 0 && Marshal.ReadInt16(_Pointer, 425992 + (i.Address * 16)) == 1)
          {
            parameter= new byte[i.InputLength];
            // Inputs are bracketed by writing the slave address to 32768 and then -1. The byte at
            // 163840 + address*256 is cleared in between, so ReceiveData only picks up data that
            // arrives later.
            Marshal.WriteInt16(_Pointer, 32768, (Int16)i.Address);
            Marshal.Copy(_Pointer + 294912 + (i.Address * 256), parameter, 0, parameter.Length);
            Marshal.WriteByte(_Pointer, 163840 + (i.Address * 256), (byte)0);
            Marshal.WriteInt16(_Pointer, 32768, (Int16)(-1));
            i.Input= parameter;
          }
        }
      }

      return slaves.ToArray();
    }

    /// <summary>
    /// Invoked when this profibus port instance is required to close all underlying ports.
    /// </summary>
    protected override void ClosePort()
    {
      // Both branches use the interface that OpenCyclicPort selected, so this must not run before
      // the port has been opened.
      if (_Legacy)
      {
        Dplib.Assert(Dplib.dpn_reset(ref _Buffer));
      }
      else
      {
        DpbaseErrorInfo error;

        Dpbase.DP_release_pointer(_Handle, out error);
        Dpbase.Assert(error);
        Dpbase.DP_close(_Handle, out error);
        Dpbase.Assert(error);
      }
    }

    /// <summary>
    /// Invoked when this profibus port is required to send data to a device identified by it's unique network address.
    /// </summary>
    /// <param name="slave">The slave to send the data to.</param>
    /// <param name="data">An array of bytes containing the data to send.</param>
    protected override void SendData(CyclicPortSlave slave, byte[] data)
    {
      if (_Legacy)
      {
        _Buffer.Address = ((SiemensProfibusSlave)slave).Address; _Buffer.Length = (byte)slave.OutputLength;
        // Copies OutputLength bytes, so data must be at least that long or BlockCopy throws.
        Buffer.BlockCopy(data, 0, _Buffer.Data, 0, _Buffer.Length);
        Dplib.Assert(Dplib.dpn_out_slv(ref _Buffer));
        // The master and slave states are checked only after the write, using the states the write
        // call returned; the data may already have been handed to the driver.
        if (_Buffer.Master != DplibMasterState.Operate)
        {
          throw new ErrorInfo(Localizer.GetString(SiemensProfibusErrorCode.MasterNotReady));
        }
        if (_Buffer.Slave != DplibSlaveState.Ready && _Buffer.Slave != DplibSlaveState.ReadyDiag)
        {
          throw new ErrorInfo(Localizer.GetString(SiemensProfibusErrorCode.SlaveNotReady,((SiemensProfibusSlave)slave).Address));
        }
      }
      else
      {
        // The word at 428032 holds the current master mode, the same word that SetMode polls. The
        // value 4 is the one taken to mean ready for output here.
        if ((UInt16)Marshal.ReadInt16(_Pointer, 428032) != 4)
        {
          throw new ErrorInfo(Localizer.GetString(SiemensProfibusErrorCode.MasterNotReady));
        }
        if (Marshal.ReadInt16(_Pointer, 425992 + (16 * ((SiemensProfibusSlave)slave).Address)) != 1)
        {
          throw new ErrorInfo(Localizer.GetString(SiemensProfibusErrorCode.SlaveNotReady, ((SiemensProfibusSlave)slave).Address));
        }

        // Writing the slave address to 65536 after the copy marks that slave's output area as
        // updated.
        Marshal.Copy(data, 0, _Pointer + 327680 + (((SiemensProfibusSlave)slave).Address * 256), data.Length);
        Marshal.WriteInt16(_Pointer, 65536, (Int16)((SiemensProfibusSlave)slave).Address);
      }
    }

    /// <summary>
    /// Invoked when this profibus port is required to receive data from a device identified by it's unique network address.
    /// </summary>
    /// <param name="slave">The slave to receive the data from.</param>
    /// <param name="data">An array of bytes received from the slave or null if no data received.</param>
    /// <param name="diagnostics">The diagnostic data which the slave also responded with or null if no diagnostics exist.</param>
    protected override void ReceiveData(CyclicPortSlave slave, out byte[] data, out CyclicPortDiagnostics diagnostics)
    {
      data= null;
      diagnostics= null;

      if (_Legacy)
      {
        bool             exchange;

        _Buffer.Length= byte.MaxValue;
        Dplib.Assert(Dplib.dpn_read_sys_info(ref _Buffer));

        // The system information holds one state byte for each bus address, indexed by the slave
        // address.
        _Buffer.Slave= (DplibSlaveState)_Buffer.Data[((SiemensProfibusSlave)slave).Address];
        exchange= _Buffer.Slave == DplibSlaveState.Ready || _Buffer.Slave == DplibSlaveState.ReadyDiag;

        if (_Buffer.Slave == DplibSlaveState.ReadyDiag || _Buffer.Slave == DplibSlaveState.NotReadyDiag)
        {
          ((SiemensProfibusSlave)slave).DiagCounter++;
          _Buffer.Address= ((SiemensProfibusSlave)slave).Address; _Buffer.Length= byte.MaxValue;
          Dplib.Assert(Dplib.dpn_slv_diag(ref _Buffer));

          if ((byte)_Buffer.Slave != 0 && _Buffer.Slave != DplibSlaveState.NotActive)
          {
            diagnostics= new ProfibusPortDiagnostics(_Buffer.Data, 0, _Buffer.Length);

            // When a slave reports non-existent or not-ready, its outputs are zeroed so it does
            // not keep old values. The call is not asserted because the slave may not answer.
            if (((ProfibusPortDiagnostics)diagnostics).State.HasFlag(ProfibusPortSlaveState.NonExistent) || ((ProfibusPortDiagnostics)diagnostics).State.HasFlag(ProfibusPortSlaveState.NotReady))
            {
              _Buffer.Length= (byte)slave.OutputLength;
              Array.Clear(_Buffer.Data, 0, _Buffer.Length);
              Dplib.dpn_out_slv(ref _Buffer);
              exchange= false;
            }
          }
        }

        if (exchange)
        {
          _Buffer.Address = ((SiemensProfibusSlave)slave).Address; _Buffer.Length= byte.MaxValue;
          Dplib.Assert(Dplib.dpn_in_slv(ref _Buffer));
          // data stays null when the inputs match the last values seen, so callers only receive
          // changes.
          if (slave.Input == null)
          {
            data= slave.Input= Bytes.Extract(_Buffer.Data, (int)slave.InputLength);
          }
          else if (!Bytes.Identical(slave.Input, _Buffer.Data, (int)slave.InputLength))
          {
            Buffer.BlockCopy(_Buffer.Data, 0, slave.Input, 0, (int)slave.InputLength);
            data= slave.Input;
          }
        }
        else
        {
          // Clearing Input forces a full copy the next time the slave exchanges.
          slave.Input= null;
        }
      }
      else
      {
        Int16      diagCounter;
        byte[] diagnosisData, input;

        // Diagnostics and inputs are read only when the master mode word is 2 or higher; otherwise
        // the inputs are treated as stale.
        if ((UInt16)Marshal.ReadInt16(_Pointer, 428032) >= 2)
        {
          diagCounter= Marshal.ReadInt16(_Pointer, 360696 + (((SiemensProfibusSlave)slave).Address * 256));
          // A new diagnostic is detected when the per-slave counter changes, not from a flag. The
          // read is bracketed by writing the address and then -1 to 98304.
          if (((SiemensProfibusSlave)slave).DiagCounter != diagCounter)
          {
            Marshal.WriteInt16(_Pointer, 98304, (Int16)((SiemensProfibusSlave)slave).Address);
            ((SiemensProfibusSlave)slave).DiagCounter= diagCounter;
            diagnosisData= new byte[Marshal.ReadInt16(_Pointer, 360694 + (((SiemensProfibusSlave)slave).Address * 256))];
            Marshal.Copy(_Pointer + 360448 + (((SiemensProfibusSlave)slave).Address * 256), diagnosisData, 0, diagnosisData.Length);
            Marshal.WriteInt16(_Pointer, 98304, (Int16)(-1));
            diagnostics= new ProfibusPortDiagnostics(diagnosisData, 0, diagnosisData.Length);

            if (((ProfibusPortDiagnostics)diagnostics).State.HasFlag(ProfibusPortSlaveState.NonExistent) || ((ProfibusPortDiagnostics)diagnostics).State.HasFlag(ProfibusPortSlaveState.NotReady))
            {
              Marshal.Copy(new byte[slave.OutputLength], 0, _Pointer + 327680 + (((SiemensProfibusSlave)slave).Address * 256), (int)slave.OutputLength);
              Marshal.WriteInt16(_Pointer, 65536, (Int16)((SiemensProfibusSlave)slave).Address);
            }
          }

          if (Marshal.ReadInt16(_Pointer, 425992 + (16 * ((SiemensProfibusSlave)slave).Address)) == 1)
          {
            // The value 0xff in the per-slave flag byte marks inputs as new. It is cleared to 0
            // after the copy so the same data is not read twice.
            if (Marshal.ReadByte(_Pointer, 163840 + (((SiemensProfibusSlave)slave).Address * 256)) == 0xff)
            {
              input= new byte[slave.InputLength];
              Marshal.WriteInt16(_Pointer, 32768, (Int16)((SiemensProfibusSlave)slave).Address);
              Marshal.Copy(_Pointer + 294912 + (((SiemensProfibusSlave)slave).Address * 256), input, 0, input.Length);
              Marshal.WriteByte(_Pointer, 163840 + (((SiemensProfibusSlave)slave).Address * 256), (byte)0);
              Marshal.WriteInt16(_Pointer, 32768, (Int16)(-1));
              if (slave.Input == null || !Bytes.Identical(slave.Input, input))
              {
                data= slave.Input= input;
              }
            }
          }
          else
          {
            slave.Input= null;
          }
        }
        else
        {
          slave.Input= null;
        }
      }
    }

    /// <summary>
    /// Invoked when this profibus port instance is required to queue a queued-diagnosed data write request to a slave device with a certain index using an acyclic channel.
    /// </summary>
    /// <param name="slave">The slave.</param>
    /// <param name="index">The index.</param>
    /// <param name="data">The data.</param>
    protected override void WriteData(CyclicPortSlave slave, UInt16 index, byte[] data)
    {
      if (_Legacy)
      {
        throw new NotSupportedException();
      }
      else
      {
        // The per-slave counter is bumped before sending and used as the message Id, so only the
        // confirmation for this request is accepted. It wraps at 65535 back to 0.
        var message= new DpbaseAcyclicMessage(((SiemensProfibusSlave)slave).AcyclicCounter= (UInt16)(((SiemensProfibusSlave)slave).AcyclicCounter + 1), ((SiemensProfibusSlave)slave).AccessReference, (byte)(index >> 8), (byte)(index & (UInt16)byte.MaxValue), data);
        DpbaseErrorInfo error;
        DpbaseConfirmationType confirmation;

        Dpbase.DP_ds_write(_Handle, ref message, out error); Dpbase.Assert(error);

        // The overall wait is 100 ms. Confirmations of other types or with other Ids are consumed
        // and dropped while waiting.
        var limit = DateTime.Now.AddMilliseconds(100);

        while (limit > DateTime.Now)
        {
          Dpbase.DP_get_result(_Handle, 0, out confirmation, ref message, out error); Dpbase.Assert(error);
          if (confirmation == DpbaseConfirmationType.DsWrite && message.Id == ((SiemensProfibusSlave)slave).AcyclicCounter)
          {
            return;
          }
          Thread.Sleep(0);
        }

        throw new ErrorInfo(Localizer.GetString(SiemensProfibusErrorCode.WriteDataTimeout, ((SiemensProfibusSlave)slave).Address));
      }
    }

    /// <summary>
    /// Invoked when this profibus port instance is required to queue a queued-diagnosed data read request to a slave device with a certain index using an acyclic channel.
    /// </summary>
    /// <param name="slave">The slave.</param>
    /// <param name="index">The index.</param>
    /// <param name="length">The length.</param>
    /// <returns>The data read.</returns>
    /// <exception cref="ErrorInfo"></exception>
    protected override byte[] ReadData(CyclicPortSlave slave, UInt16 index, byte length)
    {
      if (_Legacy)
      {
        throw new NotSupportedException();
      }
      else
      {
        var message= new DpbaseAcyclicMessage(((SiemensProfibusSlave)slave).AcyclicCounter= (UInt16)(((SiemensProfibusSlave)slave).AcyclicCounter + 1), ((SiemensProfibusSlave)slave).AccessReference, (byte)(index >> 8), (byte)(index & (UInt16)byte.MaxValue), length);
        DpbaseErrorInfo error;
        DpbaseConfirmationType confirmation;

        Dpbase.DP_ds_read(_Handle, ref message, out error); Dpbase.Assert(error);

        var limit = DateTime.Now.AddMilliseconds(100);

        while (limit > DateTime.Now)
        {
          Dpbase.DP_get_result(_Handle, 0, out confirmation, ref message, out error); Dpbase.Assert(error);
          if (confirmation == DpbaseConfirmationType.DsRead && message.Id == ((SiemensProfibusSlave)slave).AcyclicCounter)
          {
            return Bytes.Extract(message.Data, (int)message.Length);
          }
          Thread.Sleep(0);
        }

        throw new ErrorInfo(Localizer.GetString(SiemensProfibusErrorCode.ReadDataTimeout, ((SiemensProfibusSlave)slave).Address));
      }
    }

    /// <summary>
    /// Gets a value indicating the baud-rate of this profibus port implementation.
    /// </summary>
    /// <returns>The baud-rate in bits per second.</returns>
    public override uint GetBaudRate()
    {
      if (_Legacy)
      {
        _Buffer.Length= byte.MaxValue;
        Dplib.Assert(Dplib.dpn_read_bus_par(ref _Buffer));
        // The legacy and newer interfaces use different code tables. For example, code 5 means
        // 375000 here but 750000 in the other branch.
        switch(_Buffer.Data[3])
        {
          case 0x00: return 9600;
          case 0x01: return 19200;
          case 0x02: return 93750;
          case 0x03: return 187500;
          case 0x04: return 500000;
          case 0x05: return 375000;
          case 0x06: return 750000;
          case 0x07: return 1500000;
          case 0x08: return 3000000;
          case 0x09: return 6000000;
          case 0x0a: return 12000000;
          case 0x0c: return 45450;
        }
      }
      else
      {
        switch (Marshal.ReadByte(_Pointer, 428081))
        {
          case 0x00: return 9600;
          case 0x01: return 19200;
          case 0x02: return 93750;
          case 0x03: return 187500;
          case 0x04: return 500000;
          case 0x05: return 750000;
          case 0x06: return 1500000;
          case 0x07: return 3000000;
          case 0x08: return 6000000;
          case 0x09: return 12000000;
          case 0x0a: return 31250;
          case 0x0b: return 45450;
        }
      }

      // An unknown code gives 0 rather than an exception.
      return 0;
    }

    /// <summary>
    /// Reaches the requested mode through the allowed transitions. Going between Stop and Operate
    /// in either direction passes through Clear, and going to Clear from 0 passes through Stop.
    /// Each step waits up to 2 s for the mode word to match, and throws on timeout.
    /// </summary>
    private void SetMode(DpbaseDpMode mode)
    {
      var current= (DpbaseDpMode)(UInt16)Marshal.ReadInt16(_Pointer, 428032);
      // Autoclear is treated as Clear, so no extra transition is inserted from it.
      if (current == DpbaseDpMode.Autoclear)
      {
        current= DpbaseDpMode.Clear;
      }

      if (current != mode)
      {
        if (((UInt16)current == 0 && mode == DpbaseDpMode.Clear) || (current == DpbaseDpMode.Clear && (UInt16)mode == 0) ||  (current == DpbaseDpMode.Operate && (UInt16)mode == 0))
        {
          SetMode(DpbaseDpMode.Stop);
        }
        else if (((UInt16)current == 0 && mode == DpbaseDpMode.Operate) || (current == DpbaseDpMode.Stop && mode == DpbaseDpMode.Operate) || (current == DpbaseDpMode.Operate && mode == DpbaseDpMode.Stop))
        {
          SetMode(DpbaseDpMode.Clear);
        }

        Dpbase.DP_set_mode(_Handle, mode, out DpbaseErrorInfo error);
        Dpbase.Assert(error);

        var limit = DateTime.Now.AddSeconds(2);
        while (limit > DateTime.Now)
        {
          if ((UInt16)Marshal.ReadInt16(_Pointer, 428032) == (UInt16)mode)
          {
            return;
          }
          Thread.Sleep(1);
        }

        throw new ErrorInfo(Localizer.GetString(SiemensProfibusErrorCode.SetModeTimeout, mode));
      }
    }

    /// <summary>
    /// Finds all available profibus cards using a scan instance.
    /// </summary>
    /// <returns>The numbers of the cards found.</returns>
    public static byte[] Find()
    {
      var result= new SiemensProfibusScan();
      result.Launch();
      // Waits up to 3000 ms. If the scan is still running then, Result may still be the empty
      // default.
      result.Terminate(3000);
      return result.Result;
    }
    #endregion
    #region Interop
    // ------------------------------------------------------------------------
    private bool                      _Legacy;
    private DplibExchangeBuffer       _Buffer;
    private IntPtr                    _Handle, _Pointer;
    #endregion
  }

  internal class SiemensProfibusSlave: ProfibusPortSlave
  {
    #region Methods
    /// <summary>
    /// The two zeros passed to the base constructor are not taken from the arguments; only the
    /// output and input lengths come from the caller.
    /// </summary>
    internal SiemensProfibusSlave(byte address, ushort vendor, byte outputLength, byte inputLength, short diagCounter, uint accessReference): base(address,  vendor, outputLength, 0, inputLength, 0)
    {
      DiagCounter= diagCounter;
      AccessReference= accessReference;
    }
    #endregion
    #region Fields
    public short                  DiagCounter { get; set; }
    public uint                   AccessReference { get; set; }
    public ushort                 AcyclicCounter { get; set; }
    #endregion
  }

  /// <summary>
  /// Represents a Siemens profibus discovery task instance for scanning profibus interface ports available to this system.
  /// </summary>
  public class SiemensProfibusScan: TaskThread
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
    /// Gets an array of available cards.
    /// </summary>
    /// <returns>Contains all available cards.</returns>
    public static byte[] GetAvailable()
    {
      var result= new List<byte>();

      // Card probing is skipped entirely unless WMI lists at least one matching device.
      int count;
      using (var searcher= new System.Management.ManagementObjectSearcher(new System.Management.SelectQuery("SELECT * FROM Win32_PnPEntity WHERE Manufacturer LIKE '%SIEMENS%' AND Name LIKE '%SIMATIC CP 5%'")))
      using (var found= searcher.Get())
      {
        count= found.Count;
      }
      if (count > 0)
      {
        for (var i= (byte)1; i <= 2; i++)
        {
          var port= string.Format("CP_L2_{0}:", i);

          Dpbase.DP_start_cp(port, null, out DpbaseErrorInfo error);
          // A card counts as present when start succeeds or when bit 0x800000 is set in the error
          // code. Otherwise the legacy init is tried, and it is reset again right away so the card
          // is left unopened.
          if ((int)error.Class == 0 || ((int)error.Code & 0x800000) != 0)
          {
            result.Add((byte)i); continue;
          }

          var buffer= new DplibExchangeBuffer {
            Reference = i,
            Rights    = DplibAccessRights.SystemNotCentral | DplibAccessRights.RoleNotCentral
          };
          Dplib.dpn_get_mode(ref buffer);

          if ((short)Dplib.dpn_init(ref buffer) == 0)
          {
            result.Add((byte)i);
            Dplib.dpn_reset(ref buffer);
          }
        }
      }

      return result.ToArray();
    }
    #endregion
    #region Fields
    /// <summary>
    /// The profibus cards available on this system.
    /// </summary>
    public byte[]             Result= new byte[0];
    #endregion
  }
}
