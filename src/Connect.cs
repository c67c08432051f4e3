/*
 * Loads as a Visual Studio add-in and ties the IDE to the NavigationTreeView control. OnConnection
 * creates the docked tool window, takes the control instance that Visual Studio builds for it, and
 * subscribes to two IDE events. From then on, each window that gains focus with a document
 * rebuilds the tree for that document, and any document that closes clears it.
 */
using System;
using System.Globalization;
using System.Reflection;
using EnvDTE;
using EnvDTE80;
using Extensibility;

namespace Oblanex.PluginForJS.Addin
{
    /// <summary>
    /// The add-in class that Visual Studio loads: it docks the tool window and feeds it the active
    /// document.
    /// </summary>
    public class Connect : IDTExtensibility2
    {
        /// <summary>
        /// Typed as DTE2 because CreateToolWindow2 is reached through the Windows2 interface.
        /// </summary>
        private DTE2 _applicationObject;
        private NavigationTreeView _navigation;
        /// <summary>
        /// These event objects are kept in fields because EnvDTE stops raising events once its
        /// event object has been garbage collected.
        /// </summary>
        private WindowEvents _windowEvents;
        private DocumentEvents _documentEvents;

        public void OnConnection(object application, ext_ConnectMode connectMode, object addInInst, ref Array custom)
        {
            this._applicationObject = (DTE2)application;
            string caption = MyResourceManager.Current().GetString(MyResourceManager.strPluginForJS, new CultureInfo(this._applicationObject.LocaleID));
            object control = null;
            // Visual Studio creates the control from this assembly's file and class name and
            // passes it back through control, which is null before the call. The GUID identifies
            // the tool window.
            Window window = ((Windows2)this._applicationObject.Windows).CreateToolWindow2((AddIn)addInInst, Assembly.GetExecutingAssembly().Location,
                typeof(NavigationTreeView).FullName, caption, "{5C8D6F2E-3B1A-4E7C-9A0D-2F4B6C8E1A37}", ref control);
            window.Visible = true;
            this._navigation = (NavigationTreeView)control;
            this._navigation.DTE = (DTE)this._applicationObject;

            this._windowEvents = this._applicationObject.Events.get_WindowEvents(null);
            this._windowEvents.WindowActivated += new _dispWindowEvents_WindowActivatedEventHandler(this.WindowActivated);
            this._documentEvents = this._applicationObject.Events.get_DocumentEvents(null);
            this._documentEvents.DocumentClosing += new _dispDocumentEvents_DocumentClosingEventHandler(this.DocumentClosing);
        }

        private void WindowActivated(Window gotFocus, Window lostFocus)
        {
            // A window without a document, such as a tool window, leaves the tree showing the last
            // document.
            if (gotFocus.Document != null)
            {
                // Init must run before LoadFunctionList so the list is built from the document
                // that just gained focus.
                this._navigation.Init((DTE)this._applicationObject, gotFocus.Document);
                this._navigation.LoadFunctionList();
            }
        }

        private void DocumentClosing(Document document)
        {
            // The tree is cleared whichever document closes, including one that is not the
            // document shown.
            this._navigation.Clear();
        }

        public void OnDisconnection(ext_DisconnectMode disconnectMode, ref Array custom)
        {
        }

        public void OnAddInsUpdate(ref Array custom)
        {
        }

        public void OnStartupComplete(ref Array custom)
        {
        }

        public void OnBeginShutdown(ref Array custom)
        {
        }
    }
}
