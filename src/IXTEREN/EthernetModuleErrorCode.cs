using Selvinex.Common;

namespace Selvinex.IXTEREN
{
    /// <summary>
    /// The members have implicit values from 0 in declaration order, so insert new members only at
    /// the end to keep the earlier values.
    /// </summary>
    internal enum EthernetModuleErrorCode
    {
        WrongMacDetected,
        CheckConnectionFailed,
        LoadDescriptorsFailed,
        ParameterMetadataUnknown,
        ProvideIndexFailed,
        ParameterDataInvalid,
        ReadParameterFailed,
        WriteParameterFailed,
        UploadFileFailed,
        DownloadFileFailed,
        DeleteFileFailed,
        ListDirectoryFailed,
        MakeDirectoryFailed,
        RemoveDirectoryFailed
    }
}
