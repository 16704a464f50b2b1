/*
 * Field attributes that mark members for grouping into named property collections.
 * SubSchemaProperty carries no data, while CollectionProperty records a collection name, a
 * grouping key and whether sub-collections are shown.
 */
using System;

namespace PropertiesManagerNS
{
    [AttributeUsage(AttributeTargets.Field)]
    public class SubSchemaProperty : Attribute
    {
        public SubSchemaProperty() { }
    }

    [AttributeUsage(AttributeTargets.Field)]
    public class CollectionProperty : Attribute
    {
        private string collectionName;
        private string groupingKey;

        private bool showSubCollections = true;
        public bool ShowSubCollections { get { return showSubCollections; } }

        public CollectionProperty(string collectionName, string groupingKey = null, bool showSubCollections = true)
        {
            this.collectionName = collectionName;
            this.showSubCollections = showSubCollections;
            // A null or empty grouping key falls back to the collection name, so
            // CollectionProperty("Display") groups under "Display".
            if (string.IsNullOrEmpty(groupingKey))
            {
                groupingKey = collectionName;
            }
            this.groupingKey = groupingKey;
        }

        public string getCollectionName()
        {
            return this.collectionName;
        }

        public string getGroupingKey()
        {
            return this.groupingKey;
        }
    }
}
