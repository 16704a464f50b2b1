/*
 * Edits a string property as a multiline token box with autocomplete suggestions drawn from the
 * property's possible choices. Each token must be one of those choices and must not duplicate an
 * existing token, ignoring case. Whenever the token list changes, the tokens are joined back into
 * one string and written to the property. When the box is read-only, the tokens are drawn in grey
 * on the template background.
 */
using EnvironmentVariables;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using System.Media;
using Telerik.WinControls.UI;
using Telerik.WinControls;
using GuiTemplates;
using Telerik.WinControls.Data;

namespace PropertiesManagerNS.PropertyItems
{
    class StringAutofillPropertyItem : AbstractPropertyItem
    {

        private StringAutoFillProperty prop;

        private AutoCompleteBoxTemplate autocompleteBox = new AutoCompleteBoxTemplate();


        public StringAutofillPropertyItem(ref StringAutoFillProperty value, EnvironmentVariables.SoftwareVersionType softwareVersion, bool editable, string sortingKey) :
            base(value.getDescription(), softwareVersion, editable, sortingKey)
        {
            this.prop = value;

            // The same delimiter splits the initial text into tokens and joins them again in
            // Items_CollectionChanged.
            autocompleteBox.Delimiter = this.prop.getDelimiter();
            autocompleteBox.Text = this.prop.get();

            autocompleteBox.AutoCompleteDataSource = value.getPossibleChoices();

            autocompleteBox.AutoCompleteMode = AutoCompleteMode.Suggest;
            // Triples the template's default height, and word wrap with multiline lets tokens
            // spill onto extra lines.
            autocompleteBox.Height *= 3;
            autocompleteBox.NullText = value.NullText;
            autocompleteBox.WordWrap = true;
            autocompleteBox.Multiline = true;
            autocompleteBox.TokenValidating += AutocompleteBox_TokenValidating;
            autocompleteBox.TextBoxElement.Items.CollectionChanged += Items_CollectionChanged;
            autocompleteBox.TextBlockFormatting += AutocompleteBox_TextBlockFormatting;
        }

        private void AutocompleteBox_TextBlockFormatting(object sender, TextBlockFormattingEventArgs e)
        {
            // Only applies while the box is read-only; editable boxes are not restyled here.
            if (autocompleteBox.IsReadOnly && e.TextBlock is TokenizedTextBlockElement)
            {
                 ((TokenizedTextBlockElement)e.TextBlock).GradientStyle = Telerik.WinControls.GradientStyles.Solid;
                 ((TokenizedTextBlockElement)e.TextBlock).BackColor = TemplateColors.BACKCOLOR;
                 ((TokenizedTextBlockElement)e.TextBlock).ForeColor = Color.Gray;
            }
        }

        public override string getName()
        {
            return prop.getName();
        }

        void Items_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            string text = "";
            // Every token is followed by the delimiter, including the last one: with delimiter
            // ';', tokens a and b give 'a;b;', and with no tokens the value becomes empty.
            foreach (string word in autocompleteBox.Items.Select(x => x.Text))
	        {
		       text += word + autocompleteBox.Delimiter;
	        }
            setValue(text);
        }

        void AutocompleteBox_TokenValidating(object sender, TokenValidatingEventArgs e)
        {         
            // The comparison ignores case, so adding 'Foo' is refused when 'foo' is already a
            // token.
            HashSet<string> items = new HashSet<string>(autocompleteBox.Items.Select(x => x.Text), StringComparer.OrdinalIgnoreCase);
           
                if (!string.IsNullOrEmpty(e.Text))
                {
                    if (items.Contains(e.Text))
                    {
                        RadMessageBox.Show("A token with the name '" + e.Text + "' has already been added");

                        e.IsValidToken = false;
                        return;
                    }
                    else if (!((HashSet<string>)autocompleteBox.AutoCompleteDataSource).Contains(e.Text))
                    {
                        // Membership is checked against the set assigned as data source from
                        // getPossibleChoices.
                        RadMessageBox.Show(autocompleteBox.FindForm(), "'" + e.Text + "' is not a valid selection", "Invalid Selection", MessageBoxButtons.OK, RadMessageIcon.Info);

                        e.IsValidToken = false;
                        return;
                    }
                    
                }
                else
                {
                    // Empty text is accepted without checks.
                    e.IsValidToken = true;
                }
        }

        private void setValue(string newValue)
        {
           // Trim strips only whitespace, so a trailing ';' from the join stays; with a space
           // delimiter, 'a b ' becomes 'a b'.
           newValue = newValue.Trim();
           this.prop.set(newValue);
        }

        public override void Dispose()
        {
            if (autocompleteBox != null)
            {
                autocompleteBox.Dispose();
                autocompleteBox  = null;
            }
        }

        public override object get()
        {
            return prop.get();
        }

        public override Control getControlElement()
        {
            return autocompleteBox;
        }

        public override bool visible(EnvironmentVariables.SoftwareVersionType softwareVersion)
        {
            return prop.isVisible(softwareVersion);
        }
    }
}
