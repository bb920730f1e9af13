// Stand-in for SlimDX.DirectInput: joysticks are devices, so the attached ones are those that the
// setting SLIMDX_JOYSTICKS names (an environment variable, "name=file;name=file"; none when it is
// unset). Each joystick's buttons are read from its file: one character per button, '1' pressed.
using System;
using System.Collections.Generic;
using System.IO;
using System.Security.Cryptography;
using System.Text;

namespace SlimDX.DirectInput
{
    public enum DeviceType
    {
        ControlDevice = 18,
        Joystick = 20,
        Gamepad = 21
    }

    [Flags]
    public enum DeviceEnumerationFlags
    {
        AllDevices = 0,
        AttachedOnly = 1
    }

    public class DeviceInstance
    {
        internal DeviceInstance(string name, string stateFile)
        {
            InstanceName = name;
            StateFile = stateFile;
            using (MD5 md5 = MD5.Create())
            {
                InstanceGuid = new Guid(md5.ComputeHash(Encoding.UTF8.GetBytes(name)));
            }
        }

        public string InstanceName { get; private set; }

        public Guid InstanceGuid { get; private set; }

        internal string StateFile { get; private set; }
    }

    public class DirectInput : IDisposable
    {
        public IList<DeviceInstance> GetDevices()
        {
            // This lists joysticks only, whereas SlimDX's GetDevices() without arguments
            // enumerates devices of every class.
            return GetDevices(DeviceType.Joystick, DeviceEnumerationFlags.AllDevices);
        }

        public IList<DeviceInstance> GetDevices(DeviceType type, DeviceEnumerationFlags flags)
        {
            List<DeviceInstance> devices = new List<DeviceInstance>();
            string setting = Environment.GetEnvironmentVariable("SLIMDX_JOYSTICKS");
            if (type != DeviceType.Joystick || string.IsNullOrEmpty(setting))
            {
                return devices;
            }
            foreach (string entry in setting.Split(new[] { ';' }, StringSplitOptions.RemoveEmptyEntries))
            {
                string[] parts = entry.Split(new[] { '=' }, 2);
                devices.Add(new DeviceInstance(parts[0], parts.Length > 1 ? parts[1] : null));
            }
            return devices;
        }

        internal DeviceInstance Find(Guid instance)
        {
            foreach (DeviceInstance device in GetDevices())
            {
                if (device.InstanceGuid == instance)
                {
                    return device;
                }
            }
            throw new ArgumentException("No such device: " + instance);
        }

        public void Dispose()
        {
        }
    }

    public class Joystick : IDisposable
    {
        private readonly DeviceInstance device;

        public Joystick(DirectInput directInput, Guid instance)
        {
            device = directInput.Find(instance);
        }

        /// <summary>
        /// This does nothing, so GetCurrentState works without it, whereas SlimDX fails to read a
        /// joystick that was not acquired.
        /// </summary>
        public void Acquire()
        {
        }

        public JoystickState GetCurrentState()
        {
            bool[] buttons = new bool[128];
            if (device.StateFile != null && File.Exists(device.StateFile))
            {
                string text = File.ReadAllText(device.StateFile).Trim();
                for (int i = 0; i < text.Length && i < buttons.Length; i++)
                {
                    buttons[i] = text[i] == '1';
                }
            }
            return new JoystickState(buttons);
        }

        public void Dispose()
        {
        }
    }

    public class JoystickState
    {
        private readonly bool[] buttons;

        internal JoystickState(bool[] buttons)
        {
            this.buttons = buttons;
        }

        public bool[] GetButtons()
        {
            return (bool[])buttons.Clone();
        }
    }
}
