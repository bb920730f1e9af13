/*
 * Builds the form's controls, then keeps the application code passed in.
 */
namespace Licensing
{
    partial class ItemListForm
    {
        public ItemListForm(int appCode)
        {
            InitializeComponent();
            this.appCode = appCode;
        }
    }
}
