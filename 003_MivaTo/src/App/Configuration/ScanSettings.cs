using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Reflection.Emit;
using System.Xml.Serialization;
namespace App.Configuration
{
    /// <summary>
    /// Saved and restored as text pairs. Properties are found by reflection, so renaming or
    /// retyping a public property changes the saved keys and how their text is read back.
    /// </summary>
    internal class ScanSettings : ITranslationSource
    {
        public bool batchMode;
        public string[] pageList;

        public string Source { get; set; }
        public string PageSize { get; set; }
        public string ColorType { get; set; }
        public string Resolution { get; set; }
        public int Contrast { get; set; }
        public int Brightness { get; set; }
        public int Threshold { get; set; }
        public int JpegQuality { get; set; }
        public TransferMode Transfer { get; set; }
        public bool IgnoreBlankPages { get; set; }
        public bool AutoCrop { get; set; }
        public bool UseDeskew { get; set; }
        public bool UseDuplex { get; set; }
        public bool InvertImage { get; set; }
        public bool ShowScannerDialog { get; set; }
        public int NumImagesToScan { get; set; }

        public string GetLanguageName()
        {
            // This name is fixed text, independent of the settings values.
            return "Filesystem";
        }
        /// <summary>
        /// Gets the scan settings as a Dictionary
        /// </summary>
        /// <returns>A Dictionary instance of the scan settings</returns>
        public Dictionary<string, string> GetTranslations()
        {
            Dictionary<string, string> dictionaryOfProps = new Dictionary<string, string>();
            // These two entries come from the fields, not the properties. Keys are case-sensitive,
            // so they sit beside the camel-cased "source" and "showScannerDialog" from the loop
            // without clashing. Adding any other key that matches a camel-cased property name
            // would throw on Add.
            dictionaryOfProps.Add("Source", ConfigStore.JoinValues(pageList));
            dictionaryOfProps.Add("ShowScannerDialog", batchMode.ToString());
            // This covers every public instance property, including ones added later. Types other
            // than int, TransferMode, bool and string are skipped unless their value is null.
            var listOfProps = this.GetType().GetProperties().ToList();
            foreach (PropertyInfo propInfo in listOfProps)
            {
                var value = propInfo.GetValue(this, null);

                // A TransferMode value is written as its underlying integer. For example, a member
                // equal to 2 is saved as "2" and not as its name.
                if (value is int || value is TransferMode)
                {
                    dictionaryOfProps.Add(CamelCase(propInfo.Name), getStringValue(((int)propInfo.GetValue(this,null)).ToString()));
                }

                else if (value is bool)
                {
                    dictionaryOfProps.Add(CamelCase(propInfo.Name), getStringValue(((bool)propInfo.GetValue(this, null)).ToString()));
                }

                else if (value is string)
                {
                    dictionaryOfProps.Add(CamelCase(propInfo.Name), getStringValue(propInfo.GetValue(this, null).ToString()));
                }

                else if (value == null)
                {
                    dictionaryOfProps.Add(CamelCase(propInfo.Name), getStringValue(""));
                }
            }
            return dictionaryOfProps;
        }

        private string getStringValue(string val)
        {
            if (val == null)
            {
                return "";
            }
            else
            {
                return val;
            }
        }

        /// <summary>
        /// Lower-cases only the first character, for example "UseDuplex" becomes "useDuplex". An
        /// empty string is returned unchanged.
        /// </summary>
        private string CamelCase(string s)
        {
            if (s.Length > 0)
            {
                s = s.Substring(0, 1).ToLower() + s.Substring(1);
            }
            return s;
        }
        /// <summary>
        /// Reverses CamelCase for lookup, for example "useDuplex" becomes "UseDuplex".
        /// </summary>
        private string PascalCase(string s)
        {
            if (s.Length > 0)
            {
                s = s.Substring(0, 1).ToUpper() + s.Substring(1);
            }
            return s;
        }

        /// <summary>
        /// Reads only attributes declared directly on the member (inherit is false). When several
        /// exist, the first one returned wins.
        /// </summary>
        internal static bool TryGetAttribute<T>(MemberInfo member, out T attribute) where T : Attribute
        {
            object array = member.GetCustomAttributes(typeof(T), false).FirstOrDefault();
            if (array == null)
            {
                attribute = default(T);
                return false;
            }
            attribute = (T)array;
            return true;
        }
        public void SetTranslation(string keyName, string keyValue)
        {
            // "Source" replaces pageList, so it must be restored before any other key. Later keys
            // are matched against that list.
            switch (keyName)
            {
                case "Source":
                    pageList = ConfigStore.SplitValues(keyValue);
                    break;
                case "ShowScannerDialog":
                    bool.TryParse(keyValue, out batchMode);
                    break;
            }
            // A key reaches a property only if it equals an entry of pageList, ignoring case. The
            // entry's own spelling, not keyName, is then used to find the property.
            string[] supportedSources = pageList;
            foreach (string supportedSourcesStr in supportedSources)
            {
                if (supportedSourcesStr.ToLower().Equals(keyName.ToLower()))
                {
                    SetPropertyFromString(supportedSourcesStr, keyValue);
                }
            }
        }

        private void SetPropertyFromString(string keyName, string keyValue)
        {
            int int_keyValue;
            bool bool_keyValue;
            // An unknown name or a property of any other type leaves the settings unchanged.
            var prop = this.GetType().GetProperty(PascalCase(keyName));

            if (prop == null)
            {
                return;
            }

            else if (prop.PropertyType == typeof(int))
            {
                // If parsing fails, the value is still assigned as 0.
                int.TryParse(keyValue, out int_keyValue);
                prop.SetValue(this, (int)int_keyValue, null);
            }

            else if (prop.PropertyType == typeof(TransferMode))
            {
                int.TryParse(keyValue, out int_keyValue);
                // Any integer is cast, including ones that name no defined TransferMode member.
                prop.SetValue(this, (TransferMode)int_keyValue, null);
            }


            else if (prop.PropertyType == typeof(bool))
            {
                // Text that is not "true" or "false" (case-insensitive) sets false.
                bool.TryParse(keyValue, out bool_keyValue);
                prop.SetValue(this, bool_keyValue, null);
            }

            else if (prop.PropertyType == typeof(string))
            {
                prop.SetValue(this, keyValue, null);
            }
        }
    }
}
