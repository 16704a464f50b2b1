using EnvironmentVariables;
using System;
using System.Collections.Generic;
using System.Linq;

namespace PropertiesManagerNS
{
    /// <summary>
    /// Property that holds one choice value plus many other possible choices as sub properties.
    /// The choice itself, one of those choices, might hold a sub collection of properties as well
    /// that can be accessed depending on the selection of the user or if the current value of the
    /// choice property is null, the full sub collection of every choice.
    /// </summary>
    public class ChoiceProperty : AProperty<object>
    {
        public event EventHandler choicesChanged;

        /// <summary>
        /// A list of all possible choices so far.
        /// </summary>
        protected List<object> choices = new List<object>();

        /// <summary>
        /// A non-null initial value always ends up in the list. It is added first unless the given
        /// choices already contain it, in which case the given order is kept. Example: v = A, choices
        /// = {A, B} gives [A, B]; v = A, choices = {B} gives [A, B]; choices = null gives [A]. A null
        /// value is no choice.
        /// </summary>
        public ChoiceProperty(object v, string name, string description = null, object[] choices = null, SoftwareVersionType version = SoftwareVersionType.DEFAULT_VERSION, String sortingKey = null) : base(v, name, description, version, sortingKey)
        {
            if (v != null && (choices == null || !choices.Contains(v)))
            {
                this.choices.Add(v);
            }
            if (choices != null)
            {
                this.choices.AddRange(choices);
            }
        }

        public override bool hasSubCollection()
        {
            // The sub properties are the property fields of the selected choice object, so any
            // non-null selection counts as owning a sub collection, even one with no such fields.
            return get() != null;
        }

        public override object getBaseObjectForSubPropertiesCollection()
        {
            return get();
        }

        /// <summary>
        /// Collects all possible choices.
        /// </summary>
        /// <returns>The set with all choices</returns>
        public List<object> getChoices()
        {
            return choices;
        }

        public override bool isVisible(SoftwareVersionType version)
        {
            // A choice property whose choice list is empty is reported as not visible, whatever
            // the base visibility says.
            var res = base.isVisible(version);
            if (!res || choices.Count <= 0)
            {
                res = false;
                //in case the choiceProperty has no choices that are meant to stay  or own  choice properties not visible also the choiceProperty will not be stored.
                //If a choiceProperty is not supossed to hold choices, this is not the right class to use.
                PropertiesCollection c = new PropertiesCollection(version, "", "", true);
                if (c != null)
                    foreach (var p in c)
                        res = res || p.isVisible(version);
            }
            return res;
        }

        /// <summary>
        /// Adds more possible choices.
        /// </summary>
        public virtual void updateChoices()
        {
            // The current value must be an object array whose elements become extra choices. Any
            // other value makes the cast throw, and null fails on Length. Elements already in the
            // list by Equals are skipped, and the event is raised even when nothing was added.
            var obj = (object[])value;
            if (choices == null)
                choices = new List<object>();
            for (int i = 0; i < obj.Length; i++)
            {
                if (!choices.Contains(obj[i]))
                    choices.Add(obj[i]);
            }
            OnChoicesChanged();
        }

        /// <summary>
        /// Eventhandler to forward the choices changed event.
        /// </summary>
        protected void OnChoicesChanged()
        {
            if (choicesChanged != null)
                choicesChanged(this, new EventArgs());
        }

        public override void clearEventHandler()
        {
            // Also drops every choicesChanged listener. PropertiesCollection calls this before
            // wiring the property to a new UI item.
            base.clearEventHandler();
            choicesChanged = null;
        }

        /// <summary>
        /// Parses the given string and creates an instance of ChoiceProperty.
        /// </summary>
        /// <param name="line">The string to parse</param>
        /// <returns></returns>
        internal static new ChoiceProperty parse(string line)
        {
            try
            {
                // Expected layout, as written by ToString: value block, then '¦'-separated name,
                // description and version, then CHOICES{...}. findStart returns the index of the
                // separator after the value block, so fields[0], fields[1] and fields[2] are name,
                // description and version.
                var start = findStart(line);
                var fieldsText = line.Substring(start + 1);
                var valueText = line.Substring(0, start + 1);
                var fields = fieldsText.Split('¦');
                var parsedVersion = parseVersion(fields[2]);
                var choices = compileChoicesString(line.Substring(line.LastIndexOf("CHOICES{")));
                // An empty description is read back as null, matching the null that ToString
                // writes as empty. ToString leaves the value out of the choice list, so the
                // constructor adds it back in front unless an equal object is already in the list.
                return new ChoiceProperty(Serialization.ProfileSerializer.deserialize(valueText), fields[0], String.IsNullOrEmpty(fields[1]) ? null : fields[1], choices.ToArray(), parsedVersion);
            }
            catch (Exception)
            {
                // Any malformed line yields null instead of an exception, so callers have to check
                // for it.
                return null;
            }
        }

        /// <summary>
        /// Compiles a list of choices from the given choices string.
        /// </summary>
        /// <param name="cString"></param>
        /// <returns></returns>
        internal static List<object> compileChoicesString(string cString)
        {
            cString = findChoices(cString);
            // Strips the outer braces: "{AB}" becomes "AB". Unbalanced braces give null.
            cString = cString?.Substring(1, cString.Length - 2);
            int i = 0;
            List<object> cset = new List<object>();
            if (cString == null)
                return cset;
            do
            {
                // continue in a do-while jumps to the condition, so a null part still ends the
                // loop once i reaches the last character or goes negative.
                var next = Serialization.ProfileSerializer.findNextPart(cString, ref i);
                if (next == null)
                    continue;
                var o = Serialization.ProfileSerializer.deserialize(next);
                if (o != null)
                    cset.Add(o);
            } while (i < cString.Length - 1 && i >= 0);
            return cset;
        }

        /// <summary>
        /// Finds a part that represents a choice string.
        /// </summary>
        /// <param name="cString"></param>
        /// <returns></returns>
        internal static string findChoices(string cString)
        {
            // depth starts at 1 because scanning begins just after the first '{'. Returns that
            // brace through its matching '}'. Example: "CHOICES{a{b}}" has '{' at 7 and its match
            // at 12, giving Substring(7, 6) = "{a{b}}". Returns null when the braces never
            // balance.
            int depth = 1;
            var start = cString.IndexOf("{") + 1;
            for (var i = start; i < cString.Length; i++)
            {
                switch (cString[i])
                {
                    case '{':
                        depth++;
                        continue;
                    case '}':
                        depth--;
                        break;
                    default:
                        continue;
                }
                if (depth != 0)
                    continue;
                return cString.Substring(start - 1, i - (start - 2));
            }
            return null;
        }

        /// <summary>
        /// Finds the start of a serialized data string.
        /// </summary>
        /// <param name="code"></param>
        /// <returns></returns>
        internal static int findStart(string code)
        {
            // Returns the index just after the first '}' that brings the brace depth back to zero,
            // e.g. 6 for "{x{y}}¦n". Returns 0 when no such brace exists.
            int depth = 0, first = 0;
            var end = -1;
            for (var i = first; i < code.Length && end < 0; i++)
            {
                switch (code[i])
                {
                    case '{':
                        depth++;
                        break;
                    case '}':
                        depth--;
                        break;
                }
                if (code[i] == '}' && depth == 0)
                    end = i;
            }
            return end + 1;
        }

        public override string ToString()
        {
            var result = Serialization.ProfileSerializer.serialize(value) + "¦" + name + "¦" +
                         description + "¦" + version + "¦CHOICES{";
            foreach (object o in choices)
            {
                // != on object compares references, so only the very instance held as value is
                // left out; it is written once, in front.
                if (o != value)
                    result += Serialization.ProfileSerializer.serialize(o);
            }
            result += "}";
            return result;
        }

        protected override void doUpdate(IProperty newProp)
        {
            // Choices are matched by full type name, not by instance. Existing instances are kept
            // over new ones of the same type, so their sub property values survive.
            if (newProp is ChoiceProperty)
            {
                var c = (ChoiceProperty)newProp;
                var mergedChoices = c.choices;
                List<object> addAsNew = new List<object>();
                foreach (var o in mergedChoices)
                {
                    bool known = false;
                    foreach (var o2 in choices)
                    {
                        if (o.GetType().FullName.Equals(o2.GetType().FullName))
                        {
                            known = true;
                            break;
                        }
                    }
                    if (!known)
                        addAsNew.Add(o);
                }
                // Example: current [NONE, FILO], new [NONE, FIFO]. FIFO is appended, FILO is
                // removed, and a value of FILO becomes NONE.
                choices.AddRange(addAsNew);
                //Remove choices that are no longer there
                object defaultValue = null; List<object> removeChoices = new List<object>();
                foreach (var o in choices)
                {
                    bool gone = true;
                    foreach (var o2 in mergedChoices)
                    {
                        if (o2.GetType().FullName.Equals(o.GetType().FullName))
                        {
                            gone = false;
                            break;
                        }
                    }
                    if (gone)
                    {
                        removeChoices.Add(o);
                    }
                    else
                    {
                        // The first choice whose type still exists becomes the fallback for a
                        // removed value. It is null if none survive.
                        if (defaultValue == null)
                            defaultValue = o;
                    }
                }
                foreach (var rchoice in removeChoices)
                {
                    choices.Remove(rchoice);
                    if (value != null && value.GetType().FullName.Equals(rchoice.GetType().FullName))
                    {
                        value = defaultValue;
                    }
                }
            }
        }
    }
}
