/*
 * Setting that holds an arbitrary object, serialized with ProfileSerializer ahead of the
 * name¦description¦version fields. It is exposed as a sub-collection whenever the object is
 * non-null. Its visibility also takes into account the properties found inside the object, built
 * through PropertiesCollection.parse.
 */
using System;
using EnvironmentVariables;
using PropertiesManagerNS.Serialization;

namespace PropertiesManagerNS
{
    public class ObjectProperty : AProperty<Object>
    {
        public ObjectProperty(Object v, String name, String description = null, SoftwareVersionType version = SoftwareVersionType.AllVersions, string sortingKey = null) :
            base(v, name, description, version, sortingKey)
        { }


        internal static ObjectProperty parse(String line)
        {
            try
            {
                // The text from the last '}' onward splits into "}", name, description and
                // version, so fields 1 to 3 are used and field 0 is just the brace.
                String valueString = line.Substring(line.LastIndexOf('}'));
                // The serialized object is the text up to and including that last '}'. A failing
                // deserialization is caught and yields null.
                String objectSerializationString = line.Substring(0, line.LastIndexOf('}') + 1);

                String[] p = valueString.Split('¦');
                SoftwareVersionType parsedVersion = parseVersion(p[3]);

                return new ObjectProperty(ProfileSerializer.deserialize(objectSerializationString), p[1], (String.IsNullOrEmpty(p[2])) ? null : p[2], parsedVersion);
            }
            catch (Exception)
            {
                return null;
            }
        }

        public override String ToString()
        {
            return ProfileSerializer.serialize(value, "") + "¦" + name + "¦" + description + "¦" + version;
        }
        public override bool hasSubCollection()
        {
            return (get() != null);
        }
        public override object getBaseObjectForSubPropertiesCollection()
        {
            return get();
        }
        public override bool isVisible(SoftwareVersionType version)
        {
            // Visible at once when its own threshold allows it. Otherwise a non-null object makes
            // it visible if any child property is visible.
            bool hasChildren = base.isVisible(version);
            if (!hasChildren && this.get() != null)
            {
                //Here because ObjectProperties can have subvalues that doesn't exist in the propertycollection.
                hasChildren = false;
                // A new collection is built from the object on each call, so the cost grows with
                // the number of the object's properties.
                PropertiesCollection prop = new PropertiesCollection(version, "", "", true);
                PropertiesCollection.parse(this.get(), prop);
                if (prop != null)
                {
                    foreach (IProperty p in prop)
                        hasChildren = hasChildren || p.isVisible(version);
                }
            }
            return hasChildren;
        }

        protected override void doUpdate(IProperty newProp)
        {
        }
    }
}
