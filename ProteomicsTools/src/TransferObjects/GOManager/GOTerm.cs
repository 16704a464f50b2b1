/*
 * A node in a graph of terms, linked to other terms through typed Relation edges. It holds an id,
 * a name, a namespace, a definition and an obsolete flag, plus lists of secondary ids, synonyms,
 * subsets, cross-references and other attributes. Edges are added one at a time, and an add method
 * does not add the reverse edge on the other term. The typed getters filter the parent or child
 * list by relation type string, and the neighbour count walks "is_a" edges breadth first to a
 * given depth.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace ProteomicsTools.TransferObjects.GOManager
{
    public class GOTerm
    {
        public string Name { get; set; }
        public GONamespace NameSpace { get; set; }
        public Definition Def { get; set; }
        public bool IsObsolete { get; set; }
        public Dictionary<string, List<string>> OtherAttributes { get { return otherAttributes; } }
        /// <summary>
        /// Returns the live list, so a caller that edits it changes this term's edges; the other
        /// list getters below do the same.
        /// </summary>
        public List<Relation> Children { get { return children; } }

        public void addParent(Relation rel)
        {
            parents.Add(rel);
        }

        public void addChild(Relation rel)
        {
            children.Add(rel);
        }

        public void addSecondaryId(string id)
        {
            secondaryIds.Add(id);
        }

        public void addSynonym(Synonym synonym)
        {
            synonyms.Add(synonym);
        }

        public void addSubset(string subset)
        {
            subsets.Add(subset);
        }

        /// <summary>
        /// Matches the relation type by exact, case-sensitive string. Each call builds a new list,
        /// which is empty for an unknown type.
        /// </summary>
        public List<Relation> getParents(string relType)
        {
            return parents.Where(rel => rel.getRelationType() == relType).ToList();
        }

        public List<Relation> getChildren(string relType)
        {
            return children.Where(rel => rel.getRelationType() == relType).ToList();
        }

        public List<string> getSecondaryIds()
        {
            return secondaryIds;
        }

        public List<Synonym> getSynonyms()
        {
            return synonyms;
        }

        public List<string> getSubsets()
        {
            return subsets;
        }

        /// <summary>
        /// Returns the live dictionary, so callers fill it in place.
        /// </summary>
        public Dictionary<string, List<string>> DbxRefs {
            get { return dbxRefs; } 
            private set { dbxRefs = value; } }

        /// <summary>
        /// Sums ancestors and descendants counted separately, each without the term itself. For
        /// example, with k = 1, two "is_a" parents and three "is_a" children, the result is 2 + 3 =
        /// 5. With k = 0 the result is 0.
        /// </summary>
        public int countNeighboursUpToDistanceK_IsA(int k)
        {
            return countAncestorsUpToDistanceK_IsA(k, true) + countAncestorsUpToDistanceK_IsA(k, false) ;
        }


        /// <summary>
        /// Visited terms are kept in a HashSet with reference equality, since GOTerm does not
        /// override Equals. Terms reached at distance k are counted but not expanded.
        /// </summary>
        private int countAncestorsUpToDistanceK_IsA(int k, bool isParents)
        {
            Queue<Pair<GOTerm, int>> queue = new Queue<Pair<GOTerm, int>>();
            HashSet<GOTerm> visited = new HashSet<GOTerm>();
            queue.Enqueue(new Pair<GOTerm, int>(this, 0));
            while (queue.Count > 0)
            {
                Pair<GOTerm, int> pair = queue.Dequeue();
                // A term is marked visited when it is dequeued, not when it is queued. A term
                // reached by two paths may be queued twice but is still counted once.
                visited.Add(pair.First);
                if (pair == null || pair.Second >= k) continue;
                List<Relation> list = isParents ? pair.First.getParents_IsA() : pair.First.getChildren_IsA();

                foreach (Relation rel in list)
                {
                    GOTerm parent = rel.getTerm();
                    if (visited.Contains(parent)) continue;
                    queue.Enqueue(new Pair<GOTerm, int>(parent, pair.Second + 1));
                }
            }
            // Subtracts one for the starting term, which is always in the set.
            return visited.Count - 1;
        }


        public override string ToString()
        {
            // Lines for name and definition are left out when they are null; the namespace line is
            // always written.
            return "id: " + id + "\n" +
                    ((Name != null) ? "name: " + Name + "\n" : "") +
                    "namespace: " + NameSpace + "\n" +
                    ((Def != null) ? "Definition: " + Def.ToString() + "\n" : "");
        }

        public List<Relation> getParents_IsA()
        {
            // "is_a" edges are the only ones that countNeighboursUpToDistanceK_IsA follows.
            return getParents("is_a");
        }

        public List<Relation> getChildren_IsA()
        {
            return getChildren("is_a");
        }

        public List<Relation> getParents_PartOf()
        {
            return getParents("part_of");
        }

        public List<Relation> getChildren_PartOf()
        {
            return getChildren("part_of");
        }

        public List<Relation> getParents_HasPart()
        {
            return getParents("has_part");
        }

        public List<Relation> getChildren_HasPart()
        {
            return getChildren("has_part");
        }

        public List<Relation> getParents_Regulates()
        {
            return getParents("regulates");
        }

        public List<Relation> getChildren_Regulates()
        {
            return getChildren("regulates");
        }

        public List<Relation> getParents_PositivelyRegulates()
        {
            return getParents("positively_regulates");
        }

        public List<Relation> getChildren_PositivelyRegulates()
        {
            return getChildren("positively_regulates");
        }

        public List<Relation> getParents_NegativelyRegulates()
        {
            return getParents("negatively_regulates");
        }

        public List<Relation> getChildren_NegativelyRegulates()
        {
            return getChildren("negatively_regulates");
        }

        /// <summary>
        /// Only the id is set here; every list and dictionary starts empty through its field
        /// initializer.
        /// </summary>
        public GOTerm(string id) {
            this.id = id;
        }

        public string Id {
            get { return id; }
        }

        /// <summary>
        /// Set only by the constructor, since Id has no setter.
        /// </summary>
        private string id;
        private List<string> secondaryIds = new List<string>();
        private List<Synonym> synonyms = new List<Synonym>();

        private List<Relation> parents = new List<Relation>();
        private List<Relation> children = new List<Relation>();

        private Dictionary<string, List<string>> dbxRefs = new Dictionary<string, List<string>>();
        private List<string> subsets = new List<string>();
        private Dictionary<String, List<String>> otherAttributes = new Dictionary<string, List<string>>();
    }
}
