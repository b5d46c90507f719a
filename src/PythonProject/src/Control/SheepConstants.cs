namespace sheep.src.Control
{
    /// <summary>
    /// A version really reported as "Unknown" cannot be told from a failed read.
    /// </summary>
    public static class SheepConstants
    {
        // The version text when a version could not be read
        public const string UNKNOWN_VERSION = "Unknown";
    }
}
