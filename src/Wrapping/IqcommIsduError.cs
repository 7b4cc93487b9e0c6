namespace Selvinex.Wrapping
{

public enum IqcommIsduError: int
{
  APP_DEV = 0x8000, // Application error in device
  IDX_NOTAVAIL = 0x8011, // Index not available
  SUBIDX_NOTAVAIL = 0x8012, // Subindex not available
  SERV_NOTAVAIL = 0x8020, // Service temporarily not available
  SERV_NOTAVAIL_LOCCTRL = 0x8021, // Service temporarily not available – local control
  SERV_NOTAVAIL_DEVCTRL = 0x8022, // Service temporarily not available – device control
  IDX_NOT_WRITEABLE    = 0x8023, // Access denied (Index not writeable)
  PAR_VALOUTOFRNG      = 0x8030, // Parameter value out of range
  PAR_VALGTLIM         = 0x8031, // Parameter value above limit
  PAR_VALLTLIM         = 0x8032, // Parameter value below limit
  VAL_LENOVRRUN        = 0x8033, // Value length exceeds target
  VAL_LENUNDRUN        = 0x8034, // Value length is below target
  FUNC_NOTAVAIL        = 0x8035, // Function not available
  FUNC_UNAVAILTEMP     = 0x8036, // Function temporarily unavailable due to local operation
  PAR_SETINVALID       = 0x8040, // Invalid parameter set
  PAR_SETINCONSIST     = 0x8041, // Inconsistent parameter set
  APP_DEVNOTRDY        = 0x8082, // Application not ready, see PD valid/invalid
}

}
