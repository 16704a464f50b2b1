/*
 * Tests the settings framework: typed properties grouped by CollectionProperty into a profile's
 * named collections, the editor items built for them, the panels that show, switch, save and
 * delete schemas, and the serializer. The constructor makes a temporary folder the working
 * directory, since some files are relative, and points KitchenSinkProfile there. It also hooks
 * RadMessageBox.Answer to record each dialog text and reply with the answer field. The assembly
 * attribute turns off parallel runs in all test classes, as tests change process-wide state.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using EnvironmentVariables;
using PropertiesManagerNS;
using PropertiesManagerNS.GUIElements;
using PropertiesManagerNS.Generic;
using PropertiesManagerNS.PropertyItems;
using PropertiesManagerNS.Serialization;
using ProteomicssGuiTemplate.RuleEditor;
using Telerik.WinControls;
using Telerik.WinControls.Enumerations;
using Telerik.WinControls.UI;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Tests
{
    /// <summary>
    /// Nested object: its note field shows up as a sub-row named Note wherever a Level is shown.
    /// </summary>
    public class Level { public StringProperty note = new StringProperty("deep", "Note"); }

    public enum Speed { Slow, Fast }

    /// <summary>
    /// A caller's own profile with every property kind; its schemas live in SchemasDir.
    /// </summary>
    public class KitchenSinkProfile : AbstractPropertiesProfile
    {
        /// <summary>
        /// Set by each test's constructor; doGetSchemasDir hands it to the base class.
        /// </summary>
        public static string SchemasDir;

        /// <summary>
        /// The group named in CollectionProperty decides where a property is listed. count defaults
        /// to 4 within 1 to 10 and ratio to 0.5 within 0 to 1, as the range messages in the tests
        /// confirm.
        /// </summary>
        [CollectionProperty("Numbers")] public IntProperty count = new IntProperty(4, "Count", null, SoftwareVersionType.AllVersions, 1, 10);
        [CollectionProperty("Numbers")] public DoubleProperty ratio = new DoubleProperty(0.5, "Ratio", null, SoftwareVersionType.AllVersions, 0, 1);
        [CollectionProperty("Texts")] public StringProperty title = new StringProperty("plain", "Title");
        /// <summary>
        /// When the value is true, the Level passed last is shown beneath it.
        /// </summary>
        [CollectionProperty("Texts")] public BoolProperty deep = new BoolProperty(false, "Deep", null, SoftwareVersionType.AllVersions, new Level());
        /// <summary>
        /// Tokens end with '$'; the constructor limits them to a and b.
        /// </summary>
        [CollectionProperty("Texts")] public StringAutoFillProperty tags = new StringAutoFillProperty("a$", "Tags");
        /// <summary>
        /// Rule pieces are separated by '$'; [ID] and [Name] are its keywords.
        /// </summary>
        [CollectionProperty("Texts")] public StringParsingRuleProperty rule = new StringParsingRuleProperty(">$[ID]$|$", "Rule", null, new[] { "[ID]", "[Name]" });
        [CollectionProperty("Picks")] public EnumProperty speed = new EnumProperty(Speed.Slow, "Speed");
        [CollectionProperty("Picks")] public StringChoiceProperty color = new StringChoiceProperty("red", "Color", null, new[] { "red", "blue" });
        [CollectionProperty("Picks")] public StringMultiSelectProperty fruits = new StringMultiSelectProperty(new[] { "apple" }, "Fruits", null, new[] { "apple", "pear" });
        [CollectionProperty("Picks")] public ObjectProperty level = new ObjectProperty(new Level(), "Level");
        [CollectionProperty("Paths")] public DirectoryProperty folder = new DirectoryProperty("", "Folder");

        public KitchenSinkProfile()
        {
            tags.setPossibleChoices(new[] { "a", "b" });
        }

        /// <summary>
        /// Visibility checks for this profile use Academic.
        /// </summary>
        protected override SoftwareVersionType getSoftwareVersion() { return SoftwareVersionType.Academic; }
        protected override string doGetSchemasDir() { return SchemasDir; }
        public override string getName() { return "Kitchen sink"; }
        public override bool allowUserSchemas() { return true; }
    }

    public class PropertiesManagerTests : IDisposable
    {
        private readonly string dir = Path.Combine(Path.GetTempPath(), "pm_" + Guid.NewGuid().ToString("N"));
        private readonly string oldCwd = Environment.CurrentDirectory;
        private readonly List<string> messages = new List<string>();
        /// <summary>
        /// The message-box hook's reply; tests set it before the action that would ask.
        /// </summary>
        private DialogResult answer = DialogResult.OK;

        public PropertiesManagerTests()
        {
            Directory.CreateDirectory(dir);
            Environment.CurrentDirectory = dir;
            KitchenSinkProfile.SchemasDir = Path.Combine(dir, "schemas");
            // The hook is static, so Dispose clears it and restores the working directory.
            RadMessageBox.Answer = (text, caption) => { messages.Add(text); return answer; };
        }

        public void Dispose()
        {
            RadMessageBox.Answer = null;
            Environment.CurrentDirectory = oldCwd;
        }

        /// <summary>
        /// Depth-first, each control before its children.
        /// </summary>
        private static IEnumerable<Control> all(Control root)
        {
            foreach (Control c in root.Controls)
            {
                yield return c;
                foreach (Control d in all(c))
                    yield return d;
            }
        }

        /// <summary>
        /// Walks up the base types because GetField never returns private fields declared on a base
        /// class; throws MissingFieldException when no type declares the name.
        /// </summary>
        internal static T field<T>(object o, string name)
        {
            for (Type t = o.GetType(); t != null; t = t.BaseType)
            {
                FieldInfo f = t.GetField(name, BindingFlags.NonPublic | BindingFlags.Public | BindingFlags.Instance);
                if (f != null)
                    return (T)f.GetValue(o);
            }
            throw new MissingFieldException(name);
        }

        /// <summary>
        /// Invokes a possibly private instance method by name; the click handlers get null for
        /// sender and event args.
        /// </summary>
        private static void call(object o, string method, params object[] args)
        {
            o.GetType().GetMethod(method, BindingFlags.NonPublic | BindingFlags.Public | BindingFlags.Instance).Invoke(o, args);
        }

        /// <summary>The editor items of one group, as the panel builds them.</summary>
        private static List<AbstractPropertyItem> items(AbstractPropertiesProfile profile, string group)
        {
            // initItems must run before buildUIObjectList. The profile enumerates its groups as
            // name and collection pairs, and an unknown group throws ArgumentException.
            profile.initItems();
            foreach (KeyValuePair<string, PropertiesCollection> c in profile)
                if (c.Key == group)
                    return c.Value.buildUIObjectList(true);
            throw new ArgumentException(group);
        }

        private static T item<T>(AbstractPropertiesProfile profile, string group) where T : AbstractPropertyItem
        {
            return items(profile, group).OfType<T>().First();
        }

        [Fact]
        public void Form1StartsWithTheGroupsOfDefaultProfile()
        {
            using (var form = new Form1())
            {
                // The profile tree is the one whose first node is a PropertyProfileNode. Opening
                // the form writes test.prop into the working directory, and the other tree lists
                // it as schema test.
                var tree = all(form).OfType<RadTreeView>().First(t => t.Nodes.Count > 0 && t.Nodes[0] is PropertyProfileNode);
                Assert.Equal(new[] { "Admin", "Management", "Preprocessing" }, tree.Nodes[0].Nodes.Select(n => n.Text));
                Assert.True(File.Exists(Path.Combine(dir, "test.prop")));
                var schemaList = all(form).OfType<RadTreeView>().First(t => t != tree);
                Assert.Equal("test", schemaList.Nodes[0].Text);
            }
        }

        [Fact]
        public void Form1ShowsTheTextTxtProfileBesideOtherSchemas()
        {
            // Two other schemas sit beside text.txt, which holds a profile with p1 set to 7.
            var other = new Form1.DefaultProfile();
            other.saveAs(Path.Combine(dir, "Alpha.prop"));
            other.saveAs(Path.Combine(dir, "Beta.prop"));
            var mine = new Form1.DefaultProfile();
            field<IntProperty>(mine, "p1").set(7);
            ProfileSerializer.serializeProfile(mine, "text.txt");
            using (var form = new Form1())
            {
                form.Show();
                Application.DoEvents();
                var schemaPanel = all(form).OfType<PropertiesSchemaPanel>().Single();
                var shown = field<AbstractPropertiesProfile>(schemaPanel, "profile");
                // The schema panel shows the text.txt profile, and no entry in its file list
                // refers to that same object.
                Assert.Equal(7, field<IntProperty>(shown, "p1").get());
                Assert.DoesNotContain(field<RadTreeView>(schemaPanel, "fileList").Nodes, n => field<AbstractPropertiesProfile>(n, "profile") == shown);
            }
        }

        [Fact]
        public void SelectingAGroupShowsItsRowsWithTheChoiceSubRows()
        {
            using (var form = new Form1())
            {
                var tree = all(form).OfType<RadTreeView>().First(t => t.Nodes.Count > 0 && t.Nodes[0] is PropertyProfileNode);
                // Selecting the group builds its rows; Username appears twice, once indented as
                // the sub-row of the chosen NONE method.
                tree.SelectedNode = tree.Nodes[0].Nodes.First(n => n.Text == "Preprocessing");
                var names = all(form).OfType<CustomTextBox>().Select(l => l.Text).ToList();
                Assert.Equal(new[] { "MZ Window", "MZ Window 2", "Processors to use:", "Selection Method", "   Username", "Username" }, names);
                Assert.Contains(all(form).OfType<RadDropDownList>(), d => d.Text == "NONE");
            }
        }

        /// <summary>A profile of the user's own: the first one made is the read-only factory schema.</summary>
        private static T editable<T>(T profile) where T : AbstractPropertiesProfile
        {
            profile.makeEditable();
            return profile;
        }

        [Fact]
        public void IntEditKeepsTheOldValueOnRangeAndParseErrors()
        {
            // The first profile made is the factory schema: editing it returns the old 4 and shows
            // the not-editable message.
            var factory = new KitchenSinkProfile();
            Assert.Equal("4", item<IntPropertyItem>(factory, "Numbers").validate("7"));
            Assert.Equal("Schema is not editable!\nCreate a new schema instead.", messages.Single());
            messages.Clear();

            var p = editable(new KitchenSinkProfile());
            var i = item<IntPropertyItem>(p, "Numbers");
            // 11 is out of range and abc is not a number, so each keeps 4 with its own message; 7
            // is stored and marks the profile as changed.
            Assert.Equal("4", i.validate("11"));
            Assert.Equal("4", i.validate("abc"));
            Assert.Equal(new[] { "Value out of Range\nValue must be between 1 and 10", "Value is not a valid Integer!" }, messages);
            Assert.Equal("7", i.validate("7"));
            Assert.Equal(7, p.count.get());
            Assert.True(p.Changed);
        }

        [Fact]
        public void DoubleEditTakesEitherDecimalSignAndRefusesOthers()
        {
            var p = editable(new KitchenSinkProfile());
            var d = item<DoublePropertyItem>(p, "Numbers");
            // A comma is taken as the decimal mark, and the typed text is returned unchanged.
            Assert.Equal("0,25", d.validate("0,25"));
            Assert.Equal(0.25, p.ratio.get());
            // Refused input returns the old value in the local decimal mark, so the comma is
            // swapped before comparing.
            Assert.Equal("0.25", d.validate("1.5").Replace(',', '.'));
            Assert.Equal("0.25", d.validate("x").Replace(',', '.'));
            Assert.Equal(new[] { "Value out of Range\nValue must be between 0 and 1", "Value is not a valid decimal number!" }, messages);
        }

        [Fact]
        public void StringEditRevertsBraces()
        {
            var p = editable(new KitchenSinkProfile());
            var s = item<StringPropertyItem>(p, "Texts");
            // A brace in the text reverts to the old value.
            Assert.Equal("plain", s.validate("a{b"));
            Assert.Equal("new", s.validate("new"));
            Assert.Equal("new", p.title.get());
        }

        [Fact]
        public void BoolToggleShowsTheTrueObjectsFieldsOnlyWhenChecked()
        {
            var p = editable(new KitchenSinkProfile());
            var b = item<BooleanPropertyItem>(p, "Texts");
            Assert.Null(b.getChoice());
            // OnClick is protected, so the click is raised by reflection; the value becomes true
            // and the Level's Note row appears.
            typeof(Control).GetMethod("OnClick", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(b.getControlElement(), new object[] { EventArgs.Empty });
            Assert.True(p.deep.get());
            Assert.Equal("Note", b.getChoice().Single().getName());
        }

        [Fact]
        public void DropDownPickSetsTheValueAndShowsItsFields()
        {
            var p = editable(new Form1.DefaultProfile());
            var m = item<MultipleChoiceItem>(p, "Preprocessing");
            var box = (RadDropDownList)m.getControlElement();
            // Sub-rows print their value before a '¦'; under NONE the username row is visible.
            Assert.Equal("demo_user", m.getChoice().Single(x => x.isVisible(SoftwareVersionType.Academic)).ToString().Split('¦')[0]);
            // Picking FIFO sets the value, and FIFO has no sub-row visible in Academic.
            box.SelectedIndex = box.Items.ToList().FindIndex(x => x.Text == "FIFO");
            Assert.Equal("FIFO", m.get().ToString());
            Assert.DoesNotContain(m.getChoice(), x => x.isVisible(SoftwareVersionType.Academic));

            var e = items(new KitchenSinkProfile(), "Picks").OfType<MultipleChoiceItem>().Single(x => x.getName() == "Speed");
            // An enum property lists its names in declaration order.
            Assert.Equal(new[] { "Slow", "Fast" }, ((RadDropDownList)e.getControlElement()).Items.Select(x => x.Text));
        }

        [Fact]
        public void CheckListSelectionBecomesTheValue()
        {
            var p = editable(new KitchenSinkProfile());
            var m = item<MultiSelectObjectCheckboxItem>(p, "Picks");
            var list = (RadListView)m.getControlElement();
            using (var form = new Form())
            {
                form.Controls.Add(list);
                form.Show();
                list.Items.Cast<ListViewDataItem>().First(x => (string)x.Value == "pear").CheckState = ToggleState.On;
                // Checking pear adds it after the default apple.
                Assert.Equal(new object[] { "apple", "pear" }, p.fruits.Selected);
            }
        }

        [Fact]
        public void FolderAcceptsOnlyAnExistingPath()
        {
            var p = editable(new KitchenSinkProfile());
            var d = item<DirectoryPropertyItem>(p, "Paths");
            // A missing folder is refused, leaving the empty default; an existing one is stored.
            Assert.Equal("", d.validate(Path.Combine(dir, "missing")));
            Assert.Equal(dir, d.validate(dir));
            Assert.Equal(dir, p.folder.get());
        }

        [Fact]
        public void ParsingRuleShowsKeywordsGreyAndTheEditorBuildsRules()
        {
            var p = new KitchenSinkProfile();
            var r = item<ParsingRulePropertyItem>(p, "Texts");
            var labels = r.parsingRuleEditor.Controls.OfType<Label>().ToList();
            // Keywords and literals become separate labels; keywords get the light grey back
            // colour and literals white.
            Assert.Equal(new[] { ">", "[ID]", "|" }, labels.Select(l => l.Text));
            Assert.Equal(System.Drawing.Color.FromArgb(240, 240, 240), labels[1].BackColor);
            Assert.Equal(System.Drawing.Color.White, labels[0].BackColor);

            // The editor's keyword set mixes ID and [Name]; adding keyword Name succeeds, Other
            // fails, and the literal a$b, which holds the '$' separator, is refused.
            var editor = new ParsingRuleEditorForm(new HashSet<string> { "ID", "[Name]" }, null, false);
            editor.ParsingRuleString = r.parsingRuleEditor.Text;
            Assert.True(editor.addPiece("Name", true));
            Assert.False(editor.addPiece("Other", true));
            Assert.False(editor.addPiece("a$b", false));
            Assert.Equal(">$[ID]$|$[Name]$", editor.ParsingRuleString);
        }

        [Fact]
        public void AutoFillRefusesDuplicateAndUnknownTokens()
        {
            var p = new KitchenSinkProfile();
            var a = item<StringAutofillPropertyItem>(p, "Texts");
            var box = (RadAutoCompleteBox)a.getControlElement();
            var input = box.Controls.OfType<TextBox>().Single();
            MethodInfo keyPress = typeof(Control).GetMethod("OnKeyPress", BindingFlags.NonPublic | BindingFlags.Instance);
            // Each word is typed and then committed by a '$' key press.
            foreach (string word in new[] { "A", "zz", "b" })
            {
                input.Text = word;
                keyPress.Invoke(input, new object[] { new KeyPressEventArgs('$') });
            }
            // A is refused as a repeat of the existing a, zz is not a choice, and b is added,
            // giving a$b$.
            Assert.Equal(new[] { "A token with the name 'A' has already been added", "'zz' is not a valid selection" }, messages);
            Assert.Equal("a$b$", p.tags.get());
        }

        [Fact]
        public void ObjectPropertyShowsTheObjectsFieldsAsSubRows()
        {
            // An ObjectProperty shows as a LabelItem with the object's fields as sub-rows.
            var l = item<LabelItem>(new KitchenSinkProfile(), "Picks");
            Assert.Equal("Note", l.getChoice().Single().getName());
        }

        [Fact]
        public void ReadOnlyModeTurnsEditorsIntoLabelsAndHidesSchemaLinks()
        {
            var p = new KitchenSinkProfile();
            // Built read-only: after selecting Numbers there is no text editor, the value 4 is a
            // grey label, and the Save As link is absent.
            using (var panel = new PropertiesProfilePanel(new AbstractPropertiesProfile[] { p }, SoftwareVersionType.Academic, true, true, true))
            {
                var tree = all(panel).OfType<RadTreeView>().First(t => t.Nodes.Count > 0 && t.Nodes[0] is PropertyProfileNode);
                tree.SelectedNode = tree.Nodes[0].Nodes.First(n => n.Text == "Numbers");
                Assert.Empty(all(panel).OfType<SemiEditableTextBox>());
                Assert.Contains(all(panel).OfType<Label>(), l => l.Text == "4" && l.ForeColor == System.Drawing.Color.Gray);
                Assert.DoesNotContain(all(panel).OfType<GuiTemplates.LinkLabelTemplate>(), l => l.Text == "Save As...");
            }
        }

        [Fact]
        public void SchemaListShowsOnlyFilesOfTheProfileType()
        {
            var p = new KitchenSinkProfile();
            // Only Mine has this profile type; Other is another type and junk is no profile, so
            // both are left out, while the factory schema is listed as well.
            p.saveAs(Path.Combine(KitchenSinkProfile.SchemasDir, "Mine.prop"));
            new Form1.DefaultProfile().saveAs(Path.Combine(KitchenSinkProfile.SchemasDir, "Other.prop"));
            File.WriteAllText(Path.Combine(KitchenSinkProfile.SchemasDir, "junk.prop"), "not a profile");
            Assert.Equal(new[] { "Mine", "TELVOTRO Factory Settings" },
                AbstractPropertiesProfile.getValidSchemaNamesList(KitchenSinkProfile.SchemasDir, typeof(KitchenSinkProfile)).OrderBy(x => x));
        }

        [Fact]
        public void SwitchingSchemaWithUnsavedChangesAsksAndSavesOrReloads()
        {
            // A profile is constructed first so that the factory schema file exists to be loaded.
            new KitchenSinkProfile();
            var p = AbstractPropertiesProfile.load(Path.Combine(KitchenSinkProfile.SchemasDir, "TELVOTRO Factory Settings.prop"));
            p.makeEditable();
            p.saveAs(Path.Combine(KitchenSinkProfile.SchemasDir, "Mine.prop"));
            var schemaPanel = new PropertiesSchemaPanel(new KitchenSinkProfile(), false);
            var list = field<RadTreeView>(schemaPanel, "fileList");
            list.SelectedNode = list.Nodes.First(n => n.Text == "Mine");
            var mine = field<AbstractPropertiesProfile>(schemaPanel, "profile");
            items(mine, "Numbers");
            ((KitchenSinkProfile)mine).count.set(9);
            Assert.True(mine.Changed);
            // The copy keeps the edited 9, and copying leaves Changed set.
            Assert.Equal(9, ((KitchenSinkProfile)mine.copy()).count.get());
            Assert.True(mine.Changed);

            // No discards the edit: the switch goes ahead and the profile reverts to the saved 4.
            answer = DialogResult.No;
            Assert.True(schemaPanel.LoosingFocus());
            Assert.Equal(4, ((KitchenSinkProfile)field<AbstractPropertiesProfile>(schemaPanel, "profile")).count.get());

            mine = field<AbstractPropertiesProfile>(schemaPanel, "profile");
            items(mine, "Numbers");
            ((KitchenSinkProfile)mine).count.set(8);
            // Cancel keeps focus and the edit; Yes saves 8 to Mine.prop and lets the switch go on.
            // Each of the three answers came from one prompt.
            answer = DialogResult.Cancel;
            Assert.False(schemaPanel.LoosingFocus());
            answer = DialogResult.Yes;
            Assert.True(schemaPanel.LoosingFocus());
            Assert.Equal(8, ((KitchenSinkProfile)AbstractPropertiesProfile.load(Path.Combine(KitchenSinkProfile.SchemasDir, "Mine.prop"))).count.get());
            Assert.Equal(3, messages.Count);
        }

        [Fact]
        public void SaveAsDeleteAndExportWorkOnSchemaFiles()
        {
            var schemaPanel = new PropertiesSchemaPanel(new KitchenSinkProfile(), false);
            var list = field<RadTreeView>(schemaPanel, "fileList");
            var factory = field<AbstractPropertiesProfile>(schemaPanel, "profile");
            Assert.False(factory.isEditable());

            // The private click handlers are called directly with a null sender and null args.
            call(schemaPanel, "saveAsButton_Click", null, null);
            // A name equal to the factory schema's is refused.
            field<RadTextBox>(schemaPanel, "input").Text = "TELVOTRO Factory Settings";
            call(schemaPanel, "okButton_Click", null, null);
            Assert.Equal("Schema with this name already exists!", messages.Last());

            field<RadTextBox>(schemaPanel, "input").Text = "Fast";
            call(schemaPanel, "okButton_Click", null, null);
            string fast = Path.Combine(KitchenSinkProfile.SchemasDir, "Fast.prop");
            Assert.True(File.Exists(fast));
            Assert.Equal("Fast", list.SelectedNode.Text);

            // Saving Fast again asks before overwriting; after Yes, the list still has a single
            // Fast node.
            call(schemaPanel, "okButton_Click", null, null);
            Assert.Equal("Do you want to overwrite the existing schema: 'Fast'?", messages.Last());
            answer = DialogResult.Yes;
            call(schemaPanel, "okButton_Click", null, null);
            Assert.Single(list.Nodes, n => n.Text == "Fast");

            list.SelectedNode = list.Nodes.First(n => n.Text == "TELVOTRO Factory Settings");
            // The factory schema cannot be removed.
            call(schemaPanel, "removeButton_Click", null, null);
            Assert.Equal("This schema can not be changed.", messages.Last());

            var copy = AbstractPropertiesProfile.load(fast);
            copy.makeEditable();
            string exported = Path.Combine(dir, "exported.prop");
            // A copy saved elsewhere loads back as editable; remove afterwards deletes Fast.prop,
            // the file the profile was loaded from.
            copy.saveAs(exported);
            Assert.True(AbstractPropertiesProfile.load(exported).isEditable());
            Assert.True(copy.remove());
            Assert.False(File.Exists(fast));
        }

        [Fact]
        public void ImportCopiesASchemaIntoTheSchemasFolder()
        {
            var source = new KitchenSinkProfile();
            source.count.set(6);
            string outside = Path.Combine(dir, "Imported.prop");
            source.saveAs(outside);
            var schemaPanel = new PropertiesSchemaPanel(new KitchenSinkProfile(), false);
            // A schema copied into the folder after the panel exists is still found by
            // getValidSchemaList, with its saved count of 6.
            File.Copy(outside, Path.Combine(KitchenSinkProfile.SchemasDir, "Imported.prop"));
            Assert.Equal(6, ((KitchenSinkProfile)AbstractPropertiesProfile.getValidSchemaList(KitchenSinkProfile.SchemasDir, typeof(KitchenSinkProfile))
                .First(x => x.getSchemaName() == "Imported")).count.get());
        }

        [Fact]
        public void SavedProfileComesBackWithTheChosenMethodAndItsUsername()
        {
            var p = new Form1.DefaultProfile();
            // The choice holds a NONE object whose own username property is saved and restored
            // with it.
            var choice = field<ChoiceProperty>(p, "selectionMethod");
            var none = (Form1.NONE)choice.get();
            none.username.set("alice");
            string file = Path.Combine(dir, "saved.prop");
            p.saveAs(file);
            var back = AbstractPropertiesProfile.load(file);
            var restored = field<ChoiceProperty>(back, "selectionMethod").get();
            Assert.IsType<Form1.NONE>(restored);
            Assert.Equal("alice", ((Form1.NONE)restored).username.get());

            // Switching the choice to the FILO object and saving restores FILO on load.
            choice.set(choice.getChoices().First(c => c is Form1.FILO));
            p.saveAs(file);
            Assert.IsType<Form1.FILO>(field<ChoiceProperty>(AbstractPropertiesProfile.load(file), "selectionMethod").get());
        }

        [Fact]
        public void SerializerRoundTripsEveryPropertyKind()
        {
            var p = new KitchenSinkProfile();
            p.count.set(9);
            p.ratio.set(0.75);
            p.title.set("t");
            p.deep.set(true);
            p.tags.set("b$");
            p.rule.set(">$[ID]$|$[Name]$;$");
            p.speed.set(Speed.Fast);
            p.color.set("blue");
            p.fruits.set(new object[] { "pear" });
            p.folder.set(dir);
            // Every kind survives a serialize and deserialize round trip; the last expected value
            // is the Level's default note, which no test sets.
            var back = (KitchenSinkProfile)ProfileSerializer.deserializeProfileFromString(ProfileSerializer.serialize(p));
            Assert.Equal(new object[] { 9, 0.75, "t", true, "b$", ">$[ID]$|$[Name]$;$", Speed.Fast, "blue", "pear", dir, "deep" },
                new object[] { back.count.get(), back.ratio.get(), back.title.get(), back.deep.get(), back.tags.get(), back.rule.get(),
                    back.speed.get(), back.color.get(), back.fruits.Selected.Single(), back.folder.get(), ((Level)back.level.get()).note.get() });
            // Broken text, a missing file and a damaged text.txt in the working folder all give
            // null.
            Assert.Null(ProfileSerializer.deserialize("{broken"));
            Assert.Null(ProfileSerializer.deserializeProfile(Path.Combine(dir, "none.prop")));
            File.WriteAllText("text.txt", "damage");
            Assert.Null(ProfileSerializer.deserializeProfile("text.txt"));
        }

        [Fact]
        public void ProfileStringListsTheVisibleSettings()
        {
            // The first line names the schema; rows use tree branches, a name already ending in
            // ':' gets another, and each value ends with '¦'.
            string text = new Form1.DefaultProfile().makeProfileString();
            Assert.StartsWith("Settings Used: test", text);
            Assert.Contains("├── Processors to use::\t4¦", text);
            Assert.Contains("│   └── Username:\tdemo_user¦", text);
        }

        [Fact]
        public void SeveralProfilesGetOneTabEach()
        {
            // One page per profile, titled by getName, in the order given.
            using (var panel = new PropertiesProfilePanel(new AbstractPropertiesProfile[] { new KitchenSinkProfile(), new Form1.DefaultProfile() }, SoftwareVersionType.Academic))
            {
                var pages = all(panel).OfType<RadPageView>().Single().Pages;
                Assert.Equal(new[] { "Kitchen sink", "General Properties" }, pages.Select(x => x.Text));
            }
        }

        [Fact]
        public void CancelledChangeKeepsTheValueAndVersionsHideProperties()
        {
            var prop = new IntProperty(1, "n", null, SoftwareVersionType.PROFESSIONAL);
            // A handler that cancels negative values makes set return false and keep 1.
            prop.ValueChanging += (s, e) => e.Cancel = (int)e.newValue < 0;
            Assert.False(prop.set(-1));
            Assert.Equal(1, prop.get());
            // A PROFESSIONAL property is hidden in Academic and shown in ULTIMATE.
            Assert.False(prop.isVisible(SoftwareVersionType.Academic));
            Assert.True(prop.isVisible(SoftwareVersionType.ULTIMATE));
            // The default output is empty for no input, otherwise the folder of the first input.
            Assert.Equal("", new InputOutputStrategy().getDefaultOutput(new string[0]));
            Assert.Equal(dir, new InputOutputStrategy().getDefaultOutput(new[] { Path.Combine(dir, "x.raw") }));
            Assert.Equal("", new SpecificOutputStrategy("").getDefaultOutput(null));

            var note = new StringProperty(null, "Note");
            Assert.True(note.set("x"));
            Assert.Equal("x", note.get());
            var fresh = new ChoiceProperty(null, "Method", null, new object[] { new Form1.NONE(), new Form1.FILO(), new Form1.FIFO() });
            var loaded = new ChoiceProperty(new Form1.FILO(), "Method", null, new object[] { new Form1.NONE() });
            // update keeps the loaded choices, FILO then NONE, and appends the fresh ones not yet
            // present, here FIFO, so the three are not repeated.
            loaded.update(fresh);
            Assert.Equal(new[] { "FILO", "NONE", "FIFO" }, loaded.getChoices().Select(c => c.ToString()));
        }

        [Fact]
        public void PanelRefreshReleasesTheItemsItReplacedAndClearDisposesEveryName()
        {
            var p = new KitchenSinkProfile();
            p.initItems();
            var numbers = p.Cast<KeyValuePair<string, PropertiesCollection>>().Single(c => c.Key == "Numbers").Value;
            using (var panel = new PropertiesPanel(SoftwareVersionType.Academic))
            {
                panel.setPropertiesCollection(numbers, false);
                panel.build();
                // Editors from the first build; two refreshes later, every one of them must be
                // disposed.
                var firstEditors = field<List<AbstractPropertyItem>>(panel, "uiElementsThatNeedDisposal").Select(i => i.getControlElement()).ToList();
                panel.triggerRefresh();
                panel.triggerRefresh();
                Assert.All(firstEditors, c => Assert.True(c.IsDisposed));
                // The left column holds one name control per property, Count and Ratio;
                // ClearItems(false) disposes both.
                var names = field<TableLayoutPanel>(panel, "left").Controls.Cast<Control>().ToList();
                Assert.Equal(2, names.Count);
                panel.ClearItems(false);
                Assert.All(names, c => Assert.True(c.IsDisposed));
            }
        }
    }
}
