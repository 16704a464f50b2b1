/*
 * Base class for settings profiles that group their property fields into named collections, store
 * them as encrypted files through ProfileSerializer, and track unsaved changes. The constructor
 * runs init, reads the software version from the subclass and may write a read-only default schema
 * file. initItems rebuilds the collection dictionary by reflection over fields marked
 * CollectionProperty, and merges nested profiles marked SubSchemaProperty into the same groups.
 * Each collection's change event sets Changed, clears AskedToSave and is passed on through
 * ValueChanged. load, reload, save, saveAs, remove and copy all work on the path kept in
 * fileDestination, which loading, copying and default-schema creation fill in.
 */
using System;
using System.Collections.Generic;
using System.Collections;
using System.Reflection;
using System.Linq;
using PropertiesManagerNS.Serialization;
using System.Text;
using System.IO;
using EnvironmentVariables;
using CustomDataStructures;

namespace PropertiesManagerNS
{
    /// <summary>
    /// Properties collection with multiple property collection containers
    /// </summary>
    public abstract class AbstractPropertiesProfile : IEnumerable, IDisposable
    {
        /// <summary>
        /// Set by every collection change and cleared by a successful save or saveAs.
        /// </summary>
        private bool _changed = false;
        /// <summary>
        /// Keyed by grouping key. initItems empties and refills it, so it reflects the fields only
        /// after initItems has run.
        /// </summary>
        protected Dictionary<String, PropertiesCollection> properties = new Dictionary<String, PropertiesCollection>();
        /// <summary>
        /// initItems puts this field in the "Admin" collection, and it is serialized with the
        /// profile. Its value is handed to each new collection and decides whether remove and save
        /// may write.
        /// </summary>
        [CollectionProperty("Admin")]
        protected BoolProperty editable = new BoolProperty(true, "Editable");
        /// <summary>
        /// Reset to false on each collection change, so a caller that asked about saving asks again
        /// after the next edit.
        /// </summary>
        private bool _asked = false;

        /// <summary>
        /// Set from getSoftwareVersion in the constructor; makeEditable and createDefaultSchema
        /// switch it to Advanced only for a moment and restore it.
        /// </summary>
        private SoftwareVersionType softwareVersion;
        /// <summary>
        /// Null until the profile is loaded or a default schema is written; paths stored here use
        /// forward slashes.
        /// </summary>
        private string fileDestination = null;
        
        /// <summary>
        /// Creates the collection on first use of a key, with the current version, the given
        /// display name and the editable flag, and subscribes to its change event. Later calls with
        /// the same key return the existing collection and ignore the new display name.
        /// </summary>
        private PropertiesCollection getCollection(string collectionKey, string displayName)
        {
            if (!properties.ContainsKey(collectionKey))
            {
                PropertiesCollection c = new PropertiesCollection(softwareVersion, displayName, collectionKey, editable.get());
                c.ValueChanged += c_CollectionChanged;
                properties.Add(collectionKey, c); 
            }
            return properties[collectionKey];
        }

        /// <summary>
        /// abstract action, that may be defined by the user of this interface to synchronize 
        /// foreign properties, that are only called, when accessed (for example for a external file)
        /// </summary>
        public virtual void synchronize()
        {
        }
        /// <summary>
        /// calls dispose for all underlying PropertiesCollections
        /// </summary>
        public virtual void Dispose()
        {
            // Each collection is disposed before the dictionary is emptied, so no controls stay
            // attached to removed collections.
            foreach (PropertiesCollection pc in properties.Values)
                pc.dispose();
            properties.Clear();
        }
        /// <summary>
        /// Yields the dictionary entries as boxed KeyValuePair&lt;string, PropertiesCollection&gt;
        /// items, not the collections alone.
        /// </summary>
        public IEnumerator GetEnumerator()
        {
            foreach (KeyValuePair<string,PropertiesCollection> c in properties)
                yield return c;
        }
        /// <summary>
        /// init runs before getSoftwareVersion, so init overrides see softwareVersion at its
        /// default. createDefaultSchema comes last because it saves the profile and needs the real
        /// version.
        /// </summary>
        public AbstractPropertiesProfile()
        {
            init();
            softwareVersion = getSoftwareVersion();
            createDefaultSchema();
        }
        internal void initItems()
        {
            
            // synchronize runs first so that values it changes are picked up when the collections
            // are rebuilt below.
            synchronize();
            foreach (PropertiesCollection pc in properties.Values)
                pc.dispose();
            properties.Clear(); //synchronization might change the values, so old controls should be reset to update it correctly
            // Fields are sorted by name so groups and property order stay the same between runs.
            // GetFields on the subclass returns protected base fields such as editable, but not
            // private fields declared in base classes.
            FieldInfo[] attributes = GetType().GetFields(BindingFlags.NonPublic|BindingFlags.Instance|BindingFlags.Public).OrderBy(x => x.Name).ToArray();
            foreach (FieldInfo f in attributes)
            {
                // A nested profile is initialized recursively, and each of its properties is added
                // to this profile's collection with the same grouping key, so nested and own
                // properties share groups.
                if (f.IsDefined(typeof(SubSchemaProperty), true))
                {  
                    object value = f.GetValue(this);
                    if (value is AbstractPropertiesProfile)
                    {
                        ((AbstractPropertiesProfile)value).initItems();
                        foreach (KeyValuePair<string,PropertiesCollection> e in ((AbstractPropertiesProfile)value).properties)
                        {
                            foreach(IProperty prop in e.Value)
                            {
                                getCollection(e.Value.getGroupingKey(), e.Value.getDisplayName()).addProperty(prop);
                            }
                        }
                    } 
                }
                else if (f.IsDefined(typeof(CollectionProperty), true))
                {
                    // Only the first CollectionProperty attribute on the field decides the group.
                    CollectionProperty attr = (CollectionProperty)f.GetCustomAttributes(typeof(CollectionProperty), true)[0];
                    
                    object value = f.GetValue(this);
                    // Fields carrying the attribute whose value is null or not an IProperty are
                    // skipped.
                    if (value is IProperty)
                    {
                        getCollection(attr.getGroupingKey(), attr.getCollectionName()).addProperty((IProperty)value);
                    }
                }
            }
        }
        /// <summary>
        /// called upon initialization of this profile - to initialize values after creation
        /// </summary>
        protected virtual void init()
        {}
        /// <summary>
        /// Subclasses can return true to hide a collection; the base hides none.
        /// </summary>
        public virtual bool excludePropertiesCollectionFromUI(PropertiesCollection collection)
        {
            return false;
        }
        public bool Changed
        {
            get
            {
                return _changed;
            }
        }
        public bool AskedToSave
        {
            get
            {
                return _asked;
            }
            set
            {
                _asked = value;
            }
        }

        /// <summary>
        /// Raised from c_CollectionChanged with the collection's event args, but with this profile
        /// as sender.
        /// </summary>
        public event ValueChangedEventHandler ValueChanged;

        internal static void initItems(AbstractPropertiesProfile profile)
        {
        }
        
        /// <summary>
        /// Backslashes become forward slashes, so getSchemaName can cut the file name at the last
        /// "/"; for example "C:\s\My.prop" is stored as "C:/s/My.prop". Returns null when the file
        /// is missing or cannot be read.
        /// </summary>
        public static AbstractPropertiesProfile load(string src)
        {
            src = src.Replace("\\", "/");
            AbstractPropertiesProfile profile = ProfileSerializer.deserializeProfile(src);
            if (profile != null)
            {
                profile.fileDestination = src;
            }
            return profile;
        }

        /// <summary>
        /// Returns a new instance read from the same file, and the caller must switch to it; this
        /// object is not changed. Returns this when there is no file or reading fails.
        /// </summary>
        public virtual AbstractPropertiesProfile reload()
        {
            if (fileDestination != null && File.Exists(fileDestination))
            {
                AbstractPropertiesProfile profile = ProfileSerializer.deserializeProfile(fileDestination);
                if (profile != null)
                {
                    profile.fileDestination = fileDestination;
                    return profile;
                }
            }
            return this;
        }

        /// <summary>
        /// Loads the file first, so the editable flag stored in the file decides whether it is
        /// deleted.
        /// </summary>
        public static void remove(string src)
        {
            if (File.Exists(src))
            {
                AbstractPropertiesProfile profile = load(src);
                if (profile != null)
                    profile.remove();
            }
        }
        /// <summary>
        /// Returns false and deletes nothing when the profile is read-only or has no file.
        /// </summary>
        public bool remove()
        {
            if (editable.get() && fileDestination != null)
            {
                File.Delete(fileDestination);
                return true;
            }
            return false;
        }
        
        /// <summary>
        /// Does not change fileDestination, so a later save still writes to the loaded or default
        /// path and not to dest.
        /// </summary>
        public void saveAs(string dest)
        {
            // The editable flag is switched with tmpSet only around the write, below Advanced,
            // and then put back, also when the write fails. Errors are only written to the
            // console; a failed write leaves Changed set.
            bool edit = editable.get();
            try
            {
                dest = dest.Replace("\\", "/");
                if (softwareVersion != SoftwareVersionType.Advanced)
                {
                    editable.tmpSet(true);
                }
                ProfileSerializer.serializeProfile(this, dest);
                _changed = false;
            }
            catch (Exception e)
            {
                Console.WriteLine(e);
                Console.WriteLine(e.StackTrace);
            }
            finally
            {
                editable.tmpSet(edit);
            }
        }
        /// <summary>
        /// Switches softwareVersion to Advanced only for the editable.set(true) call and then
        /// restores it.
        /// </summary>
        public void makeEditable()
        {
            SoftwareVersionType softVersion = softwareVersion;
            softwareVersion = SoftwareVersionType.Advanced;
            editable.set(true);
            softwareVersion = softVersion;
        }
        public bool isEditable()
        {
            return editable.get();
        }
        /// <summary>
        /// Writes to the loaded file if there is one, else to defaultDestination().
        /// </summary>
        public void save()
        {
            try
            {
                // A read-only profile is written only under Advanced. Otherwise the call does
                // nothing. Without a loaded file it writes to defaultDestination. A failed write
                // is printed and leaves Changed set.
                if(editable.get() || softwareVersion == SoftwareVersionType.Advanced)
                { 
                    string schemaDest = fileDestination != null ? fileDestination : defaultDestination();
                    ProfileSerializer.serializeProfile(this, schemaDest);
                    _changed = false;
                }
            }
            catch (Exception e)
            {
                Console.WriteLine(e);
                Console.WriteLine(e.StackTrace);
            }
        }
        /// <summary>
        /// create default schema, if profile is single-instance, editable profiles won't be created automatically but have to be saved manually
        /// </summary>
        protected void createDefaultSchema()
        {
            // defaultDestination also creates the schemas directory and deletes an old
            // default.prop there.
            string schemaDest = defaultDestination();
            // Runs only for profiles with user schemas and only while no factory schema file
            // exists yet.
            if (allowUserSchemas() && !File.Exists(schemaDest))
            {
                SoftwareVersionType oldVersion = softwareVersion;
                softwareVersion = SoftwareVersionType.Advanced;
                // Stored before writing, so the new profile finds its file later without loading
                // it.
                fileDestination = schemaDest; //so that next time we can find the profile faster
                // Because softwareVersion is Advanced here, saveAs skips its tmpSet(true), so the
                // file is written with editable false and the profile also stays read-only in
                // memory.
                editable.set(false);
                saveAs(schemaDest);
                softwareVersion = oldVersion;
            }
        }
        protected abstract SoftwareVersionType getSoftwareVersion();
        protected abstract String doGetSchemasDir();
        /// <summary>
        /// Creates the directory when the subclass returns a non-null path; null is returned
        /// unchanged.
        /// </summary>
        public String getSchemasDir()
        {
            string schemas = doGetSchemasDir();
            if (schemas != null)
            {
                if (!Directory.Exists(schemas))
                {
                    Directory.CreateDirectory(schemas);
                }
            }
            return schemas;
        }
        /// <summary>
        /// Calls initItems first, which runs synchronize and rebuilds all collections. Collections
        /// with no visible sub-nodes are left out of the tree, and the root line carries the schema
        /// name.
        /// </summary>
        public string makeProfileString()
        {
            StringBuilder s = new StringBuilder();
            initItems();
            AsciiPrintTree propertiesHierarchy = new AsciiPrintTree("Settings Used: " + getSchemaName());
            foreach(KeyValuePair<string, PropertiesCollection> e in properties)
            {
                AsciiPrintTree subNode = new AsciiPrintTree(e.Value.getDisplayName());
                List<AsciiPrintTree> subNodes = e.Value.buildVisibleSubNodes();
                if (subNodes != null && subNodes.Count > 0)
                {
                    subNode.Nodes.AddRange(subNodes);
                    propertiesHierarchy.Nodes.Add(subNode);
                }
            }
            return propertiesHierarchy.Print(true);
        }
        public virtual void OnFinishedLoading()
        {

        }
        /// <summary>
        /// Each call deletes schemasDir/default.prop if present and always returns the fixed
        /// factory-settings file name in schemasDir.
        /// </summary>
        public virtual string defaultDestination()
        {
            string schemasDir = doGetSchemasDir();
            if (!Directory.Exists(schemasDir))
            {
                Directory.CreateDirectory(schemasDir);
            }
            if (File.Exists(schemasDir + "/default.prop"))
            {
                File.Delete(schemasDir + "/default.prop");
            }
            return schemasDir + "/TELVOTRO Factory Settings.prop";
        }
        /// <summary>
        /// Cuts the path after the last "/" and drops the last 5 characters, the ".prop" extension:
        /// "C:/s/My.prop" gives "My.prop", then "My". Without user schemas or without a file, the
        /// fixed factory name is returned.
        /// </summary>
        public string getSchemaName()
        {
            if (allowUserSchemas() && fileDestination != null)
            {
                string sname = fileDestination.Substring(fileDestination.LastIndexOf("/") + 1);
                sname = sname.Substring(0, sname.Length - 5);
                return sname;
            }
            return "TELVOTRO Factory Settings";
        }
        public abstract string getName();
        public abstract bool allowUserSchemas();

        /// <summary>
        /// For profiles without user schemas, every change is written to disk at once by save,
        /// before Changed and AskedToSave are updated.
        /// </summary>
        private void c_CollectionChanged(object sender, ValueChangedEventArgs e)
        {
            //if allowUserSchemas - must be editable
            //if other - must be saved
            if (!allowUserSchemas())
                save();
            _changed = true;
            _asked = false;
            if(ValueChanged!=null)
                ValueChanged(this, e);
        }
        /// <summary>
        /// Names come in the same order as the profiles from getValidSchemaList.
        /// </summary>
        public static string[] getValidSchemaNamesList(string path, Type profileType)
        {
            AbstractPropertiesProfile[] profiles = getValidSchemaList(path, profileType);
            string[] values = new string[profiles.Length];
            for (int i = 0; i < profiles.Length; i++)
                values[i] = profiles[i].getSchemaName();
            return values;
        }

        /// <summary>
        /// Reads each file directly in path, not subdirectories, after waiting for it with a limit
        /// of 5. Files that throw, fail to load or whose type is not exactly profileType are
        /// skipped; subclasses of profileType are skipped too.
        /// </summary>
        public static AbstractPropertiesProfile[] getValidSchemaList(string path, Type profileType)
        {
            List<AbstractPropertiesProfile> values = new List<AbstractPropertiesProfile>();
            string[] schemaFiles = Directory.GetFiles(path);
            for (int i = 0; i < schemaFiles.Length; i++)
            {
                schemaFiles[i] = schemaFiles[i].Replace("\\", "/");
                try
                {
                    if (global::EnvironmentVariables.FileUtil.waitForFileToGetAvailable(schemaFiles[i], 5))
                    {
                        AbstractPropertiesProfile p = AbstractPropertiesProfile.load(schemaFiles[i]);
                        if (p != null)
                        {
                            if (p.GetType().Equals(profileType))
                                values.Add(p);
                        }
                    }
                }
                catch { }
            }
            return values.ToArray();
        }


        /// <summary>
        /// Deep copy by a round trip through a temp file. The copy keeps this profile's
        /// fileDestination, so saving the copy overwrites the same file, and this profile keeps
        /// its Changed flag. Returns this if any step throws.
        /// </summary>
        public AbstractPropertiesProfile copy()
        {
            try
            {
                String tempDest = Path.GetTempPath().Replace("\\", "/");
                // The same temp file name is used by every copy call and is deleted after loading.
                tempDest += "tmp_settings_schema"; //delete afterwards
                bool changed = _changed;
                // saveAs clears _changed, so the value is saved before the call and restored after
                // it.
                saveAs(tempDest);
                _changed = changed;
                // Loading builds a new instance through its constructor, so init and
                // createDefaultSchema run again for the copy.
                AbstractPropertiesProfile copy = load(tempDest);
                File.Delete(tempDest);
                copy.fileDestination = fileDestination;
                return copy;
            }
            catch {}
            return this;
        }
    }
}
