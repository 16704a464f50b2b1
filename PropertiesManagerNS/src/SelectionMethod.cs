using EnvironmentVariables;

namespace PropertiesManagerNS
{
    /// <summary>
    /// Base of the objects a ChoiceProperty offers as selection methods (Form1's FIFO, NONE,
    /// FILO). It is a profile without schemas of its own, so ProfileSerializer writes the chosen
    /// method with its property fields and rebuilds it on load. The inherited editable flag is
    /// kept out of the editor below ADMIN.
    /// </summary>
    public class SelectionMethod : AbstractPropertiesProfile
    {
        public SelectionMethod()
        {
            editable = new BoolProperty(true, "Editable", null, SoftwareVersionType.ADMIN);
        }

        protected override SoftwareVersionType getSoftwareVersion()
        {
            return SoftwareVersionType.AllVersions;
        }

        protected override string doGetSchemasDir()
        {
            return null;
        }

        public override string defaultDestination()
        {
            return null;
        }

        public override string getName()
        {
            return ToString();
        }

        public override bool allowUserSchemas()
        {
            return false;
        }
    }
}
