using System;
using System.Collections.Generic;

namespace Selvinex.SMP.Legacy
{
    public class RobustConfigurationWritingOrder : IComparer<ConfigurationParameter>
    {
        public int Compare(ConfigurationParameter parameter1, ConfigurationParameter parameter2)
        {
            var index1InFirstParameters = Array.FindIndex(writingFirst, (i) => i == parameter1.Code);
            var index2InFirstParameters = Array.FindIndex(writingFirst, (i) => i == parameter2.Code);
            
            var index1InLastParameters = Array.FindIndex(writingLast, (i) => i == parameter1.Code);
            var index2InLastParameters = Array.FindIndex(writingLast, (i) => i == parameter2.Code);

            // Listed codes sort by their position in the list, not by enum value, so rearranging
            // the arrays changes the write order.
            if (index1InFirstParameters >= 0 && index2InFirstParameters >= 0)
                return index1InFirstParameters.CompareTo(index2InFirstParameters);
            else if (index1InLastParameters >= 0 && index2InLastParameters >= 0)
                return index1InLastParameters.CompareTo(index2InLastParameters);
            else if (index1InFirstParameters >= 0 || index2InLastParameters >= 0)
                return -1;
            else if (index2InFirstParameters >= 0 || index1InLastParameters >= 0)
                return 1;
            else
                return parameter1.Code.CompareTo(parameter2.Code);
        }

        /// <summary>
        /// Protected basics that must be written before any other parameter, in this order.
        /// </summary>
        readonly static SmpAdiParamCode[] writingFirst = {
         SmpAdiParamCode.User,
         SmpAdiParamCode.UnitSystem,
         SmpAdiParamCode.Ratio0,
         SmpAdiParamCode.Ratio1,
         SmpAdiParamCode.PosSystemMount,
         SmpAdiParamCode.LastError19,
         SmpAdiParamCode.LastError0,
         SmpAdiParamCode.MaxMeasureCurrent,
         SmpAdiParamCode.MaxCur,
         SmpAdiParamCode.NomCur,
         SmpAdiParamCode.MotorMaxVolt,
         SmpAdiParamCode.MotorMinVolt,
         SmpAdiParamCode.LogicMaxVolt,
         SmpAdiParamCode.LogicMinVolt,
         SmpAdiParamCode.MaxPosition,
         SmpAdiParamCode.MinPosition,
         SmpAdiParamCode.MaxTempMain,
         SmpAdiParamCode.MinTempMain,
         SmpAdiParamCode.MaxTempMotor,
         SmpAdiParamCode.MinTempMotor,
         SmpAdiParamCode.MaxTempOptionConnect,
         SmpAdiParamCode.MinTempOptionConnect,
         SmpAdiParamCode.MaxMeasureDiff,
         SmpAdiParamCode.ADCoffsetPhase_A,
         SmpAdiParamCode.ADCoffsetPhase_B,
         SmpAdiParamCode.ADCoffsetPhase_C
        };

        /// <summary>
        /// The send command must come after every other parameter.
        /// </summary>
        readonly static SmpAdiParamCode[] writingLast = {
         SmpAdiParamCode.SmpCmdSend
        };


    }
}
