/*
 * Turns attached DirectInput joysticks and gamepads into one DeviceChanged notification, raised
 * each time any button on any of them goes from released to pressed. InitializeDevices acquires
 * the devices, records a starting state for each and starts a 100 ms Windows Forms timer. On each
 * tick, OnTimer polls every device, compares its buttons with the stored state and then replaces
 * that state. ReleaseDevices disposes everything, and it needs InitializeDevices to have filled
 * the parallel joysticks and joystickstates arrays first.
 */
using global::System;
using global::System.Collections.Generic;
using global::System.Linq;
using global::System.Text;
using global::System.Threading.Tasks;
using global::System.Diagnostics;
using global::System.Windows.Forms;

namespace Input
{
    internal class JoystickManager
    {
        /// <summary>
        /// Because the class declares a static constructor, this instance is created on first use
        /// of the type and not at an earlier point the runtime picks.
        /// </summary>
        private static readonly JoystickManager instance = new JoystickManager();
        /// <summary>
        /// Raised with no arguments, so subscribers cannot tell which device or button was pressed.
        /// </summary>
        public event MivaToMain.Util.JoystickNotify DeviceChanged;
        private SlimDX.DirectInput.Joystick[] joysticks = null;
        /// <summary>
        /// Last seen state for each device, at the same index as in joysticks.
        /// </summary>
        private SlimDX.DirectInput.JoystickState[] joystickstates = null;
        private Timer timer = new Timer();
        private SlimDX.DirectInput.DirectInput directInput = null;

        static JoystickManager() { }

        public static JoystickManager GetInstance()
        {
            return instance;
        }

        internal void InitializeDevices()
        {
            int devicecount = 0;
            bool joyexists = false;
            directInput = new SlimDX.DirectInput.DirectInput();
            directInput.GetDevices();
            IList<SlimDX.DirectInput.DeviceInstance> devices2 = directInput.GetDevices(SlimDX.DirectInput.DeviceType.Gamepad, SlimDX.DirectInput.DeviceEnumerationFlags.AttachedOnly);
            IList<SlimDX.DirectInput.DeviceInstance> devices1 = directInput.GetDevices(SlimDX.DirectInput.DeviceType.Joystick, SlimDX.DirectInput.DeviceEnumerationFlags.AttachedOnly);
            devicecount = devices1.Count;
            // Counts down from the last index: of the entries whose InstanceName matches the
            // string from q.StringTable.dnq(31772), the first one met is kept and each later one
            // is removed.
            while (--devicecount >= 0)
            {
                if (devices1[devicecount].InstanceName.Equals(q.StringTable.dnq(31772)))
                {
                    if (joyexists)
                    {
                        devices1.Remove(devices1[devicecount]);
                    }
                    else
                    {
                        joyexists = true;
                    }
                }
            }
            directInput.GetDevices(SlimDX.DirectInput.DeviceType.ControlDevice, SlimDX.DirectInput.DeviceEnumerationFlags.AttachedOnly);

            // Joysticks fill the first devices1.Count slots and gamepads follow, through the
            // shared index i.
            joysticks = new SlimDX.DirectInput.Joystick[devices1.Count + devices2.Count];
            joystickstates = new SlimDX.DirectInput.JoystickState[joysticks.Count()];

            int i = 0;
            foreach (SlimDX.DirectInput.DeviceInstance device in devices1)
            {
                joysticks[i] = new SlimDX.DirectInput.Joystick(directInput, device.InstanceGuid);
                joysticks[i].Acquire();
                // This state is the baseline, so a button already held at startup raises nothing
                // until it is released and pressed again.
                joystickstates[i] = joysticks[i].GetCurrentState();
                i += 1;
            }

            foreach (SlimDX.DirectInput.DeviceInstance device in devices2)
            {
                joysticks[i] = new SlimDX.DirectInput.Joystick(directInput, device.InstanceGuid);
                joysticks[i].Acquire();
                joystickstates[i] = joysticks[i].GetCurrentState();
                i += 1;
            }

            // With no devices the timer is never started, so OnTimer never runs.
            if (joysticks.Count() > 0)
            {
                timer.Interval = 100;
                timer.Tick += new EventHandler(OnTimer);
                timer.Start();
            }
        }
        private void OnTimer(object sender, EventArgs e)
        {
            try
            {
                for (int j = 0; j < joysticks.Count(); j++)
                {
                    SlimDX.DirectInput.JoystickState joystickstate = joysticks[j].GetCurrentState();

                    for (int i = 0; i < joystickstate.GetButtons().Count(); i++)
                    {
                        if (joystickstate.GetButtons()[i] != joystickstates[j].GetButtons()[i])
                        {
                            // Only a change from released to pressed raises the event. For
                            // example, stored [false, true] and current [true, false] give one
                            // call, for button 0.
                            if (joystickstate.GetButtons()[i])
                            {
                                // Copied to a local so that an unsubscribe between the null check
                                // and the call cannot leave it null.
                                MivaToMain.Util.JoystickNotify handler = DeviceChanged;
                                if (handler != null)
                                {
                                    handler();
                                }
                            }
                        }
                    }

                    joystickstates[j] = joystickstate;
                }
            }
            catch (Exception ex)
            {
                // A failure on any one device stops polling for all of them.
                timer.Stop();
                timer.Dispose();
                BelreTo.Forms.TwMessageBox.Show(Messages.ResourceStrings.LocalizedText31002 + ex.Message, Application.ProductName, MessageBoxButtons.OK, MessageBoxIcon.Hand);
            }
        }
        internal void ReleaseDevices()
        {
            try
            {
                // If InitializeDevices has not run, joysticks is null, so Count throws and the
                // catch logs the error.
                for (int i = 0; i < joysticks.Count(); i++)
                {
                    joysticks[i].Dispose();
                }

                directInput.Dispose();
            }
            catch (Exception ex)
            {
                timer.Stop();
                timer.Dispose();
                Diagnostics2.Logger.GetInstance().WriteMessage(Messages.ResourceStrings.LocalizedText31002 + ex.Message, Diagnostics2.LogLevel.Error, true);
            }

            // This runs whether or not the disposal above failed, so every path ends with the
            // timer stopped and disposed, and any exception is logged.
            try
            {
                timer.Stop();
                timer.Dispose();
            }
            catch (Exception ex)
            {
                Diagnostics2.Logger.GetInstance().WriteMessage(Messages.ResourceStrings.LocalizedText31002 + ex.Message, Diagnostics2.LogLevel.Error, true);
            }
        }
    }
}
