// Stand-in for Telerik.WinControls.UI.RadAutoCompleteBox: a token box. Text holds the tokens, each
// followed by Delimiter; a word typed into the input box becomes a token when the delimiter or
// Enter is typed and TokenValidating accepts it. Clicking the "x" of a removable token removes it.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using Telerik.WinControls.Data;

namespace Telerik.WinControls.UI
{
    public class RadTokenizedTextItem
    {
        public RadTokenizedTextItem(string text)
        {
            Text = text;
        }

        public string Text { get; private set; }
    }

    public class RadTokenizedTextItemCollection : IEnumerable<RadTokenizedTextItem>
    {
        internal readonly List<RadTokenizedTextItem> items = new List<RadTokenizedTextItem>();

        public event NotifyCollectionChangedEventHandler CollectionChanged;

        public int Count { get { return items.Count; } }

        public RadTokenizedTextItem this[int index] { get { return items[index]; } }

        internal void changed()
        {
            if (CollectionChanged != null)
                CollectionChanged(this, new NotifyCollectionChangedEventArgs());
        }

        public IEnumerator<RadTokenizedTextItem> GetEnumerator()
        {
            return items.GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }
    }

    public class RadTextBoxListElement
    {
        internal RadTextBoxListElement(RadTokenizedTextItemCollection items)
        {
            Items = items;
        }

        public RadTokenizedTextItemCollection Items { get; private set; }
    }

    public class TokenizedTextBlockElement
    {
        internal TokenizedTextBlockElement(RadTokenizedTextItem item)
        {
            Item = item;
            AllowRemove = true;
            BackColor = Color.FromArgb(225, 235, 245);
            ForeColor = Color.Black;
        }

        public RadTokenizedTextItem Item { get; private set; }
        public int ElementSpacing { get; set; }
        public Color BackColor { get; set; }
        public Color ForeColor { get; set; }
        public GradientStyles GradientStyle { get; set; }
        public bool AllowRemove { get; set; }
    }

    public class TextBlockFormattingEventArgs : EventArgs
    {
        public TextBlockFormattingEventArgs(object textBlock)
        {
            TextBlock = textBlock;
        }

        public object TextBlock { get; private set; }
    }

    public delegate void TextBlockFormattingEventHandler(object sender, TextBlockFormattingEventArgs e);

    public class TokenValidatingEventArgs : EventArgs
    {
        public TokenValidatingEventArgs(string text)
        {
            Text = text;
            IsValidToken = true;
        }

        public string Text { get; private set; }
        public bool IsValidToken { get; set; }
    }

    public delegate void TokenValidatingEventHandler(object sender, TokenValidatingEventArgs e);

    public class RadAutoCompleteBox : FlowLayoutPanel
    {
        private const string REMOVE_MARK = " \u00d7";
        private readonly RadTokenizedTextItemCollection items = new RadTokenizedTextItemCollection();
        private readonly TextBox input = new TextBox();
        private readonly List<Label> tokenLabels = new List<Label>();
        private bool readOnly;
        private object dataSource;

        public RadAutoCompleteBox()
        {
            Delimiter = ';';
            Height = 24;
            BackColor = Color.White;
            BorderStyle = BorderStyle.FixedSingle;
            input.BorderStyle = BorderStyle.None;
            input.Width = 80;
            input.KeyPress += input_KeyPress;
            input.KeyDown += input_KeyDown;
            input.LostFocus += (s, e) => commitInput();
            Controls.Add(input);
            TextBoxElement = new RadTextBoxListElement(items);
        }

        public event TextBlockFormattingEventHandler TextBlockFormatting;

        public event TokenValidatingEventHandler TokenValidating;

        public char Delimiter { get; set; }

        public RadTokenizedTextItemCollection Items { get { return items; } }

        public RadTextBoxListElement TextBoxElement { get; private set; }

        /// <summary>
        /// Stored only; nothing here draws it, whereas Telerik shows NullText while the box is
        /// empty.
        /// </summary>
        public string NullText { get; set; }

        public bool WordWrap { get; set; }

        /// <summary>
        /// WordWrap and Multiline are stored only and affect nothing here, unlike Telerik where
        /// they set how text breaks into lines; the FlowLayoutPanel wraps tokens by itself.
        /// </summary>
        public bool Multiline { get; set; }

        public AutoCompleteMode AutoCompleteMode
        {
            get { return input.AutoCompleteMode; }
            set { input.AutoCompleteMode = value; }
        }

        public object AutoCompleteDataSource
        {
            get { return dataSource; }
            // Only an IEnumerable<string> yields suggestions; any other value leaves the list
            // empty, while Telerik also binds other data sources through
            // AutoCompleteDisplayMember.
            set
            {
                dataSource = value;
                AutoCompleteStringCollection words = new AutoCompleteStringCollection();
                if (value is IEnumerable<string>)
                    words.AddRange(((IEnumerable<string>)value).ToArray());
                input.AutoCompleteCustomSource = words;
                input.AutoCompleteSource = AutoCompleteSource.CustomSource;
            }
        }

        public bool IsReadOnly
        {
            get { return readOnly; }
            set
            {
                readOnly = value;
                input.Visible = !value;
                showTokens();
            }
        }

        public override string Text
        {
            get { return string.Concat(items.Select(x => x.Text + Delimiter)); }
            set
            {
                items.items.Clear();
                foreach (string word in (value ?? "").Split(Delimiter))
                    if (word.Length > 0)
                        items.items.Add(new RadTokenizedTextItem(word));
                showTokens();
                items.changed();
            }
        }

        private void input_KeyPress(object sender, KeyPressEventArgs e)
        {
            if (e.KeyChar == Delimiter)
            {
                e.Handled = true;
                commitInput();
            }
        }

        private void input_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.KeyCode == Keys.Return)
            {
                e.SuppressKeyPress = true;
                commitInput();
            }
        }

        private void commitInput()
        {
            string word = input.Text;
            input.Text = "";
            if (word.Length == 0)
                return;
            TokenValidatingEventArgs validating = new TokenValidatingEventArgs(word);
            if (TokenValidating != null)
                TokenValidating(this, validating);
            if (!validating.IsValidToken)
                return;
            items.items.Add(new RadTokenizedTextItem(word));
            showTokens();
            items.changed();
        }

        private void showTokens()
        {
            SuspendLayout();
            foreach (Label label in tokenLabels)
                Controls.Remove(label);
            tokenLabels.Clear();
            foreach (RadTokenizedTextItem item in items)
            {
                TokenizedTextBlockElement block = new TokenizedTextBlockElement(item);
                if (TextBlockFormatting != null)
                    TextBlockFormatting(this, new TextBlockFormattingEventArgs(block));
                Label label = new Label();
                bool removable = block.AllowRemove && !readOnly;
                label.Text = item.Text + (removable ? REMOVE_MARK : "");
                label.AutoSize = true;
                label.BackColor = block.BackColor;
                label.ForeColor = block.ForeColor;
                label.Margin = new Padding(block.ElementSpacing, 2, block.ElementSpacing, 2);
                label.Tag = item;
                label.MouseClick += (s, e) =>
                {
                    if (removable && e.X >= label.Width - 12)
                        removeToken(item);
                    else
                        OnClick(e);
                };
                tokenLabels.Add(label);
                Controls.Add(label);
            }
            Controls.SetChildIndex(input, Controls.Count - 1);
            ResumeLayout();
        }

        private void removeToken(RadTokenizedTextItem item)
        {
            items.items.Remove(item);
            showTokens();
            items.changed();
        }

        protected override void OnHandleCreated(EventArgs e)
        {
            base.OnHandleCreated(e);
            showTokens();
        }
    }
}
