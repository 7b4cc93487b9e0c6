namespace Selvinex.IO
{
    /// <summary>
    /// Ok is 0 and value 1 is unused; the members from 2 run on consecutively up to 19, and
    /// ObjectSpecificError is 0xFF. A code outside these still casts but matches no member.
    /// </summary>
    public enum JsonSocketResultCode
    {
        Ok = 0,
        InvalidMessageFormat = 2,
        UnsupportedObject,
        UnsupportedInstance,
        UnsupportedCommand,	
        InvalidCmdExt0,	
        InvalidCmdExt1,	
        NotSetable,	
        NotGetable,	
        TooMuchData,	
        NotEnoughData,
        OutOfRange,
        InvalidState,
        OutOfResources,
        SegmentationFailure,
        SegmentationBufferOverflow,
        ValueTooHigh,
        ValueTooLow,
        ControlledFromOtherChannel,
        MessageChannelTooSmall,
        ObjectSpecificError = 0xFF
    }
}
