using System;
using System.Drawing;
using System.Windows.Forms;

namespace MivaToMain.Editor.Controls
{
    /// <summary>
    /// The editor's tool column: the tools one under the other, each opened by a click on its
    /// header while the others close. The tools carry the names the editor looks them up by;
    /// bol tells that the open tool changed, so that an unapplied preview is dropped.
    /// </summary>
    public class ActionContainer : Panel
    {
        public event EventHandler bol;

        private readonly BasicActionControl[] tools;

        public ActionContainer()
        {
            AutoScroll = true;
            tools = new BasicActionControl[]
            {
                Tool(new CropControl(), 16224),
                Tool(new RotateControl(), 16134),
                Tool(new ResizeControl(), 16164),
                Tool(new DeskewControl(), 16020),
                Tool(new ColorsControl(), 16050),
                Tool(new BasicAdjustControl(), 15900),
                Tool(new CensorControl(), 16194)
            };
            ArrangeTools();
        }

        private BasicActionControl Tool(BasicActionControl tool, int nameId)
        {
            tool.Name = Localization.StringTable.dnq(nameId);
            Controls.Add(tool);
            // Closed once it has taken its defaults on loading.
            tool.Load += delegate
            {
                tool.Collapsed = true;
                ArrangeTools();
            };
            Control header = tool.Controls[Localization.StringTable.dnq(33930)];
            header.Click += delegate { Open(tool); };
            foreach (Control part in header.Controls)
            {
                part.Click += delegate { Open(tool); };
            }
            return tool;
        }

        /// <summary>Opens the tool and closes the others; a click on the open tool closes it.</summary>
        private void Open(BasicActionControl tool)
        {
            foreach (BasicActionControl other in tools)
            {
                if (other != tool && !other.Collapsed)
                {
                    other.Collapsed = true;
                }
            }
            tool.Collapsed = !tool.Collapsed;
            ArrangeTools();
            if (bol != null)
            {
                bol(this, EventArgs.Empty);
            }
        }

        private void ArrangeTools()
        {
            int top = 0;
            foreach (BasicActionControl tool in tools)
            {
                tool.Location = new Point(0, top);
                tool.Height = tool.Collapsed ? tool.HeaderHeight : tool.CollapsedOpenHeight;
                top += tool.Height + 2;
            }
        }
    }
}
