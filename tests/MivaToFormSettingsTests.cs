/*
 * Tests the options dialog and the main window's licence gate by calling their non-public handlers
 * through reflection. A Windows Forms timer closes any message box that the handlers open, so the
 * tests never wait for a user.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using App.Core;
using MivaTo;
using Touchless.Vision.Camera;
using Xunit;

namespace MivaTo.Tests
{
    public class MivaToFormSettingsTests
    {
        /// <summary>
        /// Takes the first non-public instance method with this name, so overloads are not told
        /// apart.
        /// </summary>
        private static object Call(object target, string name, params object[] arguments)
        {
            return target.GetType().GetMethod(name, BindingFlags.NonPublic | BindingFlags.Instance).Invoke(target, arguments);
        }

        private static T Field<T>(object target, string name)
        {
            return (T)target.GetType().GetField(name, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(target);
        }

        /// <summary>Closes every open form on each tick, so a message box does not wait for a user.</summary>
        internal static Timer StartClosingOpenForms()
        {
            // A Windows Forms timer ticks through the message loop, and a modal message box runs
            // its own loop, so Tick still fires while the box is open.
            Timer closer = new Timer { Interval = 100 };
            closer.Tick += delegate
            {
                // Application.OpenForms is copied first because closing a form removes it from the
                // collection that is being enumerated.
                foreach (Form form in new List<Form>(Application.OpenForms.Cast<Form>()))
                {
                    form.Close();
                }
            };
            closer.Start();
            return closer;
        }

        [Fact]
        public void TheOptionsFormWritesOnSaveAndNotOnCancel()
        {
            ConfigUtil config = new ConfigUtil();
            OptionsForm options = new OptionsForm(config, new List<Camera>());
            // The Load handler runs first so the controls hold the current settings before the
            // quality value is changed.
            Call(options, "OptionsForm_Load", null, EventArgs.Empty);
            Field<NumericUpDown>(options, "qualityUpDown").Value = 300;
            // The restart notice that Save shows is closed as soon as it opens.
            Timer closer = StartClosingOpenForms();

            Call(Field<Button>(options, "cancelButton"), "OnClick", EventArgs.Empty);
            // Cancel must leave the setting at 150, even though the control now shows 300.
            Assert.Equal(150, config.DocumentResolution);
            Call(Field<Button>(options, "saveRestartButton"), "OnClick", EventArgs.Empty);
            closer.Stop();

            Assert.Equal(300, config.DocumentResolution);
        }

        [Fact]
        public void AnUnlicensedStateTurnsTheScanTabsOffAndShowsTheNotice()
        {
            MivaToForm window = new MivaToForm();
            LicenseGuard.GetCurrentLicense().SetActiveRecord(LicenseStatus.Failed);

            // With the status set to Failed, qj is expected to disable both tabs and leave a
            // single Label in pagesPanel.
            Call(window, "qj");

            Assert.False(Field<TabPage>(window, "tabPage2").Enabled);
            Assert.False(Field<TabPage>(window, "tabPage4").Enabled);
            Assert.IsType<Label>(Assert.Single(Field<Panel>(window, "pagesPanel").Controls.Cast<Control>()));
        }
    }
}
