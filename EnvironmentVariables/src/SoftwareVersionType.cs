namespace EnvironmentVariables
{
    /// <summary>
    /// Editions of the software. Values are compared by order (AProperty.isVisible: an item shows for
    /// its own edition and every higher one), so AllVersions is the lowest real edition and
    /// UNKNOWN (-1) lies below all of them.
    /// </summary>
    public enum SoftwareVersionType
    {
        UNKNOWN = -1,
        AllVersions = 0,
        DEFAULT_VERSION,
        DEMO,
        HOME,
        Academic,
        PROFESSIONAL,
        Advanced,
        ENTERPRISE_TEST,
        ENTERPRISE,
        ULTIMATE,
        LastestVersion,
        SPECTRONAUT,
        REBORN,
        m,
        TestedAndPassed,
        ADMIN
    }
}
