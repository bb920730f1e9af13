/*
 * Keeps a saved list of tag strings in step with this dialog's checkboxes. On load, a fresh
 * ConfigStore is read and each checkbox whose Tag is in the page list gets ticked. On OK, the
 * ticked tags are gathered back into that list and saved. The merge checkbox has no Tag, so it is
 * handled on its own through the inverted batch-mode flag.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;

using App.Configuration;
using BelreTo.Controls;
using BelreTo.Forms;

namespace App.Filtering
{
    partial class FilterDialog : TwForm
    {
        public FilterDialog()
        {
            InitializeComponent();
        }

        #region event push

        private void formLoaded(object sender, EventArgs e)
        {
            ConfigStore imageProcessItem = ConfigStore.Create();
            foreach (var item in this.ContainterForm.Controls)
            {
                if (((Control)item).Tag == null)
                    continue;

                if (!(item is TwCheckBox))
                    continue;
                // This only ticks boxes; a checkbox whose tag is absent keeps its designer default
                // of false.
                if (imageProcessItem.Paths.pageList.Contains((string)((Control)item).Tag))
                    ((TwCheckBox)item).Value = true;
            }

            // Ticked means batch mode off; okBtnClicked must write the same inversion back.
            mergeOptionCheckbox.Value = !imageProcessItem.Paths.batchMode;

        }

        private void okBtnClicked(object sender, EventArgs e)
        {
            ConfigStore imageProcessItem = ConfigStore.Create();
            imageProcessItem.Paths.batchMode = !mergeOptionCheckbox.Value;
            // The page list is rebuilt from the boxes that are currently ticked, so any saved tag
            // without a matching checkbox is dropped.
            imageProcessItem.Paths.pageList = MakeSelectedSettingsId(imageProcessItem);
            imageProcessItem.Save();
            DialogResult = DialogResult.OK;
            Close();
        }
        #endregion

        #region make selected items

        string[] MakeSelectedSettingsId(ConfigStore imageProcessItem)
        {
            List<string> result = new List<string>();
            foreach (var item in this.ContainterForm.Controls)
            {
                var c = ((Control)item);
                if (c.Tag == null)
                    continue;
                // Empty tags are skipped, so a ticked box with Tag "" never adds an empty entry.
                if (c.Tag.Equals(""))
                    continue;
                if (c is TwCheckBox)
                {
                    if (((TwCheckBox)c).Value)
                        result.Add((string)c.Tag);
                }
            }
            return result.ToArray();
        }


        #endregion
    }
}
