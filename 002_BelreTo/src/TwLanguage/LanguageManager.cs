/*
 * Builds UI translations from XML language files and applies them. To generate entries, the code
 * walks forms and the static fields of constant classes and turns each visible text into an entry
 * through add_control. Each entry's key is made from hashes of an owner name and the text, and
 * add_control drops blank and repeated keys. MergeXMLs then folds several such files into one. At
 * runtime, TranslateControls or TranslateConstantClass finds the product's language directory and
 * the selected language, loads that file into control_lang_table through TryLoadLanguage, and
 * replaces each text whose recomputed key it finds. The static already_added_controls list is
 * shared by every generation call and is reset only when WriteLanguageXml starts.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Windows.Forms;
using System.Xml;
using System.IO;
using System.ComponentModel;
using System.Runtime.CompilerServices;

using BelreTo.Controls;
using BelreTo.Forms;

namespace TwLanguage
{
    public partial class LanguageManager
    {
        private const string LOCALIZATION_DISABLED_KEYWORD = "LocalizationDisabled";

        /// <summary>
        /// Directory that holds the language files; language_file_path builds file paths beneath
        /// it.
        /// </summary>
        private string language_root_dir;
        /// <summary>
        /// Maps an entry key built by control_language_index to its translated text. It stays empty
        /// until load_control_table fills it, and it is rebuilt from scratch on every load.
        /// </summary>
        private Dictionary<string, string> control_lang_table;
        /// <summary>
        /// Keys already written during the current WriteLanguageXml call. The list is static, so
        /// every generation path shares it, and add_control checks it so that no key is written
        /// twice.
        /// </summary>
        private static List<String> already_added_controls;

        /// <summary>
        /// Optional override. When it is set, GetSelectedLanguage returns whatever this delegate
        /// returns and never reads a selection file.
        /// </summary>
        public static GetSelectedLanguageCustomFunc GetSelectedLanguageCustom;

        /// <summary>
        /// Only stores the directory; translations become available once TryLoadLanguage succeeds.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public LanguageManager(string languageRootDir)
        {
            language_root_dir = languageRootDir;
            control_lang_table = new Dictionary<string, string>();
        }

        //--------------------------------------------------------------------------------------
        // merges all xml files in filesToMerge into the final XML file named mergeToXML
        [MethodImpl(MethodImplOptions.NoInlining)]public static void MergeXMLs(List<String> filesToMerge, String mergeToXML)
        {
            // Passes silent false and deleteOrig false, so the message box and process start
            // happen and the source files are kept.
            LanguageManager.MergeXMLs(filesToMerge, mergeToXML, false, false);
        }

        //--------------------------------------------------------------------------------------
        // merges all xml files in filesToMerge into the final XML file named mergeToXML
        // parameter bool silent - if true, no message will be shown
        // if "deleteOrig" is true the original xml files are deleted
        [MethodImpl(MethodImplOptions.NoInlining)]public static void MergeXMLs(List<String> filesToMerge, String mergeToXML, Boolean silent, Boolean deleteOrig)
        {
            // The merged file is the given name plus the same suffix that language_file_path
            // appends and GetSupportedLanguages strips. So if mergeToXML is the root directory,
            // separator and a language name, the result can be loaded directly as that language.
            String mergeToXMLx = mergeToXML + StringTable.AssemblyVerifier.awb(0);

            // Removing an old result first makes the merge start empty; otherwise merge_xml would
            // copy its stale entries in ahead of the new ones.
            if (File.Exists(mergeToXMLx))
            {
                //delete merge to file ==> final
                File.Delete(mergeToXMLx);
            }

            // Each call rewrites the whole merged file and appends one source's entries after
            // those already merged. With sources A then B, A's entries come first, and because
            // load_control_table keeps the first value for a repeated key, A wins on conflicts.
            foreach (String filename in filesToMerge)
            {
                LanguageManager.merge_xml(filename, mergeToXML, deleteOrig);
            }

            // Only in non-silent mode: shows an information box that names the full path of a
            // fixed file from the string table, then starts a process whose argument ends with
            // that same full path.
            if (!silent)
            {
                // alert the user that he should translate the file
                MessageBox.Show(StringTable.AssemblyVerifier.awb(12) + new FileInfo(StringTable.AssemblyVerifier.awb(174)).FullName,
                    StringTable.AssemblyVerifier.awb(196),
                    MessageBoxButtons.OK,
                    MessageBoxIcon.Asterisk);
                System.Diagnostics.Process.Start(StringTable.AssemblyVerifier.awb(236),
                    StringTable.AssemblyVerifier.awb(264) + new FileInfo(StringTable.AssemblyVerifier.awb(174)).FullName);
            }
        }

        //====================================================
        // merges a particular file into the final XML file named mergeToXML
        // if "deleteOrig" is true the source xml file is deleted afterwards
        [MethodImpl(MethodImplOptions.NoInlining)]static void merge_xml(String filename, String mergeToXML, Boolean deleteOrig)
        {
            // Must match the name computed in MergeXMLs, because this is the file that is read,
            // replaced and finally recreated here.
            String mergeToXMLx = mergeToXML + StringTable.AssemblyVerifier.awb(0);
            // Entries go to a separate temporary file first, so the existing merged file can still
            // be read while the new one is being built.
            String tempXML = mergeToXML + StringTable.AssemblyVerifier.awb(286);

            // A temporary file left from an earlier run is removed before a new writer is opened
            // on that name.
            if (File.Exists(tempXML))
            {
                File.Delete(tempXML);
            }

            // Uses the same indentation settings as the other XML files written here. The root
            // element opened next stays open until Close ends it.
            XmlWriter wr = XmlWriter.Create(tempXML, merge_xml_settings());
            wr.WriteStartElement(StringTable.AssemblyVerifier.awb(306));

            // Order matters: the existing merged entries go first, then the new file's, so earlier
            // sources keep precedence at load time. copy_xml does nothing for a missing file,
            // which is the case on the first merge.
            copy_xml(mergeToXMLx, wr);
            copy_xml(filename, wr);

            // Closing ends the open root element and releases the file, which must happen before
            // the temporary file can be moved.
            wr.Close();

            // File.Move fails if the destination exists, so the old merged file is removed before
            // the temporary one takes its name.
            if (File.Exists(mergeToXMLx))
            {
                File.Delete(mergeToXMLx);
            }

            //delete source file if demanded
            if (deleteOrig && File.Exists(filename))
            {
                // The source is deleted only after its entries have been written and the writer
                // closed.
                File.Delete(filename);
            }

            // The temporary file becomes the new merged file, ready for the next source to be
            // appended.
            File.Move(tempXML, mergeToXMLx);
        }

        //====================================================
        // XmlWriterSettings for xml-merging
        [MethodImpl(MethodImplOptions.NoInlining)]private static XmlWriterSettings merge_xml_settings()
        {
            //settings for writing to final xml
            return new XmlWriterSettings()
            {
                Indent = true,
                IndentChars = StringTable.AssemblyVerifier.awb(326),
                NewLineOnAttributes = true
            };
        }

        //====================================================
        // copies the entries of the xml file into the final xml
        [MethodImpl(MethodImplOptions.NoInlining)]static void copy_xml(String filename, XmlWriter wl)
        {
            // A missing file adds no entries instead of failing; merge_xml relies on this for the
            // first source, when no merged file exists yet.
            if (File.Exists(filename))
            {
                // read update file
                XmlDocument up = new XmlDocument();
                // With no resolver, external DTDs or entities referenced from the file are not
                // fetched during loading.
                up.XmlResolver = null;
                up.Load(filename);

                // Uses the same entry selector as load_control_table, so only nodes that would be
                // loaded as translations are copied.
                foreach (XmlNode n in up.SelectNodes(StringTable.AssemblyVerifier.awb(332)))
                {
                    // add element
                    wl.WriteStartElement(StringTable.AssemblyVerifier.awb(360));
                    // Every selected node must carry both attributes: unlike load_control_table,
                    // nothing is checked here, so a missing one throws when its Value is read.
                    // Only these two attributes are carried over; other attributes or child
                    // content of the source node are dropped.
                    wl.WriteAttributeString(StringTable.AssemblyVerifier.awb(368), n.Attributes[StringTable.AssemblyVerifier.awb(368)].Value);
                    wl.WriteAttributeString(StringTable.AssemblyVerifier.awb(378), n.Attributes[StringTable.AssemblyVerifier.awb(378)].Value);
                    // close the element
                    wl.WriteEndElement();
                    wl.Flush();
                }
            }
        }

        //====================================================
        // returns the path of the language file
        [MethodImpl(MethodImplOptions.NoInlining)]private string language_file_path(String language_name)
        {
            // Root directory, a separator string, the language name and the file suffix.
            // GetSupportedLanguages strips this same suffix, so the names it returns map back to
            // their files here.
            return language_root_dir + StringTable.AssemblyVerifier.awb(390) + language_name + StringTable.AssemblyVerifier.awb(0);
        }

        //====================================================
        // loads the translations of the language if its file exists
        [MethodImpl(MethodImplOptions.NoInlining)]internal bool TryLoadLanguage(String language_name)
        {
            String filename = language_file_path(language_name);

            // A missing file leaves control_lang_table untouched and reports false, so callers
            // keep their current texts.
            if (!File.Exists(filename))
            {
                return false;
            }

            load_control_table(filename);
            return true;
        }

        //====================================================
        // load Dictionary with control and constant translation from the language.xml
        [MethodImpl(MethodImplOptions.NoInlining)]private void load_control_table(String filename)
        {
            // XmlDocument.Load parses the whole file first, so malformed XML throws here before
            // the table is cleared, and the earlier translations survive.
            XmlDocument x = new XmlDocument();
            x.XmlResolver = null;
            x.Load(filename);

            // Entries from a previously loaded language must not leak into this one.
            control_lang_table.Clear();

            foreach (XmlNode n in x.SelectNodes(StringTable.AssemblyVerifier.awb(332)))
            {
                // Nodes that lack either the key attribute or the translation attribute are
                // skipped instead of failing the load.
                if (n.Attributes[StringTable.AssemblyVerifier.awb(368)] == null || n.Attributes[StringTable.AssemblyVerifier.awb(378)] == null)
                {
                    continue;
                }

                // For a duplicated key the first occurrence wins; merged files list earlier
                // sources first, so their texts take precedence.
                if (!control_lang_table.ContainsKey(n.Attributes[StringTable.AssemblyVerifier.awb(368)].Value))
                {
                    control_lang_table.Add(n.Attributes[StringTable.AssemblyVerifier.awb(368)].Value, n.Attributes[StringTable.AssemblyVerifier.awb(378)].Value);
                }
            }
        }

        //====================================================
        // generates localization xml file for translating
        // returns the filename
        [MethodImpl(MethodImplOptions.NoInlining)]internal static string WriteLanguageXml(String filename, List<Form> controlList, List<Type> constantClassList) { return WriteLanguageXml(filename, controlList, constantClassList, false); }

        /// <summary>
        /// Writes one file of entries, forms first and then constant classes, and returns the path
        /// it was given. already_added_controls is cleared at the start, so a key appears at most
        /// once per file but may appear again in a later call. dont_add_to_final is passed on as
        /// the flag that makes process_control take each child's key from a named property instead
        /// of its Name.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]internal static string WriteLanguageXml(String filename, List<Form> controlList, List<Type> constantClassList, bool dont_add_to_final)
        {
            String mergeToXML = filename;

            //generate final xml for translating into...
            XmlWriterSettings xml_settings = new XmlWriterSettings()
            {
                Indent = true,
                IndentChars = StringTable.AssemblyVerifier.awb(326),
                NewLineOnAttributes = true
            };
            // XmlWriter.Create creates or overwrites the file at this path; a relative path
            // resolves against the current directory.
            XmlWriter wr = XmlWriter.Create(mergeToXML, xml_settings);
            wr.WriteStartElement(StringTable.AssemblyVerifier.awb(306));

            //remember already existing controls (avoid double translation)
            already_added_controls.Clear();

            // A null list just adds nothing. Forms are written before constant classes, so when
            // both produce the same key, the form's text is kept.
            if (controlList != null)
            {
                foreach (Form form in controlList)
                {
                    process_control(form, wr, dont_add_to_final);
                }
            }

            if (constantClassList != null)
            {
                foreach (Type constantClass in constantClassList)
                {
                    // The Type overload reads static field values and takes no flag.
                    process_control(constantClass, wr);
                }
            }

            // Close also ends the root element that has been open since the start.
            wr.Flush();
            wr.Close();

            return mergeToXML;
        }

        //--------------------------------------------------------------------------------------
        [MethodImpl(MethodImplOptions.NoInlining)]public static string GenerateLanguageXml(List<Form> controlList, List<Type> constantClassList)
        {
            // The file name is a fixed prefix, the millisecond part of the current time (0 to 999)
            // and the language-file suffix. Two generations whose clocks share the same
            // millisecond value therefore write the same file.
            return LanguageManager.WriteLanguageXml(StringTable.AssemblyVerifier.awb(396) + DateTime.Now.Millisecond + StringTable.AssemblyVerifier.awb(0), controlList, constantClassList);
        }

        /// <summary>
        /// Translates the specified parent control and its children.
        /// </summary>
        /// <param name="parent">The parent control</param>
        //--------------------------------------------------------------------------------------
        [MethodImpl(MethodImplOptions.NoInlining)]public static void TranslateControls(Control parent)
        {
            // NotConfigured selects the default branch of LanguageSubdirectoryFromProductID when
            // the customised directory is looked up.
            LanguageManager.TranslateControls(parent, RegistryLanguageProductId.NotConfigured);
        }

        //--------------------------------------------------------------------------------------
        [MethodImpl(MethodImplOptions.NoInlining)]public static void TranslateControls(Control parent, RegistryLanguageProductId productID)
        {
            // A fresh manager is made on each call, so the language file is read again every time;
            // nothing is cached between calls.
            LanguageManager languageManager = new LanguageManager(GetLanguageRootDir(productID));

            // If the selected language has no file in the resolved directory, the controls keep
            // their current texts.
            if (languageManager.TryLoadLanguage(GetSelectedLanguage(productID)))
            {
                language_control_table_processor(parent, languageManager);
            }
        }

        //--------------------------------------------------------------------------------------
        [MethodImpl(MethodImplOptions.NoInlining)]public static void TranslateConstantClass(Type constantClass)
        {
            // Same defaulting to NotConfigured as the TranslateControls overload.
            LanguageManager.TranslateConstantClass(constantClass, RegistryLanguageProductId.NotConfigured);
        }

        //--------------------------------------------------------------------------------------
        /// <summary>
        /// Translates the static string fields of the specified constant class.
        /// </summary>
        /// <param name="constantClass">The type of the constant class that's constants should be translated.</param>
        [MethodImpl(MethodImplOptions.NoInlining)]public static void TranslateConstantClass(Type constantClass, RegistryLanguageProductId productID)
        {
            // Same steps as TranslateControls, but the loaded table is applied to static fields
            // instead of controls.
            LanguageManager languageManager = new LanguageManager(GetLanguageRootDir(productID));

            if (languageManager.TryLoadLanguage(GetSelectedLanguage(productID)))
            {
                process_control_custom(languageManager, constantClass);
            }
        }

        /// <summary>
        /// Assigns translations to the static non-public fields of constantClass. Constant and
        /// readonly fields are left alone, so only assignable fields change. The key uses the
        /// field's current value as both name part and text, which matches how
        /// process_control(Type) wrote it, so every such field must hold a string or the cast
        /// throws. Because the key uses the current value, calling this again after translating
        /// hashes the translated text instead.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]static void process_control_custom(LanguageManager languageManager, Type constantClass)
        {
            FieldInfo[] fields = constantClass.GetFields(BindingFlags.Static | BindingFlags.NonPublic);
            for (int i = 0; i < fields.Length; i++)
            {
                FieldInfo fieldInfo = fields[i];
                if (fieldInfo.IsLiteral || fieldInfo.IsInitOnly)
                {
                    continue;
                }

                // For example, a field holding "Save" gets the key built from ("Save", "Save"). If
                // the table maps that key, the field now holds the translation; otherwise "Save"
                // is written back.
                fieldInfo.SetValue(null, languageManager.GetTranslatedValue(control_language_index((string)fieldInfo.GetValue(null), (string)fieldInfo.GetValue(null)), (string)fieldInfo.GetValue(null)));
            }
        }

        //--------------------------------------------------------------------------------------
        [MethodImpl(MethodImplOptions.NoInlining)]private static void language_control_table_processor(Control parent, LanguageManager langman)
        {
            // Walks the control tree depth first and replaces texts with translations. Keys must
            // be built exactly as process_control(Control, ...) builds them, or entries are not
            // found. IsSubclassOf is true only for types derived from TwTabForm, not for TwTabForm
            // itself, and Title and SubTitle are keyed with the form's Name.
            if (parent.GetType().IsSubclassOf(typeof(TwTabForm)))
            {
                TwTabForm twt = (TwTabForm)parent;
                twt.Title = langman.GetTranslatedValue(control_language_index(twt.Name, twt.Title), twt.Title);
                twt.SubTitle = langman.GetTranslatedValue(control_language_index(twt.Name, twt.SubTitle), twt.SubTitle);
            }

            // Only children have their Text looked up; the parent passed in from outside
            // contributes only Title and SubTitle.
            foreach (Control child in parent.Controls)
            {
                // A child whose Tag equals this marker is skipped together with its whole subtree,
                // because the recursive call below is skipped as well.
                if ((child.Tag != null) && child.Tag.Equals(StringTable.AssemblyVerifier.awb(408)))
                {
                    // Dont handle this control.
                    continue;
                }

                // These are exact type comparisons, so classes derived from these controls fall
                // through to the generic handling.
                if (child.GetType() == typeof(TwImagePageView))
                {
                    TwImagePageView ipv = (TwImagePageView)child;
                    // Each property is keyed with the control's Name plus that property's current
                    // text, so the three texts get separate entries.
                    ipv.TitleText = langman.GetTranslatedValue(control_language_index(ipv.Name, ipv.TitleText), ipv.TitleText);
                    ipv.SelectedTextKeyword = langman.GetTranslatedValue(control_language_index(ipv.Name, ipv.SelectedTextKeyword), ipv.SelectedTextKeyword);
                    ipv.LoadingText = langman.GetTranslatedValue(control_language_index(ipv.Name, ipv.LoadingText), ipv.LoadingText);
                }
                else if (child.GetType() == typeof(TwPageView))
                {
                    TwPageView pv = (TwPageView)child;
                    // Null properties are left as they are and are never hashed.
                    if (pv.TitleText != null)
                    {
                        pv.TitleText = langman.GetTranslatedValue(control_language_index(pv.Name, pv.TitleText), pv.TitleText);
                    }
                    if (pv.LoadingText != null)
                    {
                        pv.LoadingText = langman.GetTranslatedValue(control_language_index(pv.Name, pv.LoadingText), pv.LoadingText);
                    }
                }
                else if (child.GetType() == typeof(TwListBox))
                {
                    TwListBox list = (TwListBox)child;
                    list.HeaderName = langman.GetTranslatedValue(control_language_index(list.Name, list.HeaderName), list.HeaderName);
                }
                else
                {
                    // Translate the ListViewColumns
                    if (child.GetType() == typeof(TwListViewEx))
                    {
                        TwListViewEx lView = (TwListViewEx)child;
                        // Columns are keyed with the list view's Name, not the column's, so two
                        // columns with the same text in one list view share one entry.
                        foreach (ColumnHeader ch in lView.Columns)
                        {
                            ch.Text = langman.GetTranslatedValue(control_language_index(lView.Name, ch.Text), ch.Text);
                        }
                    }

                    // Reached for every child outside the three branches above, so a MenuStrip has
                    // its items translated before its own Text below.
                    if (child.GetType() == typeof(MenuStrip))
                    {
                        // Translate MenuStrip items
                        storeMenuItemTex(((MenuStrip)child).Items, langman);
                    }
                }

                // Only the top-level items of a ContextMenu are translated; nested items are not
                // visited.
                if (child.ContextMenu != null)
                {
                    foreach (MenuItem mi in child.ContextMenu.MenuItems)
                    {
                        mi.Text = langman.GetTranslatedValue(control_language_index(mi.Name, mi.Text), mi.Text);
                    }
                }

                // The key hashes the current text, so a second pass over controls that are already
                // translated looks up the translated text's key. That usually finds no entry, and
                // the text stays as it is.
                child.Text = langman.GetTranslatedValue(control_language_index(child.Name, child.Text), child.Text);

                // The recursion reaches controls nested in containers such as panels and tab
                // pages.
                language_control_table_processor(child, langman);
            }
        }

        //--------------------------------------------------------------------------------------
        [MethodImpl(MethodImplOptions.NoInlining)]public static void SetSelectedLanguage(string language, RegistryLanguageProductId productID)
        {
            // By default the selection file sits in the product's language root directory.
            String path = GetLanguageRootDir(productID) + StringTable.AssemblyVerifier.awb(452);

            // For TSPrintClient the file lives in the parent of the assembly's directory instead,
            // which is the same place GetSelectedLanguage checks second.
            if (productID == RegistryLanguageProductId.TSPrintClient)
            {
                path = Directory.GetParent(get_executing_assembly_path()).FullName + StringTable.AssemblyVerifier.awb(452);
            }

            // A missing file is created with one element that holds the default language, so the
            // loop below has a node to update.
            if (!File.Exists(path))
            {
                create_xml(path);
            }

            XmlDocument x = new XmlDocument();
            x.XmlResolver = null;
            x.Load(path);

            // Every matching node under the document element receives the new language as its
            // text; if none match, the file is saved unchanged.
            foreach (XmlNode node in x.DocumentElement.SelectNodes(StringTable.AssemblyVerifier.awb(332)))
            {
                node.InnerText = language;
            }

            x.Save(path);
        }

        /// <summary>
        /// Gets the language currently selected by the user.
        /// </summary>
        /// <returns>The string that represents the currently selected language.</returns>
        //--------------------------------------------------------------------------------------
        [MethodImpl(MethodImplOptions.NoInlining)]public static string GetSelectedLanguage()
        {
            // Uses NotConfigured, so the directory comes from the default product subdirectory
            // lookup.
            return GetSelectedLanguage(RegistryLanguageProductId.NotConfigured);
        }

        //--------------------------------------------------------------------
        /// <summary>
        /// Gets the selected language.
        /// </summary>
        /// <returns>string that represents the currently selected language</returns>
        [MethodImpl(MethodImplOptions.NoInlining)]public static string GetSelectedLanguage(RegistryLanguageProductId productID)
        {
            // A registered override skips every file lookup.
            if (GetSelectedLanguageCustom != null)
            {
                return GetSelectedLanguageCustom();
            }

            // There are two candidate files: first the product's language root directory, then the
            // parent of the assembly's directory. The first one that exists decides.
            String path = GetLanguageRootDir(productID) + StringTable.AssemblyVerifier.awb(452);
            String filename = Directory.GetParent(get_executing_assembly_path()).FullName + StringTable.AssemblyVerifier.awb(452);

            if (File.Exists(path))
            {
                XmlDocument x = new XmlDocument();
                x.XmlResolver = null;
                x.Load(path);

                // If the file holds no matching node, SelectSingleNode returns null and reading
                // InnerText throws.
                return x.SelectSingleNode(StringTable.AssemblyVerifier.awb(332)).InnerText;
            }

            if (File.Exists(filename))
            {
                XmlDocument x = new XmlDocument();
                x.XmlResolver = null;
                x.Load(filename);

                return x.SelectSingleNode(StringTable.AssemblyVerifier.awb(332)).InnerText;
            }

            // This is the same default language string that create_xml writes into a new selection
            // file.
            return StringTable.AssemblyVerifier.awb(478);
        }

        //--------------------------------------------------------------------------------------
        [MethodImpl(MethodImplOptions.NoInlining)]private static void create_xml(String path)
        {
            // XML-Datei anlegen
            XmlWriterSettings xml_settings = new XmlWriterSettings()
            {
                Indent = true,
                IndentChars = StringTable.AssemblyVerifier.awb(326),
                NewLineOnAttributes = true
            };
            // Writes the root and one element holding the default language, the same value
            // GetSelectedLanguage returns when no file exists; Close ends the root.
            XmlWriter wr = XmlWriter.Create(path, xml_settings);

            wr.WriteStartElement(StringTable.AssemblyVerifier.awb(306));

            wr.WriteStartElement(StringTable.AssemblyVerifier.awb(360));
            wr.WriteString(StringTable.AssemblyVerifier.awb(478));
            wr.WriteEndElement();

            wr.Flush();
            wr.Close();
        }

        /// <summary>
        /// Gets a collection of supported languages.
        /// </summary>
        /// <returns>A collection of supported languages as strings.</returns>
        //--------------------------------------------------------------------------------------
        [MethodImpl(MethodImplOptions.NoInlining)]public static string[] GetSupportedLanguages()
        {
            return GetSupportedLanguages(RegistryLanguageProductId.NotConfigured);
        }

        /// <summary>
        /// Lists the file names that match the pattern in the product's language root directory,
        /// with the suffix removed. Returns an empty array when the directory is missing.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]public static string[] GetSupportedLanguages(RegistryLanguageProductId productID)
        {
            List<string> list = new List<string>();
            string path = GetLanguageRootDir(productID);

            if (Directory.Exists(path))
            {
                String[] files = Directory.GetFiles(path, StringTable.AssemblyVerifier.awb(492));

                for (int i = 0; i < files.Length; ++i)
                {
                    // Replace removes every occurrence of the suffix in the name, not only a
                    // trailing one.
                    string fileName = Path.GetFileName(files[i]).Replace(StringTable.AssemblyVerifier.awb(0), "");
                    list.Add(fileName);
                }
            }

            return (list.ToArray());
        }

        //--------------------------------------------------------------------------------------
        // reads the configured language directory of the product, without surrounding quotes
        [MethodImpl(MethodImplOptions.NoInlining)]private static string GetCustomisedLanguageRootDir(RegistryLanguageProductId productID)
        {
            // The lookup key is a fixed prefix followed by the product's subdirectory string, plus
            // a second fixed argument. A null or empty result is returned unchanged, and
            // GetLanguageRootDir treats it as not set.
            string language_base_path = j.ae.hl(StringTable.AssemblyVerifier.awb(510) + LanguageSubdirectoryFromProductID(productID), StringTable.AssemblyVerifier.awb(560));

            if (language_base_path == null || language_base_path.Length <= 0)
            {
                return language_base_path;
            }

            // After trimming, one occurrence of the marker string is removed at each end by
            // dropping a single character. For example, with a one-character marker M, the value
            // MpathM becomes path.
            language_base_path = language_base_path.Trim();

            if (language_base_path.StartsWith(StringTable.AssemblyVerifier.awb(586)))
            {
                language_base_path = language_base_path.Substring(1);
            }

            if (language_base_path.EndsWith(StringTable.AssemblyVerifier.awb(586)))
            {
                language_base_path = language_base_path.Substring(0, language_base_path.Length - 1);
            }

            return language_base_path;
        }

        //--------------------------------------------------------------------------------------
        [MethodImpl(MethodImplOptions.NoInlining)]private static string LanguageSubdirectoryFromProductID(RegistryLanguageProductId productID)
        {
            string subdirectory;
            // Each of the six listed products maps to its own subdirectory string; any other
            // value, including NotConfigured, uses the default one.
            switch (productID)
            {
                case RegistryLanguageProductId.TSPrintClient: subdirectory = StringTable.AssemblyVerifier.awb(592); break;
                case RegistryLanguageProductId.TSPrintServer: subdirectory = StringTable.AssemblyVerifier.awb(624); break;
                case RegistryLanguageProductId.TSScanClient: subdirectory = StringTable.AssemblyVerifier.awb(656); break;
                case RegistryLanguageProductId.TSScanServer: subdirectory = StringTable.AssemblyVerifier.awb(686); break;
                case RegistryLanguageProductId.TSWebCamClient: subdirectory = StringTable.AssemblyVerifier.awb(716); break;
                case RegistryLanguageProductId.TSWebCamServer: subdirectory = StringTable.AssemblyVerifier.awb(750); break;
                default:
                    subdirectory = StringTable.AssemblyVerifier.awb(784);
                    break;
            }
            return subdirectory;
        }

        //--------------------------------------------------------------------------------------
        [MethodImpl(MethodImplOptions.NoInlining)]public static string GetLanguageRootDir()
        {
            // Ignores any customised directory and returns the default under the assembly
            // directory.
            return get_default_language_root_dir();
        }

        /// <summary>
        /// A customised directory is used only when it is set and exists on disk; otherwise the
        /// default location is returned.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]public static string GetLanguageRootDir(RegistryLanguageProductId productID)
        {
            // use customised service_base_path
            String serviceBase = GetCustomisedLanguageRootDir(productID);

            if (serviceBase != null && Directory.Exists(serviceBase))
            {
                return serviceBase;
            }

            return get_default_language_root_dir();
        }

        //--------------------------------------------------------------------------------------
        [MethodImpl(MethodImplOptions.NoInlining)]private static string get_default_language_root_dir()
        {
            // The default root is the assembly's directory plus a fixed subdirectory from the
            // string table.
            return get_executing_assembly_path() + StringTable.AssemblyVerifier.awb(814);
        }

        //--------------------------------------------------------------------------------------
        [MethodImpl(MethodImplOptions.NoInlining)]private static string get_executing_assembly_path()
        {
            // CodeBase is a URI. Its path is unescaped, so encoded characters such as %20 become
            // spaces, before the directory part is taken.
            UriBuilder uri = new UriBuilder(Assembly.GetExecutingAssembly().CodeBase);
            return Path.GetDirectoryName(Uri.UnescapeDataString(uri.Path));
        }

        //--------------------------------------------------------------------------------------
        // string hash based on the algorithm of String.GetHashCode()
        [MethodImpl(MethodImplOptions.NoInlining)]private static int language_indexer(string text)
        {
            // Arithmetic wraps on overflow instead of throwing. Characters at even indices feed
            // hash1 and odd ones feed hash2, and each step multiplies by 33 (shift by five plus
            // the value) and then XORs the character. For "abc": i=0 mixes a into hash1 and b into
            // hash2; i=2 mixes c into hash1 and breaks because c is last. An empty string returns
            // the two seeds combined. The result depends only on the text, so it is the same
            // across runs, which stored keys rely on.
            unchecked
            {
                int hash1 = 352654597;
                int hash2 = hash1;

                for (int i = 0; i < text.Length; i += 2)
                {
                    hash1 = ((hash1 << 5) + hash1) ^ text[i];
                    if (i == text.Length - 1)
                    {
                        break;
                    }
                    hash2 = ((hash2 << 5) + hash2) ^ text[i + 1];
                }

                return hash1 + hash2 * 1566083941;
            }
        }

        //--------------------------------------------------------------------------------------
        [MethodImpl(MethodImplOptions.NoInlining)]private static string control_language_index(string namePart1, string namePart2)
        {
            // The key is the absolute values of the two hashes joined by a fixed separator.
            // Generation and translation both build keys here, so any change here stops every
            // existing language file from matching.
            return Math.Abs(language_indexer(namePart1)) + StringTable.AssemblyVerifier.awb(838) + Math.Abs(language_indexer(namePart2));
        }

        //--------------------------------------------------------------------------------------
        // returns the translation of the entry or the default text
        [MethodImpl(MethodImplOptions.NoInlining)]private string GetTranslatedValue(string namePart, String defaultText)
        {
            // A blank key never matches. A missing key returns defaultText, which callers pass as
            // the current text, so untranslated texts stay unchanged.
            if (namePart == null || namePart.Trim().Length <= 0)
            {
                return defaultText;
            }

            if (control_lang_table.ContainsKey(namePart))
            {
                return control_lang_table[namePart];
            }

            return defaultText;
        }

        //--------------------------------------------------------------------------------------
        [MethodImpl(MethodImplOptions.NoInlining)]private static void storeMenuItemTex(ToolStripItemCollection mii, LanguageManager langman)
        {
            // Walks the items recursively. Items that are not ToolStripMenuItem, such as
            // separators, are skipped along with anything below them. Using as also accepts
            // classes derived from ToolStripMenuItem.
            foreach (ToolStripItem item in mii)
            {
                ToolStripMenuItem miex = item as ToolStripMenuItem;
                if (miex == null)
                {
                    continue;
                }

                // Keyed by the item's own Name and current text, the same way addMenuItemText
                // writes it.
                miex.Text = langman.GetTranslatedValue(control_language_index(miex.Name, miex.Text), miex.Text);

                storeMenuItemTex(miex.DropDownItems, langman);
            }
        }

        //--------------------------------------------------------------------------------------
        [MethodImpl(MethodImplOptions.NoInlining)]private static void process_control(Type type, System.Xml.XmlWriter wr)
        {
            // Uses the same field filter as process_control_custom, so every field written here is
            // one that TranslateConstantClass later updates.
            FieldInfo[] fields = type.GetFields(BindingFlags.Static | BindingFlags.NonPublic | BindingFlags.GetField);
            for (int i = 0; i < fields.Length; i++)
            {
                FieldInfo fieldInfo = fields[i];
                if (fieldInfo.IsLiteral || fieldInfo.IsInitOnly)
                {
                    continue;
                }

                // The stored text is the field value, and the key uses that same value as both
                // name part and text.
                add_control(wr, string.Concat(fieldInfo.GetValue(null)), control_language_index((string)fieldInfo.GetValue(null), (string)fieldInfo.GetValue(null)));
            }
        }

        /// <summary>
        /// Mirrors language_control_table_processor, but writes an entry for each text instead of
        /// replacing it. The branch order and the keys built must stay in step with that method, or
        /// the translations are not found. When writeInLang is true, the key for a child's own Text
        /// comes from the property read below instead of from Name.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]private static void process_control(Control control, System.Xml.XmlWriter wr, bool writeInLang)
        {
            //Abfrage vom TwTabForm
            if (control.GetType().IsSubclassOf(typeof(TwTabForm)))
            {
                TwTabForm twt = (TwTabForm)control;

                // Written only for types derived from TwTabForm, the same test the translation
                // side uses.
                add_control(wr, twt.Title, control_language_index(twt.Name, twt.Title));
                add_control(wr, twt.SubTitle, control_language_index(twt.Name, twt.SubTitle));
            }

            foreach (Control child in control.Controls)
            {
                // Same marker test as the translation side: the child and its whole subtree
                // produce no entries.
                if ((child.Tag != null) && child.Tag.Equals(StringTable.AssemblyVerifier.awb(408)))
                {
                    // Dont handle this control.
                    continue;
                }

                // Exact type comparisons, matching the branches in
                // language_control_table_processor.
                if (child.GetType() == typeof(TwImagePageView))
                {
                    TwImagePageView ipv = (TwImagePageView)child;

                    add_control(wr, ipv.TitleText, control_language_index(ipv.Name, ipv.TitleText));
                    add_control(wr, ipv.SelectedTextKeyword, control_language_index(ipv.Name, ipv.SelectedTextKeyword));
                    add_control(wr, ipv.LoadingText, control_language_index(ipv.Name, ipv.LoadingText));
                }
                else if (child.GetType() == typeof(TwPageView))
                {
                    TwPageView pv = (TwPageView)child;

                    if (pv.TitleText != null)
                    {
                        add_control(wr, pv.TitleText, control_language_index(pv.Name, pv.TitleText));
                    }
                    if (pv.LoadingText != null)
                    {
                        add_control(wr, pv.LoadingText, control_language_index(pv.Name, pv.LoadingText));
                    }
                }
                else if (child.GetType() == typeof(TwListBox))
                {
                    TwListBox list = (TwListBox)child;

                    add_control(wr, list.HeaderName, control_language_index(list.Name, list.HeaderName));
                }
                else
                {
                    // Translate the ListViewColumns
                    if (child.GetType() == typeof(TwListViewEx))
                    {
                        TwListViewEx lView = (TwListViewEx)child;
                        foreach (ColumnHeader ch in lView.Columns)
                        {
                            // Columns are keyed by the list view's Name, so equal column texts in
                            // one list view collapse into one entry.
                            add_control(wr, ch.Text, control_language_index(lView.Name, ch.Text));
                        }
                    }

                    if (child.GetType() == typeof(MenuStrip))
                    {
                        // Translate MenuStrip items
                        addMenuItemText(((MenuStrip)child).Items, wr);
                    }
                }

                if (child.ContextMenu != null)
                {
                    foreach (MenuItem mi in child.ContextMenu.MenuItems)
                    {
                        // Only top-level context menu items get entries.
                        add_control(wr, mi.Text, control_language_index(mi.Name, mi.Text));
                    }
                }

                // By default the key uses Name, which is what language_control_table_processor
                // always uses when it translates Text.
                String key = child.Name;
                if (writeInLang)
                {
                    // The property is looked up through TypeDescriptor by a name from the string
                    // table. Its value must be a string, since the result is cast.
                    key = (string)TypeDescriptor.GetProperties(child)[StringTable.AssemblyVerifier.awb(844)].GetValue(child);
                }

                // The parent's text is written before its descendants, so it claims a shared key
                // first.
                add_control(wr, child.Text, control_language_index(key, child.Text));

                process_control(child, wr, writeInLang);
            }
        }

        //--------------------------------------------------------------------------------------
        [MethodImpl(MethodImplOptions.NoInlining)]private static void addMenuItemText(ToolStripItemCollection mii, XmlWriter wr)
        {
            foreach (object mi in mii)
            {
                // Exact type comparison: only items whose type is exactly ToolStripMenuItem,
                // together with their drop-downs, are written.
                if (mi.GetType() == typeof(ToolStripMenuItem))
                {
                    ToolStripMenuItem miex = (ToolStripMenuItem)mi;
                    add_control(wr, miex.Text, control_language_index(miex.Name, miex.Text));

                    addMenuItemText(miex.DropDownItems, wr);
                }
            }
        }

        /// <summary>
        /// Adds a text entry to the xml file.
        /// </summary>
        /// <param name="wr">The XmlWriter to write to xml file.</param>
        /// <param name="text">The text to translate.</param>
        /// <param name="index">The index of the entry.</param>
        //--------------------------------------------------------------------------------------
        [MethodImpl(MethodImplOptions.NoInlining)]private static void add_control(System.Xml.XmlWriter wr, String text, string index)
        {
            // Null or whitespace-only texts produce no entry.
            if (text == null || text.Trim().Length <= 0)
            {
                return;
            }

            // A linear search of the shared list; within one file the first text written for a key
            // wins.
            if (already_added_controls.Contains(index))
            {
                return;
            }

            // The first attribute holds the key and the second holds the text; load_control_table
            // reads them back as key and translation.
            wr.WriteStartElement(StringTable.AssemblyVerifier.awb(360));
            wr.WriteAttributeString(StringTable.AssemblyVerifier.awb(368), index);
            wr.WriteAttributeString(StringTable.AssemblyVerifier.awb(378), text);
            wr.WriteEndElement();
            wr.Flush();

            already_added_controls.Add(index);
        }

        /// <summary>
        /// Runs once before any static member is used, so the shared list exists before the first
        /// add_control call.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]static LanguageManager()
        {
            already_added_controls = new List<String>();
            GetSelectedLanguageCustom = null;
        }
    }
}
