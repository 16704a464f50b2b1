/*
 * Setting that holds one enum member and offers as choices either a given subset or every member
 * of the value's enum type. Its line starts with the enum type's assembly-qualified name so that
 * parse can rebuild the member. Display names come from the enum's GetDisplayName extension.
 */
using System;
using System.Collections.Generic;
using EnvironmentVariables;

namespace PropertiesManagerNS
{
    public class EnumProperty : AProperty<Object>
    {
        private List<object> choices = new List<object>();
        public EnumProperty(Object v, String name, String description = null, SoftwareVersionType version = SoftwareVersionType.AllVersions, Object[] limitchoices = null, string sortingKey = null) :
            base(v, name, description, version, sortingKey)
        {
            // Without a limit list, the choices are all members of v's runtime type, so v must
            // then be a non-null enum value.
            if (limitchoices != null)
                foreach (Object o in limitchoices) choices.Add(o);
            else
                foreach (Object o in Enum.GetValues(v.GetType())) choices.Add(o);
        }

        public List<object> getChoices()
        {
            return choices;
        }

        public override void update(IProperty newProp)
        {
            base.update(newProp);
            // Metadata goes through base.update first. The choice list is then replaced by a copy,
            // so the two properties do not share one list.
            if (newProp is EnumProperty)
                this.choices = new List<object>(((EnumProperty)newProp).getChoices());
        }
        internal static EnumProperty parse(String line)
        {
            // This parser has no catch, so a short line or an unknown member throws to the caller.
            // Type.GetType returns null for a name it cannot resolve, and Enum.Parse then throws.
            String[] p = line.Split('¦');

            Type type = Type.GetType(p[0], false, false);
            String valueString = p[1];
            Object value = Enum.Parse(type, valueString);
            String name = p[2];
            String description = (String.IsNullOrEmpty(p[3])) ? null : p[3];

            SoftwareVersionType parsedVersion = parseVersion(p[4]);
            // The limited choice list is not part of the line, so a parsed property offers every
            // member of the type.
            return new EnumProperty(value, name, description, parsedVersion);
        }
        protected override string doGetDisplayName(object o)
        {
            return ((Enum)o).GetDisplayName();
        }

        protected override void doUpdate(IProperty newProp)
        {
        }

        public override String ToString()
        {
            return value.GetType().AssemblyQualifiedName + "¦" + value + "¦" + name + "¦" + description + "¦" + version;
        }
    }
}
