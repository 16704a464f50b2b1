/*
 * Generic base for typed settings: it holds one value plus a name, a description, a sort key and
 * the minimum SoftwareVersionType at which the setting shows. Writes go through set, which raises
 * ValueChanging so listeners can veto, then raises the internal and then the public ValueChanged
 * event. Subclasses supply their own line format through a static parse and ToString. update
 * merges metadata from a newly built property of the same type but keeps the stored value, and
 * hands any type-specific state to doUpdate.
 */
using System;
using System.Collections.Generic;
using EnvironmentVariables;


namespace PropertiesManagerNS
{
    public abstract class AProperty<T> : IProperty, IDisposable
    {
        protected T value;
        protected string name, description, sortingKey;
        /// <summary>
        /// Visibility threshold that isVisible compares against the caller's version; it defaults
        /// to AllVersions.
        /// </summary>
        protected SoftwareVersionType version = SoftwareVersionType.AllVersions;

        /// <summary>
        /// Optional map from an item's ToString text to the label that getDisplayName returns;
        /// while it is null, every item goes through doGetDisplayName.
        /// </summary>
        private Dictionary<string, string> displayNameOverride = null;

        public AProperty(T v, string name, string description = null, SoftwareVersionType version = SoftwareVersionType.AllVersions, string sortingKey = null)
        {
            this.value = v;
            this.name = name;
            this.description = description;
            this.sortingKey = sortingKey;
            this.version = version;
        }

        #region EventHandlers

        /// <summary>
        /// Raised ahead of ValueChanged on every change or veto. clearEventHandler drops only this
        /// event and leaves public subscribers attached.
        /// </summary>
        internal event PropertiesManagerNS.ValueChangedEventHandler ValueChangedInternal;

        public event PropertiesManagerNS.ValueChangedEventHandler ValueChanged;

        public event PropertiesManagerNS.ValueChangingEventHandler ValueChanging;

        /// <summary>
        /// Detaches every subscriber of all three events, so this property no longer holds any
        /// listener.
        /// </summary>
        public void Dispose()
        {
            ValueChanged = null;
            ValueChangedInternal = null;
            ValueChanging = null;
        }

        public virtual bool isVisible(SoftwareVersionType version)
        {
            // Compares enum members by their underlying values, so a property marked with a higher
            // version is hidden from callers asking with a lower one.
            return version >= this.version;
        }

        protected virtual void OnValueChanging(ValueChangingEventArgs e)
        {
            if (ValueChanging != null)
            {
                ValueChanging(this, e);
            }
        }

        public virtual bool hasSubCollection()
        {
            return false;
        }
        public virtual object getBaseObjectForSubPropertiesCollection()
        {
            return null;
        }

        protected virtual void OnValueChanged(ValueChangedEventArgs e)
        {
            if (ValueChangedInternal != null)
            {
                ValueChangedInternal(this, e);
            }
            if (ValueChanged != null)
            {
                ValueChanged(this, e);
            }
        }

        public virtual void clearEventHandler()
        {
            ValueChangedInternal = null;
        }

    #endregion

        public string getDescription()
        {
            return description;
        }

        public string getSortingKey()
        {
            // Without an explicit key, sorting falls back to the name with a leading underscore;
            // for example, the name "Speed" gives "_Speed".
            if (sortingKey != null)
                return sortingKey;
            else
                return "_" + name;
        }

        public T get()
        {
            return this.value;
        }

        public virtual bool set(T v)
        {
            // The args carry both the old and the proposed value, so ValueChanging handlers can
            // inspect them and set Cancel.
            ValueChangingEventArgs e = new ValueChangingEventArgs(this, this.value, v);

            this.OnValueChanging(e);
            // The static Equals lets a null current value be replaced too.
            if (!e.Cancel && !Equals(this.value, v))
            {
                this.value = v;
                OnValueChanged(new ValueChangedEventArgs(this, v));
            }
            else if (e.Cancel) OnValueChanged(new ValueChangedEventArgs(this, this.value, e.Cancel));

            // Returns false only on a veto. A veto still raises ValueChanged with the unchanged
            // value and Cancelled set. An equal value that is not vetoed raises no ValueChanged
            // and returns true.
            return !e.Cancel;
        }

        /// <summary>
        /// Stores a value without raising ValueChanging or ValueChanged, so no listener is told
        /// about it.
        /// </summary>
        internal void tmpSet(T v)
        {
            this.value = v;
        }

        public string getName()
        {
            return name;
        }

        public override string ToString()
        {
            return this.value.ToString();
        }

        public string getDisplayName(object o)
        {
            string str = o.ToString();
            string r = null;
            // The override table is keyed by the item's text, such as an enum member's name. A
            // missing entry falls through to the subclass's doGetDisplayName.
            if (displayNameOverride == null || !displayNameOverride.TryGetValue(str, out r))
            {
                r = doGetDisplayName(o);
            }
            return r;
        }
        protected virtual string doGetDisplayName(object o)
        {
            return o.ToString();
        }

        public void setDisplayNameOverride(Dictionary<string, string> names)
        {
            this.displayNameOverride = names;
        }

        protected static SoftwareVersionType parseVersion(string s)
        {
            SoftwareVersionType type = SoftwareVersionType.AllVersions;
            // Any string that Enum.TryParse rejects, including null, yields AllVersions.
            if (Enum.TryParse(s, out type)) return type;
            else return SoftwareVersionType.AllVersions;
        }

        public virtual void update(IProperty newProp)
        {
            // Only a property of exactly this generic type is merged, and anything else is
            // ignored. Name, description, sort key and version are copied, but the stored value is
            // not.
            if (newProp is AProperty<T>)
            {
                AProperty<T> p = newProp as AProperty<T>;
                this.name = p.name;
                this.description = p.description;
                this.sortingKey = p.sortingKey;
                this.version = p.version;
                doUpdate(newProp);
            }
        }
        protected abstract void doUpdate(IProperty newProp);
    }
}
