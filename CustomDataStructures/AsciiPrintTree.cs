using System.Collections.Generic;
using System.Text;

namespace CustomDataStructures
{
    /// <summary>
    /// A tree of text lines that prints itself with branch characters, e.g.
    /// <code>
    /// root
    /// ├── a
    /// │   └── a1
    /// └── b
    /// </code>
    /// A node made with a checked flag prints as "[x] text" or "[ ] text".
    /// </summary>
    public class AsciiPrintTree
    {
        private readonly string text;
        private readonly List<AsciiPrintTree> nodes = new List<AsciiPrintTree>();

        public AsciiPrintTree(string text)
        {
            this.text = text;
        }

        public AsciiPrintTree(string text, bool isChecked) : this((isChecked ? "[x] " : "[ ] ") + text)
        {
        }

        public List<AsciiPrintTree> Nodes { get { return nodes; } }

        /// <summary>
        /// The tree as text, one line per node; without printRoot the root's children start the
        /// lines.
        /// </summary>
        public string Print(bool printRoot)
        {
            StringBuilder sb = new StringBuilder();
            if (printRoot)
                sb.AppendLine(text);
            for (int i = 0; i < nodes.Count; i++)
                nodes[i].print(sb, "", i == nodes.Count - 1);
            return sb.ToString();
        }

        private void print(StringBuilder sb, string indent, bool last)
        {
            sb.AppendLine(indent + (last ? "└── " : "├── ") + text);
            string childIndent = indent + (last ? "    " : "│   ");
            for (int i = 0; i < nodes.Count; i++)
                nodes[i].print(sb, childIndent, i == nodes.Count - 1);
        }

        public override string ToString()
        {
            return Print(true);
        }
    }
}
