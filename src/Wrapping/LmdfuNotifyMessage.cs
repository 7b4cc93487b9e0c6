/*
 * Notification codes; Upload through Progress take 1537 to 1542 by increment from Download.
 */
namespace Selvinex.Wrapping
{
    public enum LmdfuNotifyMessage : int
    {
        Download = 1536, Upload, Verify, Erase, Complete, Error, Progress
    }
}
