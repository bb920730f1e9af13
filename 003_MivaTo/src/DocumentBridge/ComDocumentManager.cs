/*
 * Forwards each IDocumentManager call, plus Initialize and Close, to a late-bound object held in
 * wrapper. Each method packs its parameters into an object array in declared order and invokes the
 * member of the same name through wrapperType.InvokeMember. It then casts the result to the int,
 * bool or byte array the interface expects. GetInstance hands out one shared instance, and the
 * finalizer closes and releases the wrapper.
 */
using System;

using System.Security.Permissions;
using System.Runtime.InteropServices;
using System.Reflection;
using System.Diagnostics;

using BelreTo.Interface;

using BelreTo.Constant;

using BelreTo.Utils;

using Diagnostics2;

namespace DocumentBridge
{
    class ComDocumentManager : IDocumentManager
    {
        /// <summary>
        /// Type used to dispatch members by name onto wrapper; every forwarding method depends on
        /// both this field and wrapper.
        /// </summary>
        private Type wrapperType;
        private object wrapper;

        private static ComDocumentManager instance;
        //lock汎用オブジェクト
        private static readonly object padlock = new object();

        /// <summary>
        /// Close is forwarded before the release because the call needs a live reference. Any
        /// exception is logged at Debug level and not rethrown, since an exception escaping a
        /// finalizer ends the process.
        /// </summary>
        ~ComDocumentManager()
        {
            try
            {
                Close();
                // IsComObject guards the release, because ReleaseComObject throws
                // ArgumentException for an object that is not a COM object.
                if (wrapper != null && Marshal.IsComObject(wrapper))
                {
                    Marshal.ReleaseComObject(wrapper);
                }
            }
            catch(Exception e)
            {
                Logger.GetInstance().WriteMessage("DotNetWrapper Destructor =\r\n" + e.Message, LogLevel.Debug, true);
            }
        }

        /// <summary>
        /// Double-checked locking: the unlocked test skips the lock once the instance exists. The
        /// second test inside the lock stops two threads that both saw null from each creating one.
        /// </summary>
        public static ComDocumentManager GetInstance()
        {
            if (instance == null)
            {
                lock (padlock)
                {
                    if (instance == null)
                    {
                        instance = new ComDocumentManager();
                    }
                }
            }
            return instance;
        }

        internal void Initialize(string key)
        {
            Object[] args = new Object[] { key };
            // Arguments are matched by position, so the array order must follow the target
            // member's parameter order; the same holds for every forwarder below.
            wrapperType.InvokeMember("Initialize", BindingFlags.InvokeMethod, null, wrapper, args);
        }

        internal void Close()
        {
            wrapperType.InvokeMember("Close", BindingFlags.InvokeMethod, null, wrapper, null);
        }

        public void ExtractPage(string file, int page, int resolution)
        {
            Object[] args = new Object[] { file, page, resolution };
            wrapperType.InvokeMember("ExtractPage", BindingFlags.InvokeMethod, null, wrapper, args);
        }

        public int GetNumberOfPages(string file)
        {
            Object[] args = new Object[] { file };
            // The unboxing cast throws InvalidCastException if the target returns anything but a
            // boxed int.
            return (int)wrapperType.InvokeMember("GetNumberOfPages", BindingFlags.InvokeMethod, null, wrapper, args);
        }

        public byte[] GetThumbnail(string file, int width, int height)
        {
            Object[] args = new Object[] { file, width, height };
            return (byte[])wrapperType.InvokeMember("GetThumbnail", BindingFlags.InvokeMethod, null, wrapper, args);
        }

        public byte[] GetThumbnailFromFile(string file, int page, int width, int height)
        {
            Object[] args = new Object[] { file, page, width, height };
            return (byte[])wrapperType.InvokeMember("GetThumbnailFromFile", BindingFlags.InvokeMethod, null, wrapper, args);
        }

        public byte[] GetObject(string key)
        {
            Object[] args = new Object[] { key };
            return (byte[])wrapperType.InvokeMember("GetObject", BindingFlags.InvokeMethod, null, wrapper, args);
        }

        public void SetObject(string key, object bytes)
        {
            Object[] args = new Object[] { key, bytes };
            wrapperType.InvokeMember("SetObject", BindingFlags.InvokeMethod, null, wrapper, args);
        }

        public void AddObjectRef(string key)
        {
            Object[] args = new Object[] { key };
            wrapperType.InvokeMember("AddObjectRef", BindingFlags.InvokeMethod, null, wrapper, args);
        }

        public void DeleteObject(string key)
        {
            Object[] args = new Object[] { key };
            wrapperType.InvokeMember("DeleteObject", BindingFlags.InvokeMethod, null, wrapper, args);
        }

        public bool ContainsKey(string key)
        {
            Object[] args = new Object[] { key };
            return (bool)wrapperType.InvokeMember("ContainsKey", BindingFlags.InvokeMethod, null, wrapper, args);
        }

        public void ReleaseDocument(string filePath)
        {
            Object[] args = new Object[] { filePath };
            wrapperType.InvokeMember("ReleaseDocument", BindingFlags.InvokeMethod, null, wrapper, args);
        }
    }
}
