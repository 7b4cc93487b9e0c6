/*
 * Wraps one IO-Link port. It moves cyclic input and output frames, reads and writes parameters by
 * index and subindex, and keeps the latest device error reported by port notifications. GetInput
 * and OnPortNotify share Error and set UpdatedErrorCode whenever Error changes, and this class
 * never clears that flag.
 */
using Selvinex.Common;
using Selvinex.IO;
using Selvinex.SMP;

using System;
using System.Collections.Generic;

namespace Selvinex.IOL {
  public class IolSocket {
    public IolinkPort Port { get; private set; }

    public List<IolParameter> Parameters { get; private set; }

    public IolSocketInput Input { get; private set; }

    public IolSocketOutput Output { get; private set; }

    public SmpErrorCode Error { get; private set; }

    public bool UpdatedErrorCode { get; set; }

    public IolSocket(IolinkPort port) {
      Port = port;
      Port.OnNotify += OnPortNotify;

      Parameters = new List<IolParameter>(IolParameter.CreateAll());
      // Starts with eight zero bytes so Input's properties can be read before the first frame
      // arrives.
      Input = new IolSocketInput(new byte[IolSocketInput.DATA_LENGTH]);
      Output = new IolSocketOutput();
    }

    public bool GetInput(out IolSocketInput input) {
      input = null;

      // Frames of any other length are ignored, and Input then keeps its previous value.
      if(Port.Receive(out byte[] data) && data.Length == IolSocketInput.DATA_LENGTH) {
        Input = input = new IolSocketInput(data);

        // Back in operational state, a stored error is cleared once and the change is flagged.
        if(Input.State == IolCyclicState.Operational) {
          if(Error != SmpErrorCode.NO_ERROR) {
            Error = SmpErrorCode.NO_ERROR;
            UpdatedErrorCode = true;
          }
        }
      }

      return input != null;
    }

    public void SetOutput(IolSocketOutput output) {
      Port.Send(output.Data);
      Output = output;
    }

    public void ReadParameter(IolParameter parameter) => parameter.Data = Port.Read(parameter.Index, parameter.Subindex);

    public void WriteParameter(IolParameter parameter) => Port.Write(parameter.Index, parameter.Subindex, parameter.Data);

    private void OnPortNotify(IolinkPort.NotifyEvent e) {
      // Only the low byte of the event code is kept, so 0x1234 becomes 0x34; a repeated code does
      // not set the flag again.
      if(e.Info.Source == IolinkPortEventSource.Device && e.Info.Type == IolinkPortEventType.Error && Error != (SmpErrorCode) (e.Info.Code & 0xFF)) {
        Error = (SmpErrorCode) (e.Info.Code & 0xFF);
        UpdatedErrorCode = true;
      }
    }
  }
}
