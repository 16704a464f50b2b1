/*
 * Shows a parsing rule property as a read-only token box and edits it through a modal Parsing Rule
 * Editor dialog opened by clicking the box. The dialog gets the property's choices plus any
 * keywords already in the current text; on OK the property is set and the box is reloaded from the
 * property's value. Tokens are styled as they are drawn: text matching
 * StringParsingRuleProperty.KEYWORDREGEX gets a light grey background, while other text is white
 * and cannot be removed from the box.
 */
using EnvironmentVariables;
using ProteomicssGuiTemplate.RuleEditor;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Drawing;
using Telerik.WinControls.UI;
using System.Windows.Forms;

namespace PropertiesManagerNS.PropertyItems
{
    public class ParsingRulePropertyItem: AbstractPropertyItem
    {
        /// <summary>
        /// Background for tokens that match the keyword pattern.
        /// </summary>
        private static Color TOKENCOLOR = Color.FromArgb(240, 240, 240);

        private StringParsingRuleProperty prop;

        public RadAutoCompleteBox parsingRuleEditor = new RadAutoCompleteBox();

        public ParsingRulePropertyItem(ref StringParsingRuleProperty prop, SoftwareVersionType softwareVersion, bool editable, string sortingKey)
            : base(prop.getDescription(), softwareVersion, editable, sortingKey)
        {
            this.prop = prop;

            // The box splits its text into tokens on the property's delimiter, which
            // getAllKeywords reuses.
            parsingRuleEditor.Delimiter = StringParsingRuleProperty.DELIMITER;
            this.parsingRuleEditor.TextBlockFormatting += new Telerik.WinControls.UI.TextBlockFormattingEventHandler(parsingRuleEditor_TextBlockFormatting);

            // Set parsingRule text
            this.parsingRuleEditor.Text = prop.get().ToString();
            // Typing is blocked; the only way to change the rule is the dialog opened in
            // parsingRuleEditor_Click.
            this.parsingRuleEditor.IsReadOnly = true;
            this.parsingRuleEditor.Click += new EventHandler(parsingRuleEditor_Click);
        }

        public override Control getControlElement()
        {
            return this.parsingRuleEditor;
        }

        public override object get()
        {
            return this.prop.get();
        }

        public override string getName()
        {
            return this.prop.getName();
        }

        public override bool visible(SoftwareVersionType softwareVersion)
        {
            return this.prop.isVisible(softwareVersion);
        }
        public override bool enabled(SoftwareVersionType softwareVersion)
        {
            return this.prop.isVisible(softwareVersion);
        }

        public override void Dispose()
        {
            if (parsingRuleEditor != null)
            {
                parsingRuleEditor.Dispose();
                parsingRuleEditor = null;
            }
        }

        void parsingRuleEditor_Click(object sender, EventArgs e)
        {
            // The using block disposes the dialog after it closes, whatever the result.
            using (ParsingRuleEditorForm parsingRuleEditorWindow = new ParsingRuleEditorForm(getAllKeywords(), null, prop.AllowCustomToken))
            {
                parsingRuleEditorWindow.Icon = parsingRuleEditor.FindForm().Icon;
                parsingRuleEditorWindow.Text = "Parsing Rule Editor";
                parsingRuleEditorWindow.ShowInTaskbar = false;
                parsingRuleEditorWindow.ParsingRuleString = parsingRuleEditor.Text;
                parsingRuleEditorWindow.StartPosition = FormStartPosition.CenterParent;
                DialogResult result = parsingRuleEditorWindow.ShowDialog(parsingRuleEditor.FindForm());
                if (result == DialogResult.OK)
                {
                    prop.set(parsingRuleEditorWindow.ParsingRuleString);
                    // Reloaded from the property rather than from the dialog, so the box shows
                    // what set actually stored; Cancel leaves both untouched.
                    this.parsingRuleEditor.Text = prop.get().ToString();
                }
            }
        }

        HashSet<string> getAllKeywords()
        {
            // Union of two sources, so keywords parsed from the current text stay available in the
            // dialog even if they are not among the property's choices.
            HashSet<string> allKeywords = new HashSet<string>(prop.getChoices().Select(x => x.ToString()));
            allKeywords.UnionWith(StringParsingRuleProperty.getAllKeywords(parsingRuleEditor.Text, parsingRuleEditor.Delimiter));
            return allKeywords;
        }


        void parsingRuleEditor_TextBlockFormatting(object sender, TextBlockFormattingEventArgs e)
        {
            if (e.TextBlock is TokenizedTextBlockElement)
            { 
                TokenizedTextBlockElement t = ((TokenizedTextBlockElement)e.TextBlock);
                t.ElementSpacing = 1;
                // AllowRemove is only changed for text that does not match the keyword pattern.
                if (!StringParsingRuleProperty.KEYWORDREGEX.IsMatch(t.Item.Text))
                {
                    t.BackColor = Color.White;
                    t.GradientStyle = Telerik.WinControls.GradientStyles.Solid;
                    t.AllowRemove = false;
            
                } else
                {
                    t.BackColor = TOKENCOLOR;
                    t.GradientStyle = Telerik.WinControls.GradientStyles.Solid;
                }
                
            }
        }
    }
}
