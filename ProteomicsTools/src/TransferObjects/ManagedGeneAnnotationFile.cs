using CachingFramework;
using EnvironmentVariables;
using ProteomicsTools.TransferObjects.Interfaces;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;

namespace ProteomicsTools.TransferObjects
{
    /// <summary>
    /// This class is an internalt representation to track and organize gene ontology data annotation files
    /// Access the file either make an instance of this class (if you wish to load this file as a local standalone component)
    /// or access this file using the ProteomicsProject internally.
    /// </summary>
    public class ManagedGeneAnnotationFile: IGeneAnnotationProvider
    {
        public static readonly string GENEANNOTATIONFILEEXTENSION = ".goannotation";
        public enum GeneAnnotationFileVersion
        {
                GOA_V1
        }

        #region ***** Loading Events ***** 
        /// <summary>
        /// returns the number of loaded annotation entries.
        /// </summary>
        public event EventHandler<Tuple<int, int>> DataEntriesLoading;

        /// <summary>
        /// informs that the loading of annotations have been finished.
        /// </summary>
        public event EventHandler FinishedLoading;
        #endregion ***** Loading Events *****

        #region ***** Init *****
        /// <summary>
        /// the filetype version for this file type.
        /// the save method will always save with the newest filetype version.
        /// </summary>
        private ManagedGeneAnnotationFile.GeneAnnotationFileVersion version = GeneAnnotationFileVersion.GOA_V1;

        /// <summary>
        /// contains all unique annotations of this file.
        /// Reason is that each Gene (protein) has multiple annotations which are often recurring
        /// so we store only unique annotations and leave for each gene only references to that respec
        /// tive unique annotation.
        /// </summary>
        private Dictionary<uint, string> annotationRepository = new Dictionary<uint, string>();
        /// <summary>
        /// contains the listing of ids in to the go term repository.
        /// </summary>
        private Dictionary<uint, string> goIDRepository = new Dictionary<uint, string>();

        /// <summary>
        /// Contains all annotation entries which are structured in Dictionaries corresponding to the mapping of Protein ID's to annotation entries.
        /// </summary>
        private Dictionary<string,List<GeneAnnotationEntry>> allEntries = null;

        /// <summary>
        /// the name of this GeneAnnotationFile.
        /// </summary>
        private string name = "";

        /// <summary>
        /// the original file name / path from where this file has been imported.
        /// </summary>
        private string originalFileName = "";

        /// <summary>
        /// contains the expanded file path of the containing in the file system. used for saving and loading data.
        /// </summary>
        private string filePath = null;

        /// <summary>
        /// a summary name of the organism.
        /// </summary>
        private string organism = "";

        /// <summary>
        /// a desription of this annotation file.
        /// </summary>
        private string description = "";

        /// <summary>
        /// the creation date of this file.
        /// </summary>
        private DateTime? /*nullable*/dateCreated = null;

        /// <summary>
        /// the change date of this file.
        /// If a new Entry is added, the DateModified of this file is set to the time of the addition.
        /// </summary>
        private DateTime? /*nullable*/dateChanged = null;

        /// <summary>
        /// the number of total entries.
        /// </summary>
        private int nrOfEntries = 0;

        /// <summary>
        /// indicates at which stream offset the entrie blocks start (after the header is written).
        /// </summary>
        private long entriesOffset = 0;

        /// <summary>
        /// lock object
        /// </summary>
        private object ENTRIESLOCK = new object();

        /// <summary>
        /// indicates whether the loading of the elements has been cancelled.
        /// </summary>
        private bool loadingCanceled = false;

        /// <summary>
        /// Used only by the loaders and importers, which set the header fields themselves.
        /// </summary>
        private ManagedGeneAnnotationFile()
        {
        }

        /// <summary>
        /// loads the annotation file from the given path.
        /// </summary>
        /// <param name="path">the path of the annotation file.</param>
        /// <param name="loadOnlyHeader">indicates whether to only load the header and not the annotation entries.</param>
        public ManagedGeneAnnotationFile(string path, bool loadOnlyHeader = true)
        {
            // Header loading needs the file path, which is stored only after loadFromStream
            // succeeds; GetAllEntries uses it later to read entries on demand.
            Stream stream = new FileStream(path, FileMode.Open, FileAccess.Read, FileShare.Read);
            try
            {
                loadFromStream(stream, loadOnlyHeader, this);
                // Forward slashes become backslashes, so the stored path is in Windows form.
                filePath = path.Replace("/", "\\");
            }
            finally
            {
                stream.Close();
            }
        }
        #endregion ***** Init ***** 

        public override bool Equals(object obj)
        {
            if (obj is ManagedGeneAnnotationFile)
            {
                ManagedGeneAnnotationFile other = (ManagedGeneAnnotationFile)obj;
                // Two files are equal when they came from the same source and hold the same
                // protein keys; this may load both entry sets from disk. GetHashCode is not
                // overridden to match.
                if (originalFileName.Equals(other.originalFileName))
                {
                    var keys = new HashSet<string>(GetAllEntries().Keys);
                    var otherKeys = new HashSet<string>(other.GetAllEntries().Keys);
                    return keys.SetEquals(otherKeys);
                }
            }
            return false;
        }

        #region ***** Read Only Properties ***** 
        /// <summary>
        /// returns this file as an array of annotation files.
        /// </summary>
        public ManagedGeneAnnotationFile[] AnnotationFiles
        {
            get
            {
                return new ManagedGeneAnnotationFile[] { this };
            }
        }

        /// <summary>
        /// The Name of this GeneAnnotationFile.
        /// </summary>
        public string Name
        {
            get
            {
                return name;
            }
            set
            {
                this.name = value;
            }
        }

        /// <summary>
        /// the original file name / path from where this file has been imported.
        /// </summary>
        public string OriginalFileName
        {
            get
            {
                return originalFileName;
            }
        }

        /// <summary>
        /// Returns the total number of annotation Entries.
        /// </summary>
        public int NrOfEntries
        {
            get
            {
                return nrOfEntries;
            }
        }

        /// <summary>
        /// Indicates the scientific orgranism name.
        /// </summary>
        public string Organism
        {
            get
            {
                return organism;
            }
            set
            {
                organism = value;
            }
        }

        /// <summary>
        /// A description which can be supplied by the user.
        /// </summary>
        public string Description
        {
            get
            {
                return description;
            }
            set
            {
                description = value;
            }
        }

        /// <summary>
        /// The creation date.
        /// </summary>
        public DateTime? /*nullable*/DateCreated
        {
            get
            {
                return dateCreated;
            }
        }

        /// <summary>
        /// The modified date.
        /// </summary>
        public DateTime? /*nullable*/DateModified
        {
            get
            {
                return dateChanged;
            }
        }

        /// <summary>
        /// the entries.
        /// </summary>
        public Dictionary<string,List<GeneAnnotationEntry>> Entries
        {
            get
            {
                return GetAllEntries();
            }
        }

        /// <summary>
        /// Like ClearEntries, a file with no path keeps its entries, since there is nothing to
        /// reload them from.
        /// </summary>
        public void FlushEntries()
        {
            if (filePath != null)
                this.allEntries = null;
        }

        public void LoadEntries()
        {
            // Loads from disk only when no entries are cached yet.
            if (allEntries == null)
                allEntries = GetAllEntries();
        }

        /// <summary>
        /// returns all annotation Entries of this file.
        /// </summary>
        public Dictionary<string, List<GeneAnnotationEntry>> GetAllEntries()
        {
            //since we also expose allEntries via the most frequently use method getAnnotation()
            //we must at that point make sure that if the allEntries is not already loaded, we load them now
            //before we return it.
            var ae = allEntries;
            // Lazy load: the first caller reads all entries from filePath under the lock. Any read
            // error is swallowed and leaves allEntries null, so callers get null back.
            if (ae == null)
            {
                // A thread that waited here takes the entries the first one loaded.
                lock (ENTRIESLOCK)
                {
                    Stream stream = null;
                    try
                    {
                        if (allEntries == null)
                        {
                            stream = new FileStream(filePath, FileMode.Open, FileAccess.Read, FileShare.Read);
                            loadEntriesFromStream(stream);
                        }
                    }
                    catch { }
                    finally
                    {
                        if (stream != null)
                            stream.Close();
                    }
                    ae = allEntries;
                }
            }

            return ae;
        }

        /// <summary>
        /// returns all entries in a flat list representation.
        /// </summary>
        /// <returns></returns>
        public List<GeneAnnotationEntry> getAllEntriesAsList()
        {
            List<GeneAnnotationEntry> all = new List<GeneAnnotationEntry>();
            var entries = Entries;
            // Entries that could not be loaded give an empty list.
            if (entries != null)
                foreach (var x in entries)
                    all.AddRange(x.Value);
            return all;
        }
        #endregion ***** Read Only Properties *****

        #region ***** User Methods ***** 
        /// <summary>
        /// returns the annotations of a protein as a concatenated string using the provided GeneAnnotationProvider.
        /// </summary>
        /// <param name="proteinGroupKey"></param>
        /// <param name="nameSpace"></param>
        /// <param name="provider"></param>
        /// <returns></returns>
        public static string getConcatinatedAnnotationString(string proteinGroupKey, GONamespace nameSpace, IGeneAnnotationProvider provider)
        {
            //the protein group key is split by pipes, semicolons and commas into the protein IDs.
            StringBuilder concatenation = new StringBuilder();
            HashSet<GONamespace> filter = new HashSet<GONamespace>();
            filter.Add(nameSpace);
            // Keys nest as "|" for group sets, ";" for groups and "," for protein IDs; the output
            // keeps the same separators, so "A,B;C" gives "annA,annB;annC".
            var groupSets = proteinGroupKey.Split('|');
            for (int i = 0; i < groupSets.Length; i++)
            {
                var groups = groupSets[i].Split(';');
                for (int j = 0; j < groups.Length; j++)
                {
                    var protids = groups[j].Split(',');
                    for (int k = 0; k < protids.Length; k++)
                    {
                        //use the protein id.
                        var getAnnot = provider.getAnnotation(protids[k], filter);
                        // Duplicate annotation texts for one protein are listed once; the order
                        // follows the HashSet.
                        var distinctAnnotations = new HashSet<string>(getAnnot.Select(x => x.Annotation));

                        // A separator is written even when a protein has no annotations, which
                        // keeps the positions aligned with the input key.
                        if (i > 0 && j == 0 && k == 0)
                            concatenation.Append("|");
                        else if (j > 0 && k == 0)
                            concatenation.Append(";");
                        else if (k > 0)
                            concatenation.Append(",");

                        string seperator = "";
                        foreach (var da in distinctAnnotations)
                        {
                            concatenation.Append(seperator + da);
                            seperator = ",";
                        }
                    }
                }
            }

            return concatenation.ToString();
        }


        public List<IGeneAnnotation> getAnnotation(string proteinID, HashSet<GONamespace> filter = null)
        {
            List<IGeneAnnotation> ret = null;
            var entries = Entries;
            List<GeneAnnotationEntry> o = null;
            // An unknown protein ID, or entries that could not be loaded, give an empty list.
            if (entries != null && entries.TryGetValue(proteinID, out o))
            {
                if (filter != null)
                    ret = o.Where(x => filter.Contains(x.Namespace)).Cast<IGeneAnnotation>().ToList();
                else
                    ret = o.Cast<IGeneAnnotation>().ToList();
            }
            else
            {
                ret = new List<IGeneAnnotation>();
            }
            return ret;
        }

        public HashSet<string> getAllGOIDs(string proteinID)
        {
            var l = getAnnotation(proteinID);
            var vals = new HashSet<string>();
            foreach (var x in l)
            {
                if (!String.IsNullOrEmpty(x.OntologyID))
                    vals.Add(x.OntologyID);
            }

            return vals;
        }

        /// <summary>
        /// this will remove the entries collection for the annotations.
        /// only possible if there is a filePath link (not local).
        /// </summary>
        public void ClearEntries()
        {
            lock (ENTRIESLOCK)
            {
                // Files that exist only in memory, with no path, keep their entries, since there
                // is nothing to reload them from.
                if (filePath != null)
                {
                    allEntries = null;
                }
            }
        }

        /// <summary>
        /// saving to the original path is possible.
        /// </summary>
        public void save()
        {
            if (filePath != null)
                saveAs(filePath);
        }

        /// <summary>
        /// this method is used to save to a disk location using a stream.
        /// </summary>
        /// <param name="destination"></param>
        public void saveAs(string destination)
        {
            // save everything to an external source
            Stream stream = null;
            try
            {
                // Data is first written to "<destination>tmp" and moved over the target only after
                // it is complete, so a failed write leaves the old file intact.
                string tmpDest = destination + "tmp";
                stream = new FileStream(tmpDest, FileMode.Create, FileAccess.Write, FileShare.None);
                // Entries not loaded yet are read from the old filePath while writing, so it is
                // switched to the new destination only once the file is there. Errors are
                // swallowed, so a failed save is silent.
                saveToStream(stream);
                stream.Close();
                stream = null;
                if (File.Exists(destination))
                    File.Delete(destination);
                File.Move(tmpDest, destination);
                filePath = destination;
            }
            catch { }
            finally
            {
                if (stream != null)
                    stream.Close();
            }
        }
        #endregion ***** User Methods *****

        public void saveToStream(Stream stream)
        {
            // The file is always written with the newest version value.
            version = Util.getLastEnumEntry<GeneAnnotationFileVersion>();
            var mAllEntries = Entries;

            //write header
            stream.write(((int)version).toByte());
            byte[] arr;
            arr = name.toByte();
            stream.write(arr.Length.toByte());
            stream.write(arr);
            arr = originalFileName.toByte();
            stream.write(arr.Length.toByte());
            stream.write(arr);
            arr = organism.toByte();
            stream.write(arr.Length.toByte());
            stream.write(arr);
            arr = description.toByte();
            stream.write(arr.Length.toByte());
            stream.write(arr);
            // dateCreated and dateChanged must be set, or .Value throws; they are set on import
            // and on load.
            arr = BinaryConverter.objectToByte(dateCreated.Value);
            stream.write(arr.Length.toByte());
            stream.write(arr);
            arr = BinaryConverter.objectToByte(dateChanged.Value);
            stream.write(arr.Length.toByte());
            stream.write(arr);
            arr = BinaryConverter.objectToByte(this.annotationRepository);
            stream.write(arr.Length.toByte());
            stream.write(arr);
            arr = BinaryConverter.objectToByte(this.goIDRepository);
            stream.write(arr.Length.toByte());
            stream.write(arr);
            // The entry count covers every key, but keys with empty lists are skipped below, so
            // the reader would expect more blocks than exist. Importers never create empty lists.
            stream.write(mAllEntries.Count.toByte());

            // This position is where loadEntriesFromStream later seeks when reloading the entries.
            entriesOffset = stream.Position;
            //write Entries
            foreach (var entry in mAllEntries)
            {
                //write all Entries from all proteins
                if (entry.Value != null && entry.Value.Count > 0)
                {
                    arr = entry.Key.toByte();
                    stream.write(arr.Length.toByte());
                    stream.write(arr);
                    stream.write(entry.Value.Count.toByte());
                    foreach (var e in entry.Value)
                    {
                        stream.write(e.ToByte());
                    }
                }
            }
        }

        private void loadEntriesFromStream(Stream stream)
        {
            // entriesOffset comes from the header read, so the header must be loaded on this
            // instance first.
            stream.Position = entriesOffset;
            loadingCanceled = false;
            // Filled aside and published once complete, so no reader sees a partial dictionary.
            var entries = new Dictionary<string, List<GeneAnnotationEntry>>(nrOfEntries);
            // CancelLoading, called from another thread or from the progress event, stops the loop
            // and leaves allEntries null so no partial dictionary stays.
            for (int i = 0; i < nrOfEntries && !loadingCanceled; i++)
            {
                //read the protein key followed by the number of entries for that particular protein key or gene id.
                int keyLength = stream.readInt();
                var key = stream.readString(keyLength);
                int nrOfEntriesForThatKey = stream.readInt();

                List<GeneAnnotationEntry> entriesThatKey = new List<GeneAnnotationEntry>(nrOfEntriesForThatKey);
                for (int j = 0; j < nrOfEntriesForThatKey; j++)
                {
                    GeneAnnotationEntry geneAnnotationEntry = new GeneAnnotationEntry(stream, this);
                    // The accession is not stored per entry on disk; it is restored from the block
                    // key.
                    geneAnnotationEntry.setAccession(key);
                    entriesThatKey.Add(geneAnnotationEntry);
                }

                if (DataEntriesLoading != null)
                {
                    // The progress tuple is (zero-based index, total), so the last event shows
                    // (n-1, n).
                    DataEntriesLoading(this, new Tuple<int, int>(i, nrOfEntries));
                }

                entries[key] = entriesThatKey;
            }

            allEntries = loadingCanceled ? null : entries;

            if (FinishedLoading != null && !loadingCanceled)
                FinishedLoading(this, null);
        }

        /// <summary>
        /// this method cancels the current loading progress.
        /// </summary>
        public void CancelLoading()
        {
            loadingCanceled = true;
        }

        /// <summary>
        /// this method is used to load the GeneAnnotationManager from a stream.
        /// </summary>
        /// <param name="stream">the filestream of the container file.</param>
        /// <param name="onlyHeader">indicates whether to only load the header and not the heavy annotation entiries.</param>
        public static ManagedGeneAnnotationFile loadFromStream(
            Stream stream,
            bool onlyHeader,
            ManagedGeneAnnotationFile manager = null)
        {
            // A passed-in manager is filled in place; the constructor uses this to load into
            // itself.
            manager = manager == null ? new ManagedGeneAnnotationFile() : manager;
            //read version
            manager.version = (GeneAnnotationFileVersion)stream.readInt();
            //read name
            int length = stream.readInt();
            manager.name = stream.readString(length);
            //read originalfilename
            length = stream.readInt();
            manager.originalFileName = stream.readString(length);
            //read organism
            length = stream.readInt();
            manager.organism = stream.readString(length);
            //read description
            length = stream.readInt();
            manager.description = stream.readString(length);
            //read datecreted
            length = stream.readInt();
            manager.dateCreated = (DateTime)stream.readObject(length, typeof(DateTime));
            //read datechanted
            length = stream.readInt();
            manager.dateChanged = (DateTime)stream.readObject(length, typeof(DateTime));
            //read goannotationrepository
            length = stream.readInt();
            manager.annotationRepository = (Dictionary<uint, string>)stream.readObject(length, typeof(Dictionary<uint, string>));
            //read goid repository
            length = stream.readInt();
            manager.goIDRepository = (Dictionary<uint, string>)stream.readObject(length, typeof(Dictionary<uint, string>));
            //read number of entries
            manager.nrOfEntries = stream.readInt();

            manager.entriesOffset = stream.Position;
            if (!onlyHeader)
            {
                manager.loadEntriesFromStream(stream);
            }

            return manager;
        }

        /// <summary>
        /// loads the file header and all gene entries using a stream from the disk.
        /// </summary>
        /// <param name="path"></param>
        /// <returns></returns>
        public static ManagedGeneAnnotationFile load(string path, bool onlyHeader)
        {
            // The stream is closed also if loading throws.
            using (Stream stream = new FileStream(path, FileMode.Open, FileAccess.Read, FileShare.Read))
            {
                ManagedGeneAnnotationFile manager = loadFromStream(stream, onlyHeader);
                manager.filePath = path;
                return manager;
            }
        }

        public static ManagedGeneAnnotationFile CreateFromGAF(string path)
        {
            StreamReader sr = new StreamReader(path);
            string line = "";
            StringBuilder description = new StringBuilder();
            string seperator = "";
            // The leading "!" comment lines of a GAF file become the description. Every "!" in
            // those lines is removed, not only the first one.
            while ((line = sr.ReadLine()) != null && line.StartsWith("!"))
            {
                description.Append(line.Replace("!", seperator));
                seperator = Environment.NewLine;
            }
            sr.Close();

            ManagedGeneAnnotationFile man;
            using (sr = new StreamReader(path))
            {
                // GAF column indices: protein ID 1, namespace 8, evidence 6, GO ID 4, with no term
                // column, so every annotation becomes NEEDS_ONTOLOGY.
                man = CreateFromStreamReader(sr, '\t', 1, -1, 8, 6, 4, hasHeader: false, isGAF: true);
            }

            man.originalFileName = path;
            man.description = description.ToString();
                        
            man.dateCreated = DateTime.Now;
            man.dateChanged = DateTime.Now;

            return man;
        }

        public static ManagedGeneAnnotationFile CreateFromGeneric(string path, char seperator, int proteinIDColumn, int termColumn, int nameSpaceColumn, int evidenceColumn = -1, int goIDColumn = -1, bool hasHeader = true)
        {
            // Any ".gaf" path is handled by the GAF importer, and the column arguments are
            // ignored.
            if (path.ToLower().EndsWith(".gaf"))
                return CreateFromGAF(path);

            ManagedGeneAnnotationFile man;
            using (StreamReader sr = new StreamReader(path))
            {
                man = CreateFromStreamReader(sr, seperator, proteinIDColumn, termColumn, nameSpaceColumn, evidenceColumn, goIDColumn,
                    hasHeader: hasHeader);
            }

            man.originalFileName = path;
            man.name = EnvironmentVariables.FileUtil.getFileName(path, trimExtension: true);
            
            return man;
        }

        /// <summary>
        /// creates a ManagedGeneAnnotation file from a provided StreamReader.
        /// </summary>
        /// <param name="reader"></param>
        /// <param name="seperator"></param>
        /// <param name="proteinIDColumn"></param>
        /// <param name="termColumn"></param>
        /// <param name="nameSpaceColumn"></param>
        /// <param name="evidenceColumn"></param>
        /// <param name="goIDColumn"></param>
        /// <param name="hasHeader"></param>
        private static ManagedGeneAnnotationFile CreateFromStreamReader(StreamReader reader, char seperator, int proteinIDColumn, int termColumn, int nameSpaceColumn,
            int evidenceColumn = -1, int goIDColumn = -1, bool hasHeader = true, bool isGAF = false)
        {
            ManagedGeneAnnotationFile managedGeneAnnotationFile = new ManagedGeneAnnotationFile();
            managedGeneAnnotationFile.dateCreated = DateTime.Now;
            managedGeneAnnotationFile.dateChanged = DateTime.Now;
            managedGeneAnnotationFile.allEntries = new Dictionary<string, List<GeneAnnotationEntry>>();
            // The header line, if present, is read and thrown away.
            string line = hasHeader ? reader.ReadLine() : null;
            Dictionary<string, uint> reverseAnnotationRepository = new Dictionary<string, uint>();
            Dictionary<string, uint> reverseGOIDRepository = new Dictionary<string, uint>();
            while ((line = reader.ReadLine()) != null)
            {
                // In GAF mode comment lines are skipped. A missing column makes the indexing
                // throw, so every line must have enough fields.
                if ((isGAF && !line.StartsWith("!")) || !isGAF)
                {
                    var elements = line.ContextSplit(seperator);
                    string proteinkey = elements[proteinIDColumn];
                    // With neither a term column nor a GO-ID column, every entry shares the
                    // "Unknown" annotation text.
                    string annotation = "Unknown";
                    if (termColumn >= 0)
                    {
                        annotation = elements[termColumn];
                    }
                    else if (termColumn < 0 && goIDColumn >= 0)
                    {
                        annotation = GeneAnnotationEntry.NEEDS_ONTOLOGY;
                    }

                    uint annotationID = checkRepository(annotation, managedGeneAnnotationFile.annotationRepository, reverseAnnotationRepository);
                    GONamespace ns = GONamespace.Unknown;
                    if (nameSpaceColumn >= 0)
                    {
                        ns = parseNamespace(elements[nameSpaceColumn]);
                    }
                    GOEvidence evidence = GOEvidence.Unknown;
                    // Evidence codes are matched against the enum by name, ignoring case; anything
                    // unknown becomes Unknown.
                    if (evidenceColumn >= 0 && !Enum.TryParse(elements[evidenceColumn], true, out evidence))
                    {
                        evidence = GOEvidence.Unknown;
                    }
                    string goid = goIDColumn >= 0 ? elements[goIDColumn] : null;
                    uint? goIDID = null;
                    if (goid != null)
                    {
                        goIDID = checkRepository(goid, managedGeneAnnotationFile.goIDRepository, reverseGOIDRepository);
                    }

                    var entry = new GeneAnnotationEntry(annotationID, ns, evidence, goIDID, managedGeneAnnotationFile);
                    entry.setAccession(proteinkey);
                    List<GeneAnnotationEntry> entries = new List<GeneAnnotationEntry>();
                    // The starting list is overwritten by TryGetValue; a new list is stored only
                    // on a first sighting of the key.
                    if (!managedGeneAnnotationFile.allEntries.TryGetValue(proteinkey, out entries))
                    {
                        entries = new List<GeneAnnotationEntry>();
                        managedGeneAnnotationFile.allEntries[proteinkey] = entries;
                    }

                    entries.Add(entry);
                }
            }

            return managedGeneAnnotationFile;
        }

        /// <summary>
        /// Interns a string: ids are handed out densely from 0 in first-seen order. With
        /// "a","b","a" the ids are 0,1,0. The reverse map is only needed during import.
        /// </summary>
        private static uint checkRepository(string value, Dictionary<uint, string> repository, Dictionary<string, uint> reverseRepository)
        {
            uint retIndex = 0;
            if (!reverseRepository.TryGetValue(value, out retIndex))
            {
                retIndex = (uint)reverseRepository.Count;
                reverseRepository[value] = retIndex;
                repository[retIndex] = value;
            }
            return retIndex;
        }

        public static GONamespace parseNamespace(string ns)
        {
            ns = ns.ToLower();
            GONamespace pns = GONamespace.Unknown;
            // Enum names are tried first, ignoring case; otherwise only the first letter counts,
            // so any text starting with "c", "p" or "f" maps to a namespace. Empty text stays
            // Unknown.
            if (!Enum.TryParse(ns, true, out pns))
            {

                if (ns.StartsWith("c") || ns.Equals("cellular_component"))
                {
                    pns = GONamespace.Component;
                }
                else if (ns.StartsWith("p") || ns.Equals("biological_process"))
                {
                    pns = GONamespace.Process;
                }
                else if (ns.StartsWith("f") || ns.Equals("molecular_function"))
                {
                    pns = GONamespace.Function;
                }
            }

            return pns;
        }

        public void Flush()
        {
            ClearEntries();
        }

        /// <summary>
        /// the gene annotation entry
        /// </summary>
        public class GeneAnnotationEntry : ProteomicsTools.TransferObjects.Interfaces.IGeneAnnotation
        {
            private uint annotationKey;
            private byte annotationType;
            private byte evidenceType;
            public static readonly string NEEDS_ONTOLOGY = "Requires Ontology";

            //protein Identifier.
            private string proteinAccession;
            private ManagedGeneAnnotationFile parent;

            private uint idKey = 0;
            private bool hasGOID = false;

            /// <summary>
            /// A null idKey marks an entry with no GO ID. idKey stays 0 in that case but is ignored
            /// because hasGOID is false.
            /// </summary>
            internal GeneAnnotationEntry(uint annotationKey, GONamespace ns, GOEvidence evidence, uint? idKey, ManagedGeneAnnotationFile parent)
            {
                this.annotationKey = annotationKey;
                this.annotationType = (byte)ns;
                this.evidenceType = (byte)evidence;
                if (idKey != null)
                {
                    this.idKey = (uint)idKey;
                    hasGOID = true;
                }
                this.parent = parent;
            }

            #region IGeneAnnotation Members

            /// <summary>
            /// Returns the accession (identifier) of the gene (protein).
            /// </summary>
            public string Accession
            {
                get { return proteinAccession; }
            }

            internal void setAccession(string accession)
            {
                proteinAccession = accession;
            }


            /// <summary>
            /// some data providers deliver the annotations, but not the according gene ontology term.
            /// this is indicated by some invalid characters or as in the case of chromDB by the word: "Requires Ontology".
            /// </summary>
            /// <returns></returns>
            public bool NeedsGeneOntology()
            {
                return Annotation.Equals(NEEDS_ONTOLOGY);
            }

            /// <summary>
            /// Returns the gene ontology annotation of this annotation entry.
            /// </summary>
            public string Annotation
            {
                // The entry stores only a key; the text is looked up in the parent's repository,
                // so the parent must have its repository loaded.
                get { return parent.annotationRepository[annotationKey]; }
            }

            /// <summary>
            /// Indicates the namespace of the gene ontology annotation type.
            /// </summary>
            public ProteomicsTools.TransferObjects.GONamespace Namespace
            {
                get { return (ProteomicsTools.TransferObjects.GONamespace)annotationType; }
            }

            /// <summary>
            /// Indicates the type of evidence a certain annotation is supported.
            /// </summary>
            public GOEvidence Evidence
            {
                get { return (GOEvidence)evidenceType; }
            }

            /// <summary>
            /// indicates the GO identifier. if the param is null, then there is no stored gene ontology annotation
            /// for this protein.
            /// </summary>
            public string OntologyID
            {
                get
                {
                    if (hasGOID)
                        return parent.goIDRepository[idKey];
                    else
                        return null;
                }
            }

            /// <summary>
            /// Always returns null here.
            /// </summary>
            public ProteomicsTools.TransferObjects.GOManager.GOTerm getGOTerm()
            {
                return null;
            }

            #endregion


            /// <summary>
            /// Reads the record ToByte writes: uint key, namespace byte, evidence byte, bool flag,
            /// uint GO-ID key. The field order must stay the same in both.
            /// </summary>
            internal GeneAnnotationEntry(Stream stream, ManagedGeneAnnotationFile parent)
            {
                this.annotationKey = stream.readUInt();
                this.annotationType = stream.readByte();
                this.evidenceType = stream.readByte();
                this.hasGOID = stream.readBool();
                this.idKey = stream.readUInt();
                this.parent = parent;
            }

            internal byte[] ToByte()
            {
                MemoryStream ms = new MemoryStream();
                ms.write(annotationKey.toByte());
                ms.write(annotationType.toByte());
                ms.write(evidenceType.toByte());
                ms.write(hasGOID.toByte());
                ms.write(idKey.toByte());
                byte[] retVal = ms.ToArray();
                ms.Close();

                return retVal;
            }

        }
    }
}
