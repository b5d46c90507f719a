/*
 * Holds one rack's findings as public fields, starting at zero attempts with both versions
 * unknown; ToString joins them into one line, such as "Rack version: 2.1.0, Bootloader version:
 * 1.0.3, Attempts: 1, Not flagged".
 */
namespace sheep.src.Control
{
    /// <summary>
    /// What an evaluation learns of one rack
    /// </summary>
    public class RackInfo
    {
        public int retryCount = 0;
        public string rackVersion = SheepConstants.UNKNOWN_VERSION;
        public string bootloaderVersion = SheepConstants.UNKNOWN_VERSION;
        public bool bootloaderInvalid = false;

        public override string ToString()
        {
            return "Rack version: " + this.rackVersion
                + ", Bootloader version: " + this.bootloaderVersion
                + ", Attempts: " + this.retryCount
                + (this.bootloaderInvalid ? ", Flagged: failed to enter bootloader mode" : ", Not flagged");
        }
    }
}
