/*
 * A design-time component that stores translation settings on a form for its designer to read when
 * exporting: the names of types whose strings should be exported, and a registry product id. The
 * constructor adds the component to the form's container before creating its own inner container,
 * which Dispose later releases.
 */
using System.Windows.Forms ;
using BelreTo.Forms.Design;
using System.ComponentModel;
using BelreTo.Interface;
using BelreTo.Data;

namespace BelreTo.Controls
{
    [Designer(typeof(TwLangComponentDesigner))]
    public  class TwLanguageComponent : Component { 
         private TwLanguage.RegistryLanguageProductId _productId;
         private IContainer components;

        /// <summary>
        /// Adding itself to the container gives the component a site and lets the container dispose
        /// it together with the rest of the form's components.
        /// </summary>
        public TwLanguageComponent(IContainer container)
        {
            container.Add(this);
            InitializeComponent();
        }

        /// <summary>
        /// Each entry is resolved with Type.GetType by the designer, so it must be a name that
        /// Type.GetType can find. A null array is allowed, and the designer then exports no extra
        /// types.
        /// </summary>
        [Browsable(true)]
        [Bindable(true)]
        [EditorBrowsable(EditorBrowsableState.Always)]
        [Description("Enter list of types which contains string to translate. E.g. Namespace.TextMessages. This types strings will be exported to xml and loaded at runtime.")]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
        public string[] TranslationStringsTypes { get; set; }

        [EditorBrowsable(EditorBrowsableState.Always)]
        [Browsable(true)]
        [Bindable(true)]
        [Description("Use this if language directory is not in assembly root path. Language directoy path will be searched in Key: HKLM32\\Software\\QuaroRio\\<registryId> Value: LanguageDir")]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
        public TwLanguage.RegistryLanguageProductId RegistryId { 
            get
            {
                return _productId;
            }
            set
            {
                _productId = value;
            }
        }
        #region Component Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            components = new System.ComponentModel.Container();
        }

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            // The inner container is released only when Dispose is called directly, not when a
            // finalizer runs.
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }
        #endregion

    }
}
