/*
 * Base for one row of a properties panel: each subclass wraps a property and supplies its name,
 * current value, edit control and visibility, while this class holds the shared description,
 * sorting key, editable flag and software version. A panel registers itself through setView; after
 * that, subclasses call updateParent to ask it to refresh, and before setView that call does
 * nothing.
 */
using EnvironmentVariables;
using PropertiesManagerNS.GUIElements;
using System;
using System.Windows.Forms;
using Telerik.WinControls;


namespace PropertiesManagerNS.PropertyItems
{
    public abstract class AbstractPropertyItem : IDisposable
    {
        private PropertiesPanel parent;
        protected EnvironmentVariables.SoftwareVersionType SOFTWAREVERSION;
        protected bool editable = true;

        public abstract String getName();
        public abstract Control getControlElement();
        public abstract Object get();
        public abstract bool visible(EnvironmentVariables.SoftwareVersionType softwareVersion);

        private string sortingKey;

        private string description;

        public AbstractPropertyItem(string description, EnvironmentVariables.SoftwareVersionType softwareVersion, bool editable, string sortingKey)
        {
            this.description = description;
            this.editable = editable;
            this.sortingKey = sortingKey;
            SOFTWAREVERSION = softwareVersion;
        }

        public void setView(PropertiesPanel parent)
        {
            this.parent = parent;
        }

        /// <summary>
        /// The null check lets an item change its value before it is attached to any panel.
        /// </summary>
        protected void updateParent()
        {
            if (parent != null)
            {
                parent.triggerRefresh();
            }
        }




        public string getDescription()
        {
            return description;
        }

        public string getSortingKey()
        {
            return sortingKey;
        }

        /// <summary>
        /// Defaults to the visibility rule, so a shown item is also enabled unless a subclass
        /// overrides this.
        /// </summary>
        public virtual bool enabled(EnvironmentVariables.SoftwareVersionType softwareVersion)
        {
            return visible(softwareVersion);
        }

        public override string ToString()
        {
            return get().ToString();
        }

        public abstract void Dispose();
    }
}
