/*
 * Opens a window that shows one properties profile in a docked panel. It uses the profile read
 * from "text.txt" when deserialization returns one, and otherwise a built-in demo profile. The
 * demo profile keeps its settings as private property fields tagged with a collection attribute,
 * and builds in its constructor a choice property over three selection-method objects. One of
 * those choices carries a property field of its own, which becomes the choice's sub collection
 * while it is the selected value.
 */
using EnvironmentVariables;
using PropertiesManagerNS.GUIElements;
using PropertiesManagerNS.Serialization;
using System;
using System.Windows.Forms;

namespace PropertiesManagerNS
{
    internal partial class Form1 : Form
    {
        private string[] keys = { "Peak Detection", "RT Recalibration", "Preprocessing", "Scoring", "Validation", "Logging", "Generel", "Analysis", "Pipeline" };

        public Form1()
        {
            InitializeComponent();
            AbstractPropertiesProfile p = new DefaultProfile();
            // A null result keeps the demo profile built on the line above.
            var loadedProfile = ProfileSerializer.deserializeProfile("text.txt");
            if (loadedProfile != null)
                p = loadedProfile;
            // The panel takes an array of profiles, here holding just one, and the Academic
            // version, against which property visibility is checked.
            var panel = new PropertiesProfilePanel(new AbstractPropertiesProfile[] { p }, SoftwareVersionType.Academic);

            // Fill docking makes the panel take the whole client area of the form and resize with
            // it.
            panel.Dock = DockStyle.Fill;
            Controls.Add(panel);
        }

        #region Designer

        #region Fields

        private System.ComponentModel.IContainer components = null;

        #endregion Fields

        #region Methods

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">
        /// true if managed resources should be disposed; otherwise, false.
        /// </param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Text = "Form1";
        }

        #endregion Windows Form Designer generated code

        #endregion Methods

        #endregion Designer

        /// <summary>
        /// ChoiceProperty.doUpdate tells choices apart by their full type name, so each choice
        /// needs its own class. ToString gives the text shown and written for the choice.
        /// </summary>
        public class FIFO : SelectionMethod { public override String ToString() { return "FIFO"; } };

        public class NONE : SelectionMethod
        {
            /// <summary>
            /// While NONE is selected, reflection over its fields puts this username into the
            /// choice's sub collection. FIFO and FILO declare no property fields, so they add
            /// nothing.
            /// </summary>
            public StringProperty username = new StringProperty("demo_user", "Username");
            public override String ToString() { return "NONE"; }

        }

        public class FILO : SelectionMethod { public override String ToString() { return "FILO"; } }

        /// <summary>
        /// A example for a Profile with properties.
        /// DefaultProfile implements a profile
        /// that can be enabled.
        /// </summary>
        public class DefaultProfile : AbstractPropertiesProfile
        {
            /// <summary>
            /// Left unassigned here because its choices are instances created in the constructor.
            /// </summary>
            [CollectionProperty("Preprocessing", null, true)]
            private ChoiceProperty selectionMethod;

            [CollectionProperty("Preprocessing", null, true)]
            private IntProperty p1 = new IntProperty(4, "Processors to use:");

            [CollectionProperty("Preprocessing", null, true)]
            private StringProperty username = new StringProperty("", "Username");

            [CollectionProperty("Preprocessing", null, true)]
            private DoubleProperty mzWindow = new DoubleProperty(2.5, "MZ Window");

            [CollectionProperty("Preprocessing", null, true)]
            private DoubleProperty mzWindow2 = new DoubleProperty(1.5, "MZ Window 2");

            [CollectionProperty("Management", null, true)]
            private DoubleProperty buffer = new DoubleProperty(5.1, "Buffer");

            [CollectionProperty("Management", null, true)]
            private BoolProperty multicore = new BoolProperty(true, "Use Multicore");



            public DefaultProfile()
                : base()
            {
                SelectionMethod none = new NONE();
                SelectionMethod filo = new FILO();
                SelectionMethod fifo = new FIFO();
                var choices = new System.Collections.Generic.List<object>();
                choices.Add(none);
                choices.Add(filo);
                choices.Add(fifo);

                // none is both the initial value and part of the array, so the ChoiceProperty
                // constructor keeps the given order [NONE, FILO, FIFO] and does not add none a
                // second time.
                selectionMethod = new ChoiceProperty(none, "Selection Method", null, choices.ToArray());
            }

            protected override void init()
            {

            }


            protected override SoftwareVersionType getSoftwareVersion()
            {
                return SoftwareVersionType.TestedAndPassed;
            }


            public override String defaultDestination()
            {
                return "test.prop";
            }

            public override String getName()
            {
                return "General Properties";
            }

            public override bool allowUserSchemas()
            {
                return true;
            }

            /// <summary>
            /// A relative path, so schemas are resolved against the process's current working
            /// directory.
            /// </summary>
            protected override String doGetSchemasDir()
            {
                return ".";
            }
        }
    }
}
