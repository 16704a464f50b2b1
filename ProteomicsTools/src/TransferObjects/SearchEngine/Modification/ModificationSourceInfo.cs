/*
 * Records how one external source names and describes a modification; Source and Key are fixed at
 * construction, while Name and Description can change.
 */
using System;

namespace ProteomicsTools.TransferObjects.SearchEngine.Modification
{
    [Serializable]
    public class ModificationSourceInfo
    {

        public ModificationSourceInfo(string sourceKey, string label, ModificationSource source, string description)
        {
            this.Key = sourceKey;
            this.Name = label;
            this.Source = source;
            this.Description = description;

        }
        public ModificationSource Source{get;private set;}
        public string Name { get; set; }
        public string Description { get; set; }

        [System.ComponentModel.Browsable(false)]
        public string Key { get; private set; }

    }
}
