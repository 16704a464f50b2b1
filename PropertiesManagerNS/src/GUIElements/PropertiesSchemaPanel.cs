/*
 * Side panel that lists the schemas stored in a profile's schema folder and lets the user switch,
 * save, save as, remove, import and export them. The constructor builds the layout; when the
 * profile allows user schemas, buildFileList fills a tree with one SchemaNode per valid schema
 * file, each node holding its own loaded profile. Selecting a node makes that node's profile the
 * panel's current profile, raises SelectionChanged and refreshes the link states, which
 * profile_ValueChanged keeps in step as values change. Before a selection moves, LoosingFocus asks
 * about unsaved changes and can cancel the move. Save As swaps the links for an inline name box
 * whose OK writes a new .prop file and adds its node.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using Telerik.WinControls.UI;
using Telerik.WinControls.UI.Docking;
using GuiTemplates;
using System.Windows.Forms;
using System.IO;
using Telerik.WinControls;


namespace PropertiesManagerNS.GUIElements
{
    public class PropertiesSchemaPanel : SplitPanelTemplate
    {
        /// <summary>
        /// Name of the built-in schema; it is the starting value of defaultSchemaName, and
        /// okButton_Click refuses it as a Save As name in any letter case.
        /// </summary>
        public static readonly string DEFAULT_SCHEMA_NAME = "TELVOTRO Factory Settings";
        /// <summary>
        /// Profile of the schema being shown; it is replaced on each selection change and is the
        /// one that save, remove, export and Save As act on.
        /// </summary>
        private AbstractPropertiesProfile profile;
        /// <summary>
        /// When true, the link panel is never added and LoosingFocus never prompts.
        /// </summary>
        private bool readonlyMode;

        /// <summary>
        /// Raised from FileList_SelectedNodeChanged with the newly selected profile, and only when
        /// that profile is non-null.
        /// </summary>
        public event SelectionChangedEventHandler SelectionChanged;
        protected virtual void OnSelectionChanged(SelectionChangedEventArgs e)
        {
            if (SelectionChanged != null)
                SelectionChanged(this, e);
        }

        /// <summary>
        /// init reads the profile argument directly and stores it in the field itself, so the field
        /// is set before any handler wired there can run.
        /// </summary>
        public PropertiesSchemaPanel(AbstractPropertiesProfile profile, bool readonlyMode)
        {
            this.readonlyMode = readonlyMode;

            init(profile);
            this.profile = profile;
        }

        /// <summary>
        /// Schema treated as default: buildFileList moves its node to the top and selects it when
        /// nothing was selected before. setDefaultSchemaName and selectDefaultSchema compare it
        /// ignoring case, but buildFileList compares it exactly.
        /// </summary>
        private string defaultSchemaName = DEFAULT_SCHEMA_NAME;

        private void init(AbstractPropertiesProfile profile)
        {


            Padding = new System.Windows.Forms.Padding(1, 1, 1, 1);
            RadPanel fileListPanel = new RadPanel();

            RadLabel sortLabel = new RadLabel();
            VerticalScroll.Enabled = true;
            this.SplitPanelElement.Border.ForeColor = GuiTemplates.TemplateColors.BORDER_DARK;
            this.SizeInfo.SizeMode = SplitPanelSizeMode.Relative;
            // Takes a relative share of the split container, bounded to between 140 and 240 pixels
            // wide.
            this.SizeInfo.RelativeRatio = new SizeF(.15f, .90f);
            this.SizeInfo.MaximumSize = new Size(240, 0);
            this.SizeInfo.MinimumSize = new Size(140, 0);
            this.profile = profile;
            this.SplitPanelElement.BackColor = Color.White;

            buttonPanel.FlowDirection = FlowDirection.TopDown;
            buttonPanel.Dock = DockStyle.Fill;

            saveAsLink.Padding = new Padding(0, 5, 0, 5);
            saveLink.Padding = new Padding(0, 5, 0, 5);
            importSchemaLink.Padding = new Padding(0, 5, 0, 5);
            exportSchemaLink.Padding = new Padding(0, 5, 0, 5);
            removeSchemaLink.Padding = new Padding(0, 5, 0, 5);
            fileList.Padding = new Padding(0);

            fileListPanel.Height = 300;

            // Delete on the list removes the selected schema through removeButton_Click.
            fileList.KeyDown += new KeyEventHandler(fileList_KeyDown);

            fileList.TreeViewElement.BorderBoxStyle = Telerik.WinControls.BorderBoxStyle.FourBorders;
            fileList.TreeViewElement.BorderLeftWidth = 0;
            fileList.TreeViewElement.BorderBottomWidth = 0;
            fileList.TreeViewElement.BorderRightWidth = 0;
            fileList.TreeViewElement.BorderTopColor = GuiTemplates.TemplateColors.BORDER_LIGHT;


            saveAsLink.Click += new EventHandler(saveAsButton_Click);

            saveLink.Click += new EventHandler(saveLink_Click);


            removeSchemaLink.Click += new EventHandler(removeButton_Click);

            importSchemaLink.Click += new EventHandler(importSchemaLink_Click);
            exportSchemaLink.Click += new EventHandler(exportSchemaLink_Click);

            // Remove and Save show only for editable profiles. Save is enabled only with unsaved
            // changes, and Export only for an editable profile without them.
            // FileList_SelectedNodeChanged and profile_ValueChanged reapply the same rules.
            removeSchemaLink.Visible = this.profile.isEditable();
            saveLink.Visible = this.profile.isEditable();
            saveLink.Enabled = this.profile.Changed;
            exportSchemaLink.Enabled = this.profile.isEditable() && !this.profile.Changed;


            initButtonPanel();
            sortLabel.Text = "Schemas";
            sortLabel.Dock = DockStyle.Top;
            sortLabel.AutoSize = false;
            sortLabel.Padding = new Padding(4, 1, 1, 1);
            sortLabel.TextAlignment = ContentAlignment.MiddleLeft;
            sortLabel.Height = 23;

            this.Dock = DockStyle.Left;

            // Without user schemas the panel shows only an empty filler: no list, no links and no
            // event wiring.
            if (profile.allowUserSchemas())
            {
                // Removing before adding keeps a single subscription even if the handler was
                // already attached.
                profile.ValueChanged -= profile_ValueChanged;
                profile.ValueChanged += profile_ValueChanged;

                // The selection handlers are wired only after buildFileList makes its first pick,
                // and it detaches SelectedNodeChanged while picking, so the initial selection
                // neither prompts nor raises SelectionChanged.
                buildFileList();


                RadPanel buttonPanelHolder = new RadPanel();

                buttonPanelHolder.PanelElement.PanelBorder.BoxStyle = BorderBoxStyle.FourBorders;
                buttonPanelHolder.PanelElement.PanelBorder.LeftWidth = 0;
                buttonPanelHolder.PanelElement.PanelBorder.RightWidth = 0;
                buttonPanelHolder.PanelElement.PanelBorder.BottomWidth = 0;
                buttonPanelHolder.PanelElement.PanelBorder.TopColor = GuiTemplates.TemplateColors.BORDER_LIGHT;

                buttonPanelHolder.Padding = new Padding(1, 1, 0, 0);
                buttonPanelHolder.Dock = DockStyle.Bottom;
                buttonPanelHolder.Height = 150;
                buttonPanelHolder.Controls.Add(buttonPanel);

                fileList.SelectedNodeChanged -= FileList_SelectedNodeChanged;
                fileList.SelectedNodeChanged += FileList_SelectedNodeChanged;
                fileList.SelectedNodeChanging -= FileList_SelectedNodeChanging;
                fileList.SelectedNodeChanging += FileList_SelectedNodeChanging;
                fileList.TreeViewElement.ImageAlignment = ContentAlignment.MiddleRight;
                fileList.TreeViewElement.ShowExpandCollapse = false;
                fileList.Dock = DockStyle.Fill;

                fileListPanel.Dock = DockStyle.Fill;
                // In read-only mode the link holder is built but never added, so no schema action
                // is reachable.
                if (!readonlyMode)
                {
                    Controls.Add(buttonPanelHolder);
                }
                Controls.Add(fileListPanel);
                fileListPanel.PanelElement.PanelBorder.Width = 0;
                fileListPanel.Controls.Add(fileList);
                fileListPanel.Controls.Add(sortLabel);
                fileListPanel.Padding = new Padding(0);
            }
            else
            {
                RadPanel p = new RadPanel();
                p.Dock = DockStyle.Fill;
                p.PanelElement.PanelBorder.Width = 0;
                Controls.Add(p);
            }
        }

        /// <summary>
        /// Writes the current profile to the chosen path. The file name defaults to the schema
        /// name, and the dialog is disposed whether or not it was confirmed.
        /// </summary>
        private void exportSchemaLink_Click(object sender, EventArgs e)
        {
            SaveFileDialog dlg = SmartFileDialog.getSaveFileDialog("ExportSettingsSchema");
            dlg.Filter = "Settings Schema (*.prop)|*.prop";
            dlg.FileName = profile.getSchemaName();
            if (dlg.ShowDialog() == DialogResult.OK)
            {
                this.profile.saveAs(dlg.FileName);
            }

            dlg.Dispose();
        }

        /// <summary>
        /// Copies the chosen .prop file into the schema folder, asking before an overwrite. It then
        /// loads the file into a new node that replaces any node with the same schema name, sorts
        /// the list and selects the new node. For example, choosing C:/x/Foo.prop writes
        /// &lt;schemasDir&gt;/Foo.prop.
        /// </summary>
        private void importSchemaLink_Click(object sender, EventArgs e)
        {
            using (OpenFileDialog dlg = SmartFileDialog.getOpenFileDialog("ImportSettingsSchema"))
            {
                dlg.Filter = "Settings Schema (*.prop)|*.prop";
                if (dlg.ShowDialog() == DialogResult.OK)
                {
                    string folder = profile.getSchemasDir();
                    FileInfo fInfo = new FileInfo(dlg.FileName);

                    // Only the file name part is kept, so same-named files from different folders
                    // target the same schema file.
                    string file = folder + "/" + fInfo.Name;

                    // Yes by default, so a new name is copied without a prompt.
                    DialogResult dlgResult = DialogResult.Yes;

                    if (File.Exists(file))
                    {
                        dlgResult = RadMessageBox.Show(this, "A schema with this name already exists.\nDo you want to overwrite the existing schema?", "Schema already exists", MessageBoxButtons.YesNo, RadMessageIcon.Info);
                    }

                    if (dlgResult == DialogResult.Yes)
                    {
                        // A file picked from the schemas folder itself is already in place.
                        if (Path.GetFullPath(dlg.FileName) != Path.GetFullPath(file))
                            File.Copy(dlg.FileName, file, true);
                        SchemaNode sn = new SchemaNode(AbstractPropertiesProfile.load(file));
                        // Keeps one node per schema file when an existing schema was overwritten.
                        removeSchemaNode(sn.AnalysisProfile.getSchemaName());
                        fileList.Nodes.Add(sn);
                        fileList.Sort();
                        // Selecting the node goes through SelectedNodeChanging, so unsaved changes
                        // in the previous schema are offered for saving first and may cancel the
                        // switch.
                        fileList.SelectedNode = sn;
                    }
                }
            }
        }

        /// <summary>
        /// Vetoes the move when LoosingFocus returns false, leaving the old node selected.
        /// </summary>
        private void FileList_SelectedNodeChanging(object sender, RadTreeViewCancelEventArgs e)
        {
            e.Cancel = !LoosingFocus();
        }

        /// <summary>
        /// Returns whether the selection may move on. It prompts only when the panel is not
        /// read-only, a node is selected and the current profile has unsaved changes. Yes on an
        /// editable profile saves it and allows the move. Yes on a non-editable profile opens the
        /// Save As name box and blocks the move. Cancel blocks the move. No reloads the node's
        /// schema and allows the move.
        /// </summary>
        public bool LoosingFocus()
        {
            bool output = true;
            if (!readonlyMode && fileList.SelectedNode != null && profile != null && profile.Changed)
            {
                DialogResult dlgResult = RadMessageBox.Show(FindForm(), "Do you want to save the changes you made to '" + fileList.SelectedNode.Text + "'?", "Unsaved changes", MessageBoxButtons.YesNoCancel, RadMessageIcon.Question);
                if (dlgResult == DialogResult.Yes && profile.isEditable())
                {
                    profile.save();
                }
                else if (dlgResult == DialogResult.Yes && !profile.isEditable())
                {
                    saveAsButton_Click(null, null);
                    output = false;
                }
                else if (dlgResult == DialogResult.Cancel)
                {
                    output = false;
                }
                else if (dlgResult == DialogResult.No)
                {
                    ((SchemaNode)fileList.SelectedNode).ReloadSchema();
                    // ReloadSchema swaps the node's profile object, so the handler is run by hand
                    // to make the panel and its listeners take the reloaded one.
                    FileList_SelectedNodeChanged(fileList, new RadTreeViewEventArgs(fileList.SelectedNode));
                }
            }
            return output;
        }

        /// <summary>
        /// Rebuilds the tree from the valid schemas of the current profile's type. The new
        /// selection is the previously selected name if it still exists; otherwise the default
        /// schema if nothing was selected before; otherwise the first schema returned. Example: if
        /// "A" was selected and is gone, previouslySelected is non-null, so the default is not
        /// picked and the first schema is selected.
        /// </summary>
        private void buildFileList()
        {
            string folder = profile.getSchemasDir();

            string previouslySelected = fileList.SelectedNode != null ? fileList.SelectedNode.Text : null;
            // Detached so that clearing and refilling the list raise no SelectionChanged; it is
            // reattached after the new selection is set.
            fileList.SelectedNodeChanged -= FileList_SelectedNodeChanged;
            fileList.Nodes.Clear();

            SchemaNode newSelectedNode = null;
            SchemaNode defaultSelectedNode = null;
            SchemaNode firstSchema = null;


            // A null or missing folder leaves the list empty and the selection null.
            if (folder != null && Directory.Exists(folder))
            {
                AbstractPropertiesProfile[] profiles = AbstractPropertiesProfile.getValidSchemaList(folder, profile.GetType());
                for (int i = 0; i < profiles.Length; i++)
                {
                    SchemaNode tempNode = new SchemaNode(profiles[i]);
                    if (firstSchema == null)
                    {
                        firstSchema = tempNode;
                    }

                    string schemaName = profiles[i].getSchemaName();
                    if (previouslySelected != null && schemaName.Equals(previouslySelected))
                    {
                        newSelectedNode = tempNode;
                    }

                    if (schemaName.Equals(defaultSchemaName))
                    {
                        defaultSelectedNode = tempNode;
                        if (previouslySelected == null)
                        {
                            newSelectedNode = tempNode;
                        }
                    }
                    fileList.Nodes.Add(tempNode);
                }
            }

            if (newSelectedNode == null)
            {
                newSelectedNode = firstSchema;
            }

            // The default node moves to the top after the selection was chosen, so the move does
            // not change which node gets selected.
            if (defaultSelectedNode != null)
            {
                fileList.Nodes.Remove(defaultSelectedNode);
                fileList.Nodes.Insert(0, defaultSelectedNode);
            }

            fileList.SelectedNode = newSelectedNode;
            fileList.SelectedNodeChanged += FileList_SelectedNodeChanged;
        }

        /// <summary>
        /// Action links; init wires their clicks and initButtonPanel lays them out in this order.
        /// </summary>
        private LinkLabelTemplate saveAsLink = new LinkLabelTemplate("Save As...");
        private LinkLabelTemplate saveLink = new LinkLabelTemplate("Save");
        private LinkLabelTemplate removeSchemaLink = new LinkLabelTemplate("Remove");
        private LinkLabelTemplate importSchemaLink = new LinkLabelTemplate("Import Schema...");
        private LinkLabelTemplate exportSchemaLink = new LinkLabelTemplate("Export Schema...");
        /// <summary>
        /// Holds the links top-down; Save As replaces its contents with the name box.
        /// </summary>
        private FlowLayoutPanel buttonPanel = new FlowLayoutPanel();
        private RadTreeView fileList = new RadTreeView();
        /// <summary>
        /// One text box reused by every Save As; buildInputBoxPanel resets its text and its key
        /// handler each time.
        /// </summary>
        private RadTextBox input = new RadTextBox();
        /// <summary>
        /// Name panel of the latest Save As, kept so that the next Save As can detach input before
        /// disposing the panel.
        /// </summary>
        private RadPanel inputPanel;

        /// <summary>
        /// Restores the five links in fixed order, which also drops the Save As name box; both OK
        /// and Cancel end this way. In read-only mode it leaves the panel untouched.
        /// </summary>
        public void initButtonPanel()
        {
            if (!readonlyMode)
            {
                buttonPanel.Controls.Clear();
                buttonPanel.Controls.Add(saveAsLink);
                buttonPanel.Controls.Add(saveLink);
                buttonPanel.Controls.Add(removeSchemaLink);
                buttonPanel.Controls.Add(importSchemaLink);
                buttonPanel.Controls.Add(exportSchemaLink);
            }
        }

        /// <summary>
        /// Writes the current profile back to its own file.
        /// </summary>
        private void saveLink_Click(object sender, EventArgs e)
        {
            profile.save();
            // Still on when the write failed.
            saveLink.Enabled = profile.Changed;
        }

        /// <summary>
        /// Replaces the links with Save As, the name box and Remove, then focuses the box. Save,
        /// Import and Export stay hidden until initButtonPanel runs.
        /// </summary>
        private void saveAsButton_Click(object sender, EventArgs e)
        {
            buttonPanel.Controls.Clear();
            buttonPanel.Controls.Add(saveAsLink);
            // The name panel of the last Save As is gone from the list by now; its box, input, is
            // reused.
            if (inputPanel != null)
            {
                inputPanel.Controls.Remove(input);
                inputPanel.Dispose();
            }
            inputPanel = buildInputBoxPanel();
            // The box fills the link panel's width, less 5 pixels.
            inputPanel.Width = buttonPanel.Width - 5;
            buttonPanel.Controls.Add(inputPanel);
            buttonPanel.Controls.Add(removeSchemaLink);
            input.Focus();
        }

        /// <summary>
        /// Null or empty names are ignored. Otherwise the name is stored, and the node that matches
        /// it ignoring case is marked default, which relabels it with the " (default)" suffix;
        /// every other node loses the mark. Node order is left as it is.
        /// </summary>
        public void setDefaultSchemaName(string schemaName)
        {
            if (!String.IsNullOrEmpty(schemaName))
            {
                this.defaultSchemaName = schemaName;

                foreach (SchemaNode n in fileList.Nodes)
                {
                    if (n.AnalysisProfile.getSchemaName().Equals(schemaName, StringComparison.OrdinalIgnoreCase))
                    {
                        n.IsDefault = true;
                    }
                    else
                    {
                        n.IsDefault = false;
                    }
                }
            }
        }

        /// <summary>
        /// Asks the profile to delete itself. On success it drops the selected node and moves to
        /// the default schema; otherwise it shows a permission message.
        /// </summary>
        private void removeButton_Click(object sender, EventArgs e)
        {
            if (profile != null && !readonlyMode)
            {
                if (profile.remove())
                {
                    fileList.SelectedNode.Remove();
                    selectDefaultSchema();
                }
                else
                {
                    RadMessageBox.Show(FindForm(), "This schema can not be changed.", "Permission Denied", MessageBoxButtons.OK, RadMessageIcon.Info);
                }
            }
        }

        /// <summary>
        /// Selects the last node whose schema name matches defaultSchemaName ignoring case; if none
        /// matches, the selection stays. The move still goes through SelectedNodeChanging and its
        /// unsaved-change prompt.
        /// </summary>
        public void selectDefaultSchema()
        {
            SchemaNode foundNode = null;

            foreach (SchemaNode n in fileList.Nodes)
            {
                if (n.AnalysisProfile.getSchemaName().Equals(defaultSchemaName, StringComparison.OrdinalIgnoreCase))
                {
                    foundNode = n;
                }
            }

            if (foundNode != null)
            {
                fileList.SelectedNode = foundNode;
            }
        }

        /// <summary>
        /// Tree node carrying a loaded profile; its text is the schema name.
        /// </summary>
        private class SchemaNode : RadTreeNode
        {

            /// <summary>
            /// While set, the node text carries the " (default)" suffix after the schema name.
            /// </summary>
            bool isDefault;
            public bool IsDefault
            {
                get { return this.isDefault; }
                set
                {
                    this.isDefault = value;
                    if (isDefault)
                    {
                        Text = AnalysisProfile.getSchemaName() + " (default)";
                    }
                    else
                    {
                        Text = AnalysisProfile.getSchemaName();
                    }
                }
            }
            AbstractPropertiesProfile profile;
            /// <summary>
            /// Replaces the held profile with the object returned by reload. The panel's own field
            /// keeps the old object until the selection handler runs again.
            /// </summary>
            public void ReloadSchema()
            {
                this.profile = profile.reload();
            }

            public AbstractPropertiesProfile AnalysisProfile
            {
                get { return profile; }
            }

            /// <summary>
            /// The node text starts as the schema name, and IsDefault starts false.
            /// </summary>
            public SchemaNode(AbstractPropertiesProfile profile) : base(profile.getSchemaName())
            {
                this.profile = profile;
            }
        }

        /// <summary>
        /// The getter returns the selected node's text, which includes " (default)" on a default
        /// node. The setter selects the first node whose schema name matches ignoring case; null,
        /// empty or unknown names change nothing.
        /// </summary>
        public string SelectedSchema
        {
            get
            {
                return this.fileList.SelectedNode != null ? this.fileList.SelectedNode.Text : null;
            }
            set
            {
                if (!String.IsNullOrEmpty(value))
                {
                    RadTreeNode foundNode = fileList.Nodes.FirstOrDefault(x => ((SchemaNode)x).AnalysisProfile.getSchemaName().Equals(value, StringComparison.OrdinalIgnoreCase));
                    if (foundNode != null)
                    {
                        fileList.SelectedNode = foundNode;
                    }
                }
            }
        }

        /// <summary>
        /// Makes the selected node's profile current; a null node keeps the previous profile.
        /// Listeners get SelectionChanged first, then the links are reset from the profile's
        /// editable and changed state. The ValueChanged handler is attached to the new profile
        /// once.
        /// </summary>
        private void FileList_SelectedNodeChanged(object sender, RadTreeViewEventArgs e)
        {
            RadTreeNode tn = e.Node;
            profile = tn != null ? ((SchemaNode)tn).AnalysisProfile : profile;
            if (profile != null)
            {
                OnSelectionChanged(new SelectionChangedEventArgs(profile));
            }
            removeSchemaLink.Visible = profile.isEditable();
            saveLink.Visible = profile.isEditable();
            exportSchemaLink.Enabled = profile.isEditable() && !profile.Changed;
            saveLink.Enabled = profile.Changed;
            profile.ValueChanged -= profile_ValueChanged;
            profile.ValueChanged += profile_ValueChanged;
        }

        /// <summary>
        /// Refreshes Save and Export from the profile that raised the event, falling back to the
        /// current profile when the sender is not a profile.
        /// </summary>
        private void profile_ValueChanged(object sender, ValueChangedEventArgs e)
        {
            AbstractPropertiesProfile profile = this.profile;

            if (sender != null && sender is AbstractPropertiesProfile)
            {
                profile = (AbstractPropertiesProfile)sender;
            }

            saveLink.Visible = profile.isEditable();
            saveLink.Enabled = profile.Changed;
            exportSchemaLink.Enabled = profile.isEditable() && !profile.Changed;

        }

        /// <summary>
        /// Delete acts like the Remove link.
        /// </summary>
        private void fileList_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.KeyData == Keys.Delete)
            {
                removeButton_Click(null, null);
            }
        }

        /// <summary>
        /// Builds a 40-pixel panel with the shared box filling it and a 20-pixel strip below,
        /// holding Cancel on the left and OK on the right. The box text resets to "New Schema".
        /// </summary>
        private RadPanel buildInputBoxPanel()
        {
            BorderlessPanel panel = new BorderlessPanel();
            panel.Padding = new Padding(1);
            LinkLabelTemplate okLink = new LinkLabelTemplate("OK");
            LinkLabelTemplate cancelLink = new LinkLabelTemplate("Cancel");

            okLink.Click += new EventHandler(okButton_Click);
            cancelLink.Click += new EventHandler(cancelButton_Click);



            panel.Height = 40;
            okLink.Width = 23;
            input.Text = "New Schema";
            input.Dock = DockStyle.Fill;


            // Removed first because input is reused, so that Enter and Escape fire once however
            // many name panels were built.
            input.KeyDown -= input_KeyDown;
            input.KeyDown += new KeyEventHandler(input_KeyDown);

            BorderlessPanel linkPanel = new BorderlessPanel();
            linkPanel.Dock = DockStyle.Bottom;
            linkPanel.Height = 20;

            okLink.Dock = DockStyle.Right;
            okLink.AutoSize = false;
            okLink.TextAlign = ContentAlignment.MiddleRight;
            cancelLink.AutoSize = false;
            cancelLink.TextAlign = ContentAlignment.MiddleLeft;
            cancelLink.Dock = DockStyle.Left;

            linkPanel.Controls.Add(okLink);
            linkPanel.Controls.Add(cancelLink);

            panel.Controls.Add(input);
            panel.Controls.Add(linkPanel);
            return panel;
        }

        /// <summary>
        /// Enter acts as OK, Escape as Cancel.
        /// </summary>
        private void input_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.KeyCode == Keys.Return)
            {
                okButton_Click(null, null);
            }
            else if (e.KeyCode == Keys.Escape)
            {
                cancelButton_Click(null, null);
            }
        }

        /// <summary>
        /// Saves the current profile under the typed name and reloads it from the new file. It then
        /// shows the result as a new node, replacing any node with the same schema name.
        /// </summary>
        private void okButton_Click(object sender, EventArgs e)
        {
            AbstractPropertiesProfile currentProfile = profile;

            // The name typed by the user becomes the file name, for example "Test" gives
            // <schemasDir>/Test.prop. The check below refuses the built-in default name in any
            // letter case, as a case-insensitive file system would overwrite it.
            string path = currentProfile.getSchemasDir() + "/" + input.Text + ".prop";

            if (!path.EndsWith("/" + DEFAULT_SCHEMA_NAME + ".prop", StringComparison.OrdinalIgnoreCase))
            {
                bool createProfile = true;
                // An existing file is overwritten only after the user agrees; choosing No leaves
                // the name box open.
                if (File.Exists(path))
                {
                    createProfile = RadMessageBox.Show(FindForm(), "Do you want to overwrite the existing schema: '" + input.Text + "'?", "Overwrite Schema", MessageBoxButtons.YesNo, RadMessageIcon.Question) == DialogResult.Yes;
                }

                if (createProfile)
                {
                    // The links come back before the save, closing the name box.
                    initButtonPanel();
                    currentProfile.saveAs(path);
                    // From here on the list holds the reloaded profile, not the object the panel
                    // was showing.
                    currentProfile = AbstractPropertiesProfile.load(path);

                    //Node.IsDefault is set to false by default. No additional check required.
                    SchemaNode newNode = new SchemaNode(currentProfile);
                    removeSchemaNode(currentProfile.getSchemaName());
                    fileList.Nodes.Add(newNode);
                    fileList.Sort();

                    if (newNode != null)
                    {
                        // Selecting the new node makes it current through
                        // FileList_SelectedNodeChanged, unless LoosingFocus vetoes the move.
                        fileList.SelectedNode = newNode;
                    }
                }
            }
            else
            {
                RadMessageBox.Show(FindForm(), "Schema with this name already exists!", "Permission Denied", MessageBoxButtons.OK, RadMessageIcon.Info);
            }
        }

        /// <summary>
        /// Drops the node of an overwritten schema file, so the list holds one node per file.
        /// </summary>
        private void removeSchemaNode(string schemaName)
        {
            // Matches the schema name exactly, with case, and removes only the first match.
            RadTreeNode old = fileList.Nodes.FirstOrDefault(x => ((SchemaNode)x).AnalysisProfile.getSchemaName() == schemaName);
            if (old != null)
                fileList.Nodes.Remove(old);
        }

        /// <summary>
        /// Restores the links, dropping the name box without saving.
        /// </summary>
        private void cancelButton_Click(object sender, EventArgs e)
        {
            initButtonPanel();
        }
    }
}
