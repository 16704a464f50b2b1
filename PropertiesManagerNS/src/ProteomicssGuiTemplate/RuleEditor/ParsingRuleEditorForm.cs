using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;

namespace ProteomicssGuiTemplate.RuleEditor
{
    /// <summary>
    /// Dialog that edits a parsing rule: a list of pieces, each a "[keyword]" token or a literal
    /// separator, written as one string with every piece followed by '$' (e.g. "&gt;$[ID]$|$").
    /// Keywords come from the given set; with allowCustomToken any "[name]" may be typed as well.
    /// OK closes with DialogResult.OK and the edited rule in ParsingRuleString.
    /// </summary>
    public class ParsingRuleEditorForm : Form
    {
        private const char DELIMITER = '$';
        private readonly ListBox pieces = new ListBox();
        private readonly ComboBox keywordBox = new ComboBox();
        private readonly TextBox separatorBox = new TextBox();
        private readonly Label preview = new Label();
        private readonly bool allowCustomToken;

        /// <param name="keywords">the keywords offered, with or without brackets</param>
        /// <param name="context">not used; callers pass null</param>
        /// <param name="allowCustomToken">whether keywords outside the set may be typed</param>
        public ParsingRuleEditorForm(HashSet<string> keywords, object context, bool allowCustomToken)
        {
            this.allowCustomToken = allowCustomToken;
            Size = new Size(460, 360);
            FormBorderStyle = FormBorderStyle.FixedDialog;
            MinimizeBox = false;
            MaximizeBox = false;

            keywordBox.DropDownStyle = allowCustomToken ? ComboBoxStyle.DropDown : ComboBoxStyle.DropDownList;
            keywordBox.Items.AddRange(keywords.Select(toKeyword).Distinct().OrderBy(x => x).ToArray());
            pieces.SelectionMode = SelectionMode.One;

            TableLayoutPanel layout = new TableLayoutPanel { Dock = DockStyle.Fill, ColumnCount = 2, Padding = new Padding(6) };
            layout.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 100));
            layout.ColumnStyles.Add(new ColumnStyle(SizeType.Absolute, 130));
            layout.RowStyles.Add(new RowStyle(SizeType.Percent, 100));
            pieces.Dock = DockStyle.Fill;
            layout.Controls.Add(pieces, 0, 0);

            FlowLayoutPanel actions = new FlowLayoutPanel { Dock = DockStyle.Fill, FlowDirection = FlowDirection.TopDown };
            keywordBox.Width = 120;
            separatorBox.Width = 120;
            actions.Controls.Add(keywordBox);
            actions.Controls.Add(button("Add keyword", (s, e) => addPiece(keywordBox.Text, true)));
            actions.Controls.Add(separatorBox);
            actions.Controls.Add(button("Add separator", (s, e) => addPiece(separatorBox.Text, false)));
            actions.Controls.Add(button("Remove", (s, e) => removePiece()));
            actions.Controls.Add(button("Move up", (s, e) => movePiece(-1)));
            actions.Controls.Add(button("Move down", (s, e) => movePiece(1)));
            layout.Controls.Add(actions, 1, 0);

            preview.Dock = DockStyle.Fill;
            preview.AutoEllipsis = true;
            layout.Controls.Add(preview, 0, 1);
            FlowLayoutPanel okCancel = new FlowLayoutPanel { Dock = DockStyle.Fill, AutoSize = true };
            Button ok = button("OK", (s, e) => { DialogResult = DialogResult.OK; Close(); });
            Button cancel = button("Cancel", (s, e) => { DialogResult = DialogResult.Cancel; Close(); });
            okCancel.Controls.Add(ok);
            okCancel.Controls.Add(cancel);
            layout.Controls.Add(okCancel, 1, 1);
            AcceptButton = ok;
            CancelButton = cancel;
            Controls.Add(layout);
        }

        private static Button button(string text, EventHandler click)
        {
            Button b = new Button { Text = text, Width = 120 };
            b.Click += click;
            return b;
        }

        private static string toKeyword(string word)
        {
            word = word.Trim();
            if (!word.StartsWith("["))
                word = "[" + word;
            if (!word.EndsWith("]"))
                word += "]";
            return word;
        }

        /// <summary>
        /// The rule as edited: every piece followed by '$'.
        /// </summary>
        public string ParsingRuleString
        {
            get { return string.Concat(pieces.Items.Cast<string>().Select(x => x + DELIMITER)); }
            set
            {
                pieces.Items.Clear();
                foreach (string piece in (value ?? "").Split(DELIMITER))
                    if (piece.Length > 0)
                        pieces.Items.Add(piece);
                preview.Text = ParsingRuleString;
            }
        }

        /// <summary>
        /// Adds a piece after the selected one (or at the end). A keyword outside the offered set
        /// is refused unless custom tokens are allowed; a separator may not hold '$'.
        /// </summary>
        public bool addPiece(string text, bool keyword)
        {
            if (string.IsNullOrEmpty(text) || text.IndexOf(DELIMITER) >= 0 || (keyword && text.Trim().Trim('[', ']').Length == 0))
                return false;
            if (keyword)
            {
                text = toKeyword(text);
                if (!allowCustomToken && !keywordBox.Items.Contains(text))
                    return false;
            }
            int index = pieces.SelectedIndex >= 0 ? pieces.SelectedIndex + 1 : pieces.Items.Count;
            pieces.Items.Insert(index, text);
            pieces.SelectedIndex = index;
            preview.Text = ParsingRuleString;
            return true;
        }

        private void removePiece()
        {
            int index = pieces.SelectedIndex;
            if (index < 0)
                return;
            pieces.Items.RemoveAt(index);
            pieces.SelectedIndex = Math.Min(index, pieces.Items.Count - 1);
            preview.Text = ParsingRuleString;
        }

        private void movePiece(int step)
        {
            int index = pieces.SelectedIndex, target = index + step;
            if (index < 0 || target < 0 || target >= pieces.Items.Count)
                return;
            object piece = pieces.Items[index];
            pieces.Items.RemoveAt(index);
            pieces.Items.Insert(target, piece);
            pieces.SelectedIndex = target;
            preview.Text = ParsingRuleString;
        }
    }
}
