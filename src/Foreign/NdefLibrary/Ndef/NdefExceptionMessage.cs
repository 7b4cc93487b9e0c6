namespace Selvinex.Foreign.NdefLibrary.Ndef
{
    /// <summary>
    /// Each member names one validation failure raised by the NDEF record and message code;
    /// ordinals follow declaration order, so inserting a member shifts every later value.
    /// </summary>
    public enum NdefExceptionMessage
    {
        ExInvalidCopy,
        ExLaunchAppArgumentsEmpty,
        ExLaunchAppPlatformLength,
        ExLaunchAppPlatformMissing,
        ExLaunchAppPlatformsEmpty,
        ExLaunchAppWpId,
        ExMailtoAddressEmpty,
        ExMailtoAddressNotValid,
        ExMessageBeginLate,
        ExMessageBeginMissing,
        ExMessageEndLate,
        ExMessageInvalidChunkedId,
        ExMessageInvalidChunkedType,
        ExMessageNoBeginOrEnd,
        ExMessagePartialChunk,
        ExMessageUnexpectedEnd,
        ExNearSpeakLanguageWrongLength,
        ExNearSpeakNoCloudId,
        ExNearSpeakNoLanguage,
        ExNearSpeakNoText,
        ExNokiaAccessoriesProductEmpty,
        ExNokiaAccessoriesSerialEmpty,
        ExNokiaAccessoriesSerialFormat,
        ExRawUriNoAbbreviation,
        ExRecordNoType,
        ExRecordUnchangedId,
        ExRecordUnchangedTypeName,
        ExSmsBodyEmpty,
        ExSmsNumberEmpty,
        ExSocialNoUser,
        ExSpUriEmpty,
        ExTelNumberEmpty
    }
}
