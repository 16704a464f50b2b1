/*
 * Shows one tab per properties profile in a Telerik page view, each tab holding a
 * PropertiesProfileTabPanel built from this panel's software version, read-only flag and schema
 * options. The constructor stores those options before setProfiles creates the tabs, because
 * addProfilePage reads them for every new tab. Switching tabs is gated: if the selected page is an
 * IFocusableGuiElement, its LoosingFocus must return true before another page is selected. Each
 * tab panel's node-added event is forwarded through this panel's PropertyCollectionNodeAdded, and
 * rebuild is passed on to every profile tab panel.
 */
using EnvironmentVariables;
using GuiTemplates;
using GuiTemplates.BGSGUIDesign;
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using Telerik.WinControls.UI;

namespace PropertiesManagerNS.GUIElements
{
    public class PropertiesProfilePanel : TELVOTROMenuPanel
    {
        private RadPageView profileTabs = new RadPageView();
        private SoftwareVersionType softwareVersion = SoftwareVersionType.UNKNOWN;
        private bool readonlyMode = false;

        /// <summary>
        /// Combined with each profile's allowUserSchemas in addProfilePage, so a tab shows schemas
        /// only when both the profile and this panel allow it; allowCreatingSchemas works the same
        /// way for creating them.
        /// </summary>
        private bool showSchemas = true;
        private bool allowCreatingSchemas = true;

        /// <summary>
        /// Holds the tab panels made by addProfilePage, in order. rebuild walks only this list, so
        /// pages added through addCustomPages are never rebuilt.
        /// </summary>
        private List<PropertiesProfileTabPanel> profilePanels = new List<PropertiesProfileTabPanel>();

        /// <summary>
        /// Raised with the newly selected page, or null if none is selected, and also when
        /// addCustomPages raises it by hand.
        /// </summary>
        public event EventHandler<RadPageViewPage> SelectedPageChanged;
        
        /// <summary>
        /// Initialize the properties profile panel
        /// </summary>
        /// <param name="profiles"></param>
        /// <param name="softwareVersion"></param>
        /// <param name="showSchemas"></param>
        /// <param name="allowCreatingSchemas"></param>
        /// <param name="readonlyMode"></param>
        public PropertiesProfilePanel(
            AbstractPropertiesProfile[] profiles,
            SoftwareVersionType softwareVersion,
            bool showSchemas = true,
            bool allowCreatingSchemas = true,
            bool readonlyMode = false)
            : base()
        {
            profileTabs.Dock = DockStyle.Fill;

            this.readonlyMode = readonlyMode;
            this.showSchemas = showSchemas;
            this.allowCreatingSchemas = allowCreatingSchemas;
            this.softwareVersion = softwareVersion;

            // The strip element is needed for the transparent background and the scroll buttons
            // below, so this code relies on the page view using its strip view.
            RadPageViewStripElement stripElement = profileTabs.ViewElement as RadPageViewStripElement;
            profileTabs.ViewElement.ContentArea.BackColor = TemplateColors.BACKCOLOR;
            stripElement.BackColor = System.Drawing.Color.Transparent;
            profileTabs.BackColor = System.Drawing.Color.Transparent;
            profileTabs.ViewElement.ContentArea.Padding = new Padding(0);
            profileTabs.ViewElement.ContentArea.BorderColor = TemplateColors.BORDER_DARK;
            // Only the scroll buttons are set, so a long row of profile tabs scrolls and no close
            // or item-list button is shown.
            stripElement.StripButtons = StripViewButtons.LeftScrollButton | StripViewButtons.RightScrollButton;
            base.PanelElement.PanelBorder.Width = 0;

            profileTabs.SelectedPageChanging += profileTabs_SelectedPageChanging;
            profileTabs.SelectedPageChanged += profileTabs_SelectedPageChanged;

            // Runs after the option fields are set, since addProfilePage reads them for each tab.
            setProfiles(profiles);

            // setProfiles removes the page view from Controls before filling it, so it is added
            // here once the tabs exist.
            this.Controls.Add(profileTabs);
        }

        void profileTabs_SelectedPageChanged(object sender, EventArgs e)
        {
            if (SelectedPageChanged != null)
                SelectedPageChanged(this, profileTabs.SelectedPage);
        }

        void profileTabs_SelectedPageChanging(object sender, RadPageViewCancelEventArgs e)
        {
            // When the page's LoosingFocus returns false, Cancel keeps the current tab selected.
            // Pages that don't implement IFocusableGuiElement never block a switch.
            if (profileTabs.SelectedPage != null && profileTabs.SelectedPage is IFocusableGuiElement)
                e.Cancel = !((IFocusableGuiElement)profileTabs.SelectedPage).LoosingFocus();
        }

        public void rebuild()
        {
            foreach (PropertiesProfileTabPanel panel in profilePanels)
                panel.rebuild();
        }

        /// <summary>
        /// Set the profilePages
        /// </summary>
        /// <param name="profiles"></param>
        private void setProfiles(AbstractPropertiesProfile[] profiles)
        {
            // A null array leaves the existing tabs untouched.
            if (profiles != null)
            {
                this.Controls.Remove(this.profileTabs);

                if (profilePanels != null)
                {
                    // Unsubscribing stops the replaced panels' events from still reaching this
                    // panel.
                    foreach (PropertiesProfileTabPanel panel in this.profilePanels)
                        panel.PropertyCollectionNodeAdded -= PropertiesProfilePanel_PropertyCollectionNodeAdded;
                }

                this.profilePanels.Clear();
                // Clearing the pages also drops any custom pages added through addCustomPages.
                this.profileTabs.Pages.Clear();
                
                for (int i = 0; i < profiles.Length; i++)
                    this.addProfilePage(profiles[i]);
               

            }
        }

        /// <summary>
        /// adds a page defining an AbstractProfile as a tab page
        /// </summary>
        /// <param name="profile"></param>
        public void addProfilePage(AbstractPropertiesProfile profile, HashSet<string> exclusionList = null)
        {            
            // Showing schemas and creating them each need both the profile's allowUserSchemas and
            // the matching panel flag. exclusionList is passed on unchanged.
            PropertiesProfileTabPanel panel = new PropertiesProfileTabPanel(profile, softwareVersion, profile.allowUserSchemas() && showSchemas, profile.allowUserSchemas() && allowCreatingSchemas, readonlyMode, null, exclusionList);
            panel.PropertyCollectionNodeAdded += PropertiesProfilePanel_PropertyCollectionNodeAdded;
            this.profilePanels.Add(panel);
            this.profileTabs.Pages.Add(new PropertiesProfileTabPage(panel));

            // With a single profile the tab strip is collapsed and the padding removed, so the
            // lone panel fills the area. Adding a second profile makes the strip visible again
            // with a padding of 5.
            if (profileTabs.Pages.Count == 1)
            {
                ((RadPageViewStripElement)profileTabs.ViewElement).ItemContainer.Visibility = Telerik.WinControls.ElementVisibility.Collapsed;
                profileTabs.ViewElement.Padding = new Padding(0);
            }
            else
            {
                ((RadPageViewStripElement)profileTabs.ViewElement).ItemContainer.Visibility = Telerik.WinControls.ElementVisibility.Visible;
                profileTabs.ViewElement.Padding = new Padding(5);
            }
        }

        /// <summary>
        /// Passes on the original tab panel as sender, not this panel.
        /// </summary>
        private void PropertiesProfilePanel_PropertyCollectionNodeAdded(object sender, PropertyCollectionNode e)
        {
            if (PropertyCollectionNodeAdded != null)
                PropertyCollectionNodeAdded(sender, e);
        }

        /// <summary>
        /// Adds a radpageviewpage with custom content
        /// </summary>
        /// <param name="customPage"></param>
        public void addCustomPages(RadPageViewPage customPage)
        {
            // The strip is made visible whatever the page count, so one profile plus one custom
            // page still shows tabs. The handler is then called by hand with null event args,
            // which it doesn't read.
            profileTabs.Pages.Add(customPage);
            ((RadPageViewStripElement)profileTabs.ViewElement).ItemContainer.Visibility = Telerik.WinControls.ElementVisibility.Visible;
            profileTabs_SelectedPageChanged(profileTabs, null);
        }

        /// <summary>
        /// Asks the selected page whether focus may leave. If there are no pages or the selected
        /// one isn't an IFocusableGuiElement, the base panel decides.
        /// </summary>
        public override bool LoosingFocus()
        {
            if (profileTabs.Pages.Count > 0 && profileTabs.SelectedPage is IFocusableGuiElement)
                return ((IFocusableGuiElement)profileTabs.SelectedPage).LoosingFocus();
            return base.LoosingFocus();
        }

        public event EventHandler<PropertyCollectionNode> PropertyCollectionNodeAdded;

        /// <summary>
        /// Wraps a tab panel in a page titled with its profile's name and passes rebuild, schema
        /// and focus calls through to it.
        /// </summary>
        public class PropertiesProfileTabPage : RadPageViewPage, IFocusableGuiElement
        {
            private PropertiesProfileTabPanel panel;
            public PropertiesProfileTabPage(PropertiesProfileTabPanel panel)
                : base()
            {
                this.panel = panel;
                this.Dock = DockStyle.Fill;
                this.Controls.Add(panel);
                this.Text = panel.getProfile().getName();
            }
            public void rebuild()
            {
                panel.rebuild();
            }
            public void setDefaultSchema(string name)
            {
                panel.setDefaultSchema(name);
            }
            public AbstractPropertiesProfile getProfile()
            {
                return panel.getProfile();
            }
                        
            public bool LoosingFocus()
            {
                return this.panel.LoosingFocus();
            }

            public void SetFocus()
            {
            }
        }
    }
}
