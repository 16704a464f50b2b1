/*
 * Shows one properties profile as a tab: a tree of its property collections beside a
 * PropertiesPanel that edits whichever collection node is selected, with an optional schema panel
 * in front. The constructor lays out the split panels and calls rebuild. rebuild sorts the
 * profile's collections by grouping key, builds the tree from their backslash-separated display
 * names, prunes single-child levels and selects the first usable node. Picking another schema
 * disposes the current profile, swaps in the new one and rebuilds. Read-only mode covers every
 * collection whose grouping key is not in the override set, in both node colour and editor.
 */
using PropertiesManagerNS.PropertyItems;
using EnvironmentVariables;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using Telerik.WinControls.UI;
using Telerik.WinControls.UI.Docking;
using GuiTemplates;

namespace PropertiesManagerNS.GUIElements
{
    /// <summary>
    /// Owns the tree, the editor panel and the current profile; the profile is replaced, not
    /// copied, when the schema panel changes selection.
    /// </summary>
    public class PropertiesProfileTabPanel : NoInternalBordersPanel
    {
        public event SelectionChangedEventHandler SelectedSchemaChanged;
        public event System.EventHandler<PropertyCollectionNode> PropertyCollectionNodeAdded;
        public event System.EventHandler<PropertyCreatingEventArgs> PropertyItemCreating;

        /// <summary>
        /// Passed to the PropertiesPanel and to isEmpty, so which collections appear in the tree
        /// depends on this version.
        /// </summary>
        SoftwareVersionType softwareVersion = SoftwareVersionType.UNKNOWN;
        private SplitContainerTemplate splitContainer = new SplitContainerTemplate(Orientation.Vertical);
        private RadTreeView tree = new RadTreeView();
        private RadPanel propPanel = new RadPanel();
        private bool readonlyMode;
        private bool allowCreatingSchemas;
        private PropertiesSchemaPanel schemaPanel;
        /// <summary>
        /// Grouping keys that stay editable and black even when readonlyMode is true.
        /// </summary>
        private HashSet<string> readonlyOverrideExceptions;
        private AbstractPropertiesProfile profile;
        private PropertiesPanel propertiesPanel;

        /// <summary>
        /// Grouping keys whose collections are never added to the tree; empty unless the
        /// constructor receives a set.
        /// </summary>
        HashSet<string> exclusionList = new HashSet<string>();

        public PropertiesProfileTabPanel(AbstractPropertiesProfile profile, SoftwareVersionType softwareVersion, bool showSchemas, bool allowCreatingSchemas, bool readonlyMode, HashSet<string> readonlyOverrideExceptions = null,
            HashSet<string> exclusionList = null)
            : base()
        {
            this.readonlyMode = readonlyMode;
            if (exclusionList != null)
                this.exclusionList = exclusionList;
            // A null argument becomes an empty set, so the later Contains calls never meet null.
            this.readonlyOverrideExceptions = readonlyOverrideExceptions != null ? readonlyOverrideExceptions : new HashSet<string>();
            this.allowCreatingSchemas = allowCreatingSchemas;
            this.Text = profile.getName();
            this.softwareVersion = softwareVersion;
            this.profile = profile;
            this.propertiesPanel = new PropertiesPanel(softwareVersion);
            // Creation events from the inner panel are passed on through this tab's
            // PropertyItemCreating event.
            this.propertiesPanel.PropertyItemCreating += Panel_PropertyItemCreating;

            // panel border
            this.PanelElement.PanelBorder.Width = 1;
            this.PanelElement.PanelBorder.ForeColor = TemplateColors.BORDER_DARK;
            this.Dock = DockStyle.Fill;

            this.tree.SelectedNodeChanged += tree_AfterSelect;
            this.tree.SelectedNodeChanging += tree_BeforeSelect;
            this.tree.Dock = DockStyle.Fill;
            this.tree.TreeViewElement.BorderColor = TemplateColors.BORDER_DARK;

            this.propPanel.Dock = DockStyle.Fill;
            this.propPanel.Padding = new Padding(1, 0, 1, 5);
            this.propPanel.BackColor = Color.White;
            this.propPanel.PanelElement.PanelBorder.ForeColor = TemplateColors.BORDER_DARK;
            this.propPanel.Controls.Add(this.propertiesPanel);
            this.BackColor = Color.White;

            SplitPanel treePanel = new SplitPanel();
            treePanel.SizeInfo.SizeMode = SplitPanelSizeMode.Relative;
            // The tree takes a quarter of the width when the schema panel is shown.
            treePanel.SizeInfo.RelativeRatio = new SizeF(0.25f, 1f);
            treePanel.Controls.Add(this.tree);

            SplitPanel panelSplitPanel = new SplitPanel();
            panelSplitPanel.Controls.Add(this.propPanel);

            this.splitContainer.Orientation = Orientation.Vertical;

            // With schemas the order is schema panel, tree, editor; without them the tree gets 15%
            // of the width, held between 140 and 240 pixels.
            if (showSchemas)
            {
                SplitPanel schemaSplitPanel = initSchemaPanel();
                this.splitContainer.SplitPanels.Add(schemaSplitPanel);
            }
            else
            {
                treePanel.SizeInfo.SizeMode = SplitPanelSizeMode.Relative;
                treePanel.SizeInfo.RelativeRatio = new SizeF(0.15f, 0.9f);
                treePanel.SizeInfo.MaximumSize = new Size(240, 0);
                treePanel.SizeInfo.MinimumSize = new Size(140, 0);
            }

            this.splitContainer.SplitPanels.Add(treePanel);
            this.splitContainer.SplitPanels.Add(panelSplitPanel);
            this.splitContainer.EnableTheming = false;
            this.splitContainer.Dock = DockStyle.Fill;
            this.Controls.Add(splitContainer);

            // Runs last because selecting a node in rebuild fires tree_AfterSelect, which needs
            // propertiesPanel and the handlers already in place.
            rebuild();
        }


        public void Dispose()
        {
            // Drops the subscribers of these two events before the base disposal.
            PropertyCollectionNodeAdded = null;
            PropertyItemCreating = null;
            base.Dispose();
        }

        /// <summary>
        /// Searches only under the first top-level node, which rebuild makes the profile node;
        /// returns the first match in depth-first order, or null.
        /// </summary>
        public PropertyCollectionNode FindNodeByText(string text)
        {
            if (tree != null && tree.Nodes.Count > 0)
            {
                return recFindNodeByText(text, tree.Nodes[0]);
            }

            return null;
        }

        public PropertyCollectionNode FindNodeByGroupingKey(string key)
        {
            if (tree != null && tree.Nodes.Count > 0)
            {
                return recFindNodeByGroupingKey(key, tree.Nodes[0]);
            }

            return null;
        }

        /// <summary>
        /// Depth-first, pre-order: the node itself is tested before its children, and plain path
        /// nodes never match but are still searched. Text is compared ignoring case.
        /// </summary>
        private PropertyCollectionNode recFindNodeByText(string text, RadTreeNode node)
        {
            if (node != null && node is PropertyCollectionNode && ((PropertyCollectionNode)node).Text.Equals(text, System.StringComparison.OrdinalIgnoreCase))
            {
                return (PropertyCollectionNode)node;
            }

            if (node != null)
            {
                foreach (RadTreeNode childNode in node.Nodes)
                {
                    PropertyCollectionNode found = recFindNodeByText(text, childNode);
                    if (found != null)
                        return found;
                }
            }

            return null;
        }

        /// <summary>
        /// Same walk as recFindNodeByText, but matching GroupingKey case-insensitively.
        /// </summary>
        private PropertyCollectionNode recFindNodeByGroupingKey(string key, RadTreeNode node)
        {
            if (node != null && node is PropertyCollectionNode && ((PropertyCollectionNode)node).GroupingKey.Equals(key, System.StringComparison.OrdinalIgnoreCase))
            {
                return (PropertyCollectionNode)node;
            }

            if (node != null)
            {
                foreach (RadTreeNode childNode in node.Nodes)
                {
                    PropertyCollectionNode found = recFindNodeByGroupingKey(key, childNode);
                    if (found != null)
                        return found;
                }
            }

            return null;
        }

        /// <summary>
        /// True when no schema panel exists; otherwise the schema panel decides.
        /// </summary>
        public bool LoosingFocus()
        {
            return schemaPanel == null || schemaPanel.LoosingFocus();
        }

        public void save()
        {
            profile.save();
        }

        private SplitPanelTemplate initSchemaPanel()
        {
            // Schemas are read-only when the whole tab is read-only or when creating schemas is
            // not allowed.
            bool readOnly = readonlyMode || !allowCreatingSchemas;
            PropertiesSchemaPanel panel = new PropertiesSchemaPanel(profile, readOnly);
            panel.SelectionChanged += panel_SelectionChanged;
            // Stored so setDefaultSchema and LoosingFocus can reach the panel later.
            schemaPanel = panel;

            return panel;
        }


        /// <summary>
        /// Does nothing when the tab was built without schemas.
        /// </summary>
        public void setDefaultSchema(string schema)
        {
            if (schemaPanel != null)
            {
                schemaPanel.setDefaultSchemaName(schema);
                schemaPanel.selectDefaultSchema();
            }
        }

        private void panel_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (profile != null)
            {
                // The old profile is disposed before the new one is taken, so references to it
                // held elsewhere must not be used afterwards.
                profile.Dispose();
            }
            this.profile = e.profile;
            rebuild();

            // Raised after rebuild, so subscribers already see the tree of the new profile.
            if (SelectedSchemaChanged != null)
            {
                SelectedSchemaChanged.Invoke(this, e);
            }
        }

        private void tree_BeforeSelect(object sender, RadTreeViewCancelEventArgs e)
        {
        }

        private void tree_AfterSelect(object sender, RadTreeViewEventArgs e)
        {
            // Only collection nodes open an editor; the profile node and plain path nodes leave
            // the panel showing what it had.
            if (tree.SelectedNode is PropertyCollectionNode)
            {
                // The panel is hidden and its layout suspended while build replaces its controls,
                // so they are laid out once when shown again.
                propPanel.Visible = false;
                propPanel.SuspendLayout();
                PropertyCollectionNode node = (PropertyCollectionNode)tree.SelectedNode;
                // Read-only when the tab is read-only and the node's key is not an exception; e.g.
                // readonlyMode true with the key in the set gives an editable panel.
                propertiesPanel.setPropertiesCollection(node.getCollection(), readonlyMode && !readonlyOverrideExceptions.Contains(node.GroupingKey));
                propertiesPanel.build();
                propPanel.ResumeLayout();
                propPanel.Visible = true;
            }
        }

        private void Panel_PropertyItemCreating(object sender, PropertyCreatingEventArgs e)
        {

            if (PropertyItemCreating != null)
            {
                // Re-raised with the original sender, so subscribers see the PropertiesPanel as
                // sender, not this tab.
                PropertyItemCreating.Invoke(sender, e);
            }
        }

        /// <summary>
        /// Rebuilds the tree view
        /// </summary>      
        public void rebuild()
        {
            // BeginUpdate and EndUpdate bracket the whole rebuild so the tree repaints once.
            tree.BeginUpdate();
            tree.Nodes.Clear();
            // A node reference to the profile node
            PropertyProfileNode rootNode = null;
            // A helpful list of all newly created nodes
            List<PropertyCollectionNode> nodeList = new List<PropertyCollectionNode>();

            if (profile != null)
            {
                // Just to be sure
                profile.initItems();
                // Add profile node
                rootNode = new PropertyProfileNode(profile);
                tree.Nodes.Add(rootNode);
                // Iterates over every property node
                List<KeyValuePair<string, PropertiesCollection>> tmpList = new List<KeyValuePair<string, PropertiesCollection>>();
                // Enumerating the profile yields name and collection pairs; they are copied and
                // sorted by grouping key, so tree order follows grouping keys.
                foreach (KeyValuePair<string, PropertiesCollection> item in profile)
                    tmpList.Add(item);
                tmpList = tmpList.OrderBy(x => x.Value.getGroupingKey()).ToList<KeyValuePair<string, PropertiesCollection>>();

                foreach (KeyValuePair<string, PropertiesCollection> item in tmpList)
                {
                    // Skip, if it's empty
                    if (item.Value.isEmpty(this.softwareVersion) || exclusionList.Contains(item.Value.getGroupingKey())
                        || profile.excludePropertiesCollectionFromUI(item.Value))
                        continue;
                    // Split the needed properties
                    string[] split = item.Value.getDisplayName().Split('\\');
                    // The last segment names the node, the rest are folders;
                    // "General\Network\Proxy" gives node "Proxy" under "General", then "Network".
                    string name = split[split.Length - 1];

                    // Create the needed tree structure
                    RadTreeNode parentNode = getOrCreateNodeByPath(split, rootNode);

                    // Create node
                    PropertyCollectionNode node = new PropertyCollectionNode(name, item.Value);
                    // Gray marks collections that will open read-only, following the same rule as
                    // tree_AfterSelect.
                    node.ForeColor = readonlyMode && !readonlyOverrideExceptions.Contains(node.GroupingKey) ? System.Drawing.Color.Gray : System.Drawing.Color.Black;
                    parentNode.Nodes.Add(node);
                    nodeList.Add(node);
                    // Subscribers hear of each node as it is added, before pruning and selection.
                    OnPropertyCollectionNodeAdded(node);
                }
            }

            // Prune tree
            pruneTree(rootNode);

            // Select first Node
            // if not empty
            RadTreeNode selectedNode = null;

            // Takes the first visible and enabled collection node in grouping-key order; if none
            // exists, selectedNode stays null and nothing is selected.
            foreach (var item in nodeList)
            {
                if (item.Visible && item.Enabled && selectedNode == null)
                {
                    selectedNode = item;
                    break;
                }
            }

            // Select first suitable element
            tree.SelectedNode = selectedNode;
            // Init treeview nodes
            tree.ExpandAll();
            tree.EndUpdate();
        }

        /// <summary>
        /// While the root has exactly one child with children, that child is replaced by its
        /// children, e.g. root, General, {Network, Display} becomes root, {Network, Display}; the
        /// recursion repeats until the rule no longer holds.
        /// </summary>
        private void pruneTree(RadTreeNode root)
        {
            if (root.Nodes.Count == 1 && root.Nodes[0].Nodes.Count > 0)
            {
                List<RadTreeNode> childList = new List<RadTreeNode>();
                foreach (RadTreeNode item in root.Nodes[0].Nodes)
                    childList.Add(item);
                // The children are detached from the removed node before AddRange, so each has
                // only one parent when moved up.
                root.Nodes[0].Nodes.Clear();
                root.Nodes.Clear();
                root.Nodes.AddRange(childList);
                // Do recursive
                pruneTree(root);
            }
        }

        /// <summary>
        /// Walks every path segment except the last, matching child Text ignoring case and creating
        /// a plain node where none matches; returns the parent for the leaf, or root itself for a
        /// one-segment path.
        /// </summary>
        private RadTreeNode getOrCreateNodeByPath(string[] path, RadTreeNode root, int index = 0)
        {
            RadTreeNode node = root;
            if (index < path.Length - 1)
            {
                node = root.Nodes.FirstOrDefault<RadTreeNode>(x => x.Text.Equals(path[index], System.StringComparison.OrdinalIgnoreCase));
                // If not found, create
                if (node == null)
                {
                    node = new RadTreeNode(path[index]);
                    root.Nodes.Add(node);
                }

                // Go deeper into tree structure
                return getOrCreateNodeByPath(path, node, index + 1);
            }

            return node;
        }

        /**
         * EVENT HANDLING
         * 
         */

        private void OnPropertyCollectionNodeAdded(PropertyCollectionNode node)
        {
            // Raises the event only when there are subscribers and the node is not null.
            if (PropertyCollectionNodeAdded != null && node != null)
            {
                PropertyCollectionNodeAdded(this, node);
            }
        }

        public AbstractPropertiesProfile getProfile()
        {
            return this.profile;
        }
    }

    /// <summary>
    /// Carries the newly selected profile from the schema panel; the tab adopts it as its own
    /// profile.
    /// </summary>
    public class SelectionChangedEventArgs : System.EventArgs
    {
        public AbstractPropertiesProfile profile { get; set; }

        public SelectionChangedEventArgs(AbstractPropertiesProfile profile)
        {
            this.profile = profile;
        }
    }
}
