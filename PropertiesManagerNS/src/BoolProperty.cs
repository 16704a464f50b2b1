/*
 * Boolean setting that can carry an attached object, which it exposes as a sub-collection only
 * while the flag is true. Its line format is value¦name¦description¦version, and a serialized
 * attached object is appended as a trailing ¦-separated block.
 */
using System;
using EnvironmentVariables;
using PropertiesManagerNS.Serialization;

namespace PropertiesManagerNS
{
    public class BoolProperty : AProperty<bool>
    {
        private Object trueObject = null;

        public BoolProperty(bool v, String name, String description = null, SoftwareVersionType version = SoftwareVersionType.AllVersions, Object trueObject = null, string sortingKey = null) :
            base(v, name, description, version, sortingKey)
        {
            this.trueObject = trueObject;
        }

        internal static BoolProperty parse(String line)
        {
            try
            {
                // The attached object's serialization is the span from the first '{' to the last
                // '}', and both braces must be present for it to be read.
                int start = line.IndexOf('{');
                int end = line.LastIndexOf('}');
                object b = null;
                if (start >= 0 && end >= 0)
                {
                    b = ProfileSerializer.deserialize(line.Substring(start, end - start + 1));
                    // Removes the block together with the ¦ that ToString writes before it,
                    // leaving the four plain fields.
                    line = line.Substring(0, start - 1);
                }
                String[] p = line.Split('¦');
                SoftwareVersionType parsedVersion = parseVersion(p[3]);

                // A missing field, an unparsable boolean or a deserializer error is caught below
                // and yields null instead of a property. The sorting key is not part of the line
                // and stays unset.
                return new BoolProperty(bool.Parse(p[0]), p[1], (string.IsNullOrEmpty(p[2])) ? null : p[2], parsedVersion, b);
            }
            catch (Exception)
            {
                return null;
            }
        }

        public override String ToString()
        {
            String str = (value ? "True" : "False") + "¦" + name + "¦" + description + "¦" + version;
            if (this.trueObject != null)
                str += "¦" + ProfileSerializer.serialize(this.trueObject, "");
            return str;
        }


        public override bool hasSubCollection()
        {
            // While the flag is false, any sub-properties stay hidden even when an object is
            // attached.
            return this.get() && this.trueObject != null;
        }
        public override object getBaseObjectForSubPropertiesCollection()
        {
            return this.trueObject;
        }

        public object GetTrueObject()
        {
            return this.trueObject;
        }

        public void setTrueObject(object o)
        {
            this.trueObject = o;
        }

        protected override void doUpdate(IProperty newProp)
        {

            if (newProp is BoolProperty)
            {
                BoolProperty p = (BoolProperty)newProp;
                // The attached object is replaced only when one side has none or their runtime
                // types differ, so an existing object of the same type keeps its state.
                if (this.trueObject == null && p.trueObject != null ||
                    (this.trueObject != null && p.trueObject == null) ||
                        (this.trueObject != null && p.trueObject != null && !this.trueObject.GetType().Equals(p.trueObject.GetType())))
                    this.trueObject = p.trueObject;
            }
        }
    }
}
