/*
 * Thin subclasses of WinForms and Telerik controls that set a few shared defaults: link colour,
 * splitter width and colour, and a zero panel border. Screens built from them therefore look
 * alike. Several classes add nothing to their base control. The extra constructor overloads chain
 * to the simpler one first, so its defaults are in place before the given values are applied.
 */
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using Telerik.WinControls.UI;

namespace GuiTemplates
{
    /// <summary>
    /// An element that may refuse to give up the focus, e.g. while it holds unsaved changes.
    /// </summary>
    public interface IFocusableGuiElement
    {
        bool LoosingFocus();
        void SetFocus();
    }

    public class TooltipTemplate : ToolTip
    {
        public TooltipTemplate(IContainer container) : base()
        {
            // Adding the tooltip to the container ties its disposal to the container; with null,
            // the caller must dispose it.
            if (container != null)
                container.Add(this);
        }
    }

    public class LinkLabelTemplate : LinkLabel
    {
        public LinkLabelTemplate()
        {
            LinkColor = TemplateColors.TELVOTRO_RED;
            AutoSize = true;
        }

        public LinkLabelTemplate(string text) : this()
        {
            Text = text;
            // PreferredSize is measured from the text, so it must be read after Text is set.
            Size = PreferredSize;
        }
    }

    public class SplitContainerTemplate : RadSplitContainer
    {
        public SplitContainerTemplate(Orientation orientation)
        {
            Orientation = orientation;
        }

        public SplitContainerTemplate(Orientation orientation, int splitterWidth, Color splitterColor) : this(orientation)
        {
            SplitterWidth = splitterWidth;
            // The splitter colour is applied as the container's back colour.
            BackColor = splitterColor;
        }
    }

    public class SplitPanelTemplate : SplitPanel
    {
    }

    public class NoInternalBordersPanel : RadPanel
    {
    }

    public class BorderlessPanel : RadPanel
    {
        public BorderlessPanel()
        {
            // A border width of 0 removes the panel's drawn frame.
            PanelElement.PanelBorder.Width = 0;
        }

        public BorderlessPanel(DockStyle dock) : this()
        {
            Dock = dock;
        }
    }

    public class RadListViewTemplate : RadListView
    {
    }

    public class AutoCompleteBoxTemplate : RadAutoCompleteBox
    {
    }
}

namespace GuiTemplates.BGSGUIDesign
{
    /// <summary>
    /// A panel that is asked before it loses the focus; by default it lets it go.
    /// </summary>
    public class TELVOTROMenuPanel : RadPanel
    {
        /// <summary>
        /// True lets the focus go; an override returns false to keep it.
        /// </summary>
        public virtual bool LoosingFocus()
        {
            return true;
        }
    }
}
