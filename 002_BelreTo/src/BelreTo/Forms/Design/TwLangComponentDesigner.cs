/*
 * A designer for TwLanguageComponent that adds a context-menu verb to export the designed form's
 * translatable text to an XML file. Initialize records the designer host's root form and root
 * class name. The verb then offers a save dialog and passes that form, plus the types listed on
 * the component, to LanguageManager.WriteLanguageXml. The verb list is built once and cached.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.ComponentModel.Design;
using System.ComponentModel;
using BelreTo.Controls;
using BelreTo.Interface;

namespace BelreTo.Forms.Design
{
    public class TwLangComponentDesigner : System.ComponentModel.Design.ComponentDesigner
    {
        private DesignerVerbCollection _designerVerbCollection;
        private Form _rootComponent;
        private IComponent _fieldComponent;
        private String _rootComponentClassName;

        public override void Initialize(IComponent component)
        {
            _fieldComponent = component;
            base.Initialize(component);
            IDesignerHost host = GetService(typeof(IDesignerHost)) as IDesignerHost;
            // The class name becomes the default file name, so a root class named MainForm gives
            // MainForm.xml.
            _rootComponentClassName = host.RootComponentClassName;
            _rootComponent = host.RootComponent as Form;
            // The export needs a Form root, so any other kind of root component stops
            // initialization here.
            if (_rootComponent == null)
                throw new ApplicationException("The root component has already been set.");
        }


        
        public override DesignerVerbCollection Verbs
        {
            get
            {
                // The verb list is created on first access and the same collection is returned
                // afterwards.
                if (_designerVerbCollection == null)
                {
                    _designerVerbCollection = new DesignerVerbCollection();

                    _designerVerbCollection.Add(new DesignerVerb("Vc add this window",
                        new EventHandler(this.ShowHelpOnVerb)));

                    // Index 0 is the only verb in the collection.
                    _designerVerbCollection[0].Enabled = true;
                    _designerVerbCollection[0].Visible = true;
                }

                return _designerVerbCollection;
            }
        }

        private void ShowHelpOnVerb(object sender, EventArgs e)
        {
            System.Windows.Forms.MessageBox.Show("Vc is not saved", "Error", MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
            string controlText = "";
            controlText = AppendControlText(_rootComponent, controlText);
            SaveFileDialog dialog = new SaveFileDialog();
            dialog.FileName = _rootComponentClassName + ".xml";

            // The export is written only when the dialog is confirmed, and cancelling it writes
            // nothing.
            if (dialog.ShowDialog() == DialogResult.OK)
            {

                List<Form> forms = new List<Form>();
                forms.Add(_rootComponent);

                List<Type> translationTypes = GetTranslationTypes();
                TwLanguage.LanguageManager.WriteLanguageXml(dialog.FileName, forms, translationTypes, true);
            }
        }

        private List<Type> GetTranslationTypes()
        {
            List<Type> translationTypes = new List<Type>();

            // The cast depends on this designer being attached only to TwLanguageComponent,
            // through its Designer attribute.
            string[] translationStringsTypes = ((TwLanguageComponent)Component).TranslationStringsTypes;
            if (translationStringsTypes != null)
            {
                foreach (string translationStringsType in translationStringsTypes)
                {
                    // A name without an assembly qualifier is found only in the executing assembly
                    // or the core library.
                    Type type = Type.GetType(translationStringsType);
                    // An unresolved name is reported in a message box and skipped, and the
                    // remaining names are still processed.
                    if (type == null)
                    {
                        MessageBox.Show("Could not find type: " + translationStringsType + " It will not be exported or used to translate.", "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
                        continue;
                    }

                    translationTypes.Add(type);
                }
            }
            return translationTypes;
        }



        /// <summary>
        /// Walks the control tree depth-first and appends each child's Text on its own line, with a
        /// parent's text placed before its children's text.
        /// </summary>
        private String AppendControlText(Control control, string controlText)
        {
            foreach (Control childControl in control.Controls)
            {
                controlText = controlText + childControl.Text + Environment.NewLine;

                controlText = AppendControlText(childControl, controlText);
            }

            return controlText;
        }
    }
}
