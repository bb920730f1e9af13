/*
 * Keeps the program's saved settings: four selection coordinates, a default tab, a camera name and
 * resolution, a document resolution and two remember flags. The constructor calls
 * ReadConfigValues, which first resets every property to its default and then replaces values from
 * key=value lines of a text file whose path comes from Helper.GetInstallDir(). SaveConfigValues
 * writes the current values back, one per line, to the same path. Both methods swallow every
 * exception, so a missing or unreadable file leaves the defaults in place and a failed write loses
 * changes without notice.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace MivaTo
{
    /// <summary>
    /// This class represents the config file.
    /// </summary>
    public class ConfigUtil
    {
        /// <summary>
        /// Plain backing field; the properties do no validation, so any int, including a negative
        /// one, is stored as given.
        /// </summary>
        private int selectionX1;

        public int Selection_x1
        {
            get
            {
                return this.selectionX1;
            }
            set
            {
                this.selectionX1 = value;
            }
        }

        private int selectionY1;

        public int Selection_y1
        {
            get
            {
                return this.selectionY1;
            }
            set
            {
                this.selectionY1 = value;
            }
        }

        private int selectionY2;

        public int Selection_y2
        {
            get
            {
                return this.selectionY2;
            }
            set
            {
                this.selectionY2 = value;
            }
        }

        private int selectionX2;

        public int Selection_x2
        {
            get
            {
                return this.selectionX2;
            }
            set
            {
                this.selectionX2 = value;
            }
        }

        /// <summary>
        /// ReadConfigValues resets this to 1, not 0, before reading the file.
        /// </summary>
        private int defaultTab;

        public int DefaultTab
        {
            get
            {
                return this.defaultTab;
            }
            set
            {
                this.defaultTab = value;
            }
        }

        private string defaultCamera;

        public string DefaultCamera
        {
            get
            {
                return this.defaultCamera;
            }
            set
            {
                this.defaultCamera = value;
            }
        }

        private string defaultCameraResolution;

        public string DefaultCameraResolution
        {
            get
            {
                return this.defaultCameraResolution;
            }
            set
            {
                this.defaultCameraResolution = value;
            }
        }

        /// <summary>
        /// Reset to DefaultDocumentResolution (150) on every read; a value from the file replaces
        /// it without any range check, so 0 or a negative number is kept.
        /// </summary>
        private int documentResolution;

        public int DocumentResolution
        {
            get
            {
                return this.documentResolution;
            }
            set
            {
                this.documentResolution = value;
            }
        }

        /// <summary>
        /// Both remember flags default to true and become true from the file only when the stored
        /// number is exactly 1; a stored 2 gives false.
        /// </summary>
        private bool rememberLastUsedCamera;

        public bool RememberLastUsedCamera
        {
            get
            {
                return this.rememberLastUsedCamera;
            }
            set
            {
                this.rememberLastUsedCamera = value;
            }
        }

        private bool rememberLastUsedResolution;

        public bool RememberLastUsedResolution
        {
            get
            {
                return this.rememberLastUsedResolution;
            }
            set
            {
                this.rememberLastUsedResolution = value;
            }
        }

        /// <summary>The document resolution until the config file says otherwise.</summary>
        public const int DefaultDocumentResolution = 150;

        /// <summary>The folder for the program's temporary files.</summary>
        public string TempFolder
        {
            // Computed on each access from Path.GetTempPath; it is neither read from nor saved to
            // the config file.
            get
            {
                return Path.GetTempPath();
            }
        }

        /// <summary>
        /// The constructor that creates and reads the config file.
        /// </summary>
        public ConfigUtil()
        {
            // Reading here means a new instance already reflects the file, with no separate call
            // needed.
            ReadConfigValues();
        }

        /// <summary>
        /// Reads config values from the file. 
        /// </summary>
        public void ReadConfigValues()
        {
            try
            {
                // Defaults are set inside the try but before any file access, so if the file is
                // missing the caught exception still leaves them in place. Calling this again also
                // discards unsaved in-memory changes.
                DefaultCamera = "";
                DefaultCameraResolution = "";
                RememberLastUsedCamera = true;
                RememberLastUsedResolution = true;
                Selection_x1 = 0;
                Selection_x2 = 0;
                Selection_y1 = 0;
                Selection_y2 = 0;
                DefaultTab = 1;
                DocumentResolution = DefaultDocumentResolution;

                // The whole file is read at once; if this throws, no line is parsed and all
                // defaults stay.
                string[] lines = File.ReadAllLines(GetConfigFilePath());
                foreach (string line in lines)
                {
                    // Splits on every '='. A line such as "a=b=c" yields three parts and is
                    // skipped, so a value containing '=' is never loaded.
                    string[] parts = line.Split(new char[] { '=' });
                    if (parts.Length != 2)
                    {
                        continue;
                    }

                    // Surrounding whitespace of key and value is ignored; when several lines share
                    // a key, the last one wins.
                    string key = parts[0].Trim();
                    if (key.Equals(""))
                    {
                        // String-valued settings are taken as trimmed text and need not parse as
                        // numbers.
                        DefaultCamera = parts[1].Trim();
                    }
                    else if (key.Equals(""))
                    {
                        DefaultCameraResolution = parts[1].Trim();
                    }
                    else
                    {
                        int value;
                        // A value that is not an int, such as "abc" or one beyond int range, skips
                        // the line and keeps the earlier value.
                        if (!int.TryParse(parts[1].Trim(), out value))
                        {
                            continue;
                        }

                        if (key == "")
                        {
                            DocumentResolution = value;
                        }
                        else if (key == "")
                        {
                            RememberLastUsedCamera = value == 1;
                        }
                        else if (key == "")
                        {
                            RememberLastUsedResolution = value == 1;
                        }
                        else if (key == "")
                        {
                            DefaultTab = value;
                        }
                        else if (key == "")
                        {
                            Selection_x1 = value;
                        }
                        else if (key == "")
                        {
                            Selection_y1 = value;
                        }
                        else if (key == "")
                        {
                            Selection_y2 = value;
                        }
                        else if (key == "")
                        {
                            Selection_x2 = value;
                        }
                    }
                }
            }
            catch (Exception)
            {
            }
        }

        private string GetConfigFilePath()
        {
            // The same path serves reading and saving, which keeps the two methods paired.
            return Helper.GetInstallDir() + "";
        }

        /// <summary>
        /// Saves the config values to the file.
        /// </summary>
        public void SaveConfigValues()
        {
            try
            {
                // Line order does not matter to ReadConfigValues, which matches each line by key
                // rather than position.
                List<string> lines = new List<string>();
                lines.Add("" + Selection_x1);
                lines.Add("" + Selection_y1);
                lines.Add("" + Selection_x2);
                lines.Add("" + Selection_y2);
                lines.Add("" + DefaultTab);
                // The camera name is written as is; if it contains '=' the reader cannot restore
                // it.
                lines.Add("" + DefaultCamera);
                lines.Add("" + DefaultCameraResolution);
                // Flags are stored as 1 or 0 to match the "== 1" test used when reading.
                lines.Add("" + (RememberLastUsedCamera ? 1 : 0));
                lines.Add("" + (RememberLastUsedResolution ? 1 : 0));
                lines.Add("" + DocumentResolution);
                // Overwrites the whole file; any failure is swallowed, leaving the caller unaware
                // the save did not happen.
                File.WriteAllLines(GetConfigFilePath(), lines.ToArray());
            }
            catch (Exception)
            {
            }
        }
    }
}
