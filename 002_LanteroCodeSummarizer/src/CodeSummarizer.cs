using System;
using System.ComponentModel.Design;
using System.Diagnostics;
using System.Diagnostics.CodeAnalysis;
using System.Drawing;
using System.Runtime.InteropServices;
using EnvDTE;
using Microsoft.VisualStudio;
using Microsoft.VisualStudio.OLE.Interop;
using Microsoft.VisualStudio.Shell;
using Microsoft.VisualStudio.Shell.Interop;


namespace Lantero.CodeSummarizer
{
    /// <summary>
    /// This is the class that implements the package exposed by this assembly.
    ///
    /// The minimum requirement for a class to be considered a valid package for Visual Studio
    /// is to implement the IVsPackage interface and register itself with the shell.
    /// This package uses the helper classes defined inside the Managed Package Framework (MPF)
    /// to do it: it derives from the Package class that provides the implementation of the
    /// IVsPackage interface and uses the registration attributes defined in the framework to
    /// register itself and its components with the shell. These attributes tell the pkgdef creation
    /// utility what data to put into .pkgdef file.
    ///
    /// To get loaded into VS, the package must be referred by &lt;Asset Type="Microsoft.VisualStudio.VsPackage" ...&gt; in .vsixmanifest file.
    /// </summary>
    [PackageRegistration(UseManagedResourcesOnly = true)]
    // This attribute is used to register the information needed to show this package
    // in the Help/About dialog of Visual Studio.
    [InstalledProductRegistration(false, "#110", "#112", "3.1", IconResourceID = 400)]
    // In order be loaded inside Visual Studio in a machine that has not the VS SDK installed,
    // the package must be registered as a valid Visual Studio package.
    [ProvideLoadKey("Standard",  "3.1", "Code Summarizer", "Lantero Software", 214)]
    // This attribute is needed to let the shell know that this package exposes some menus.
    [ProvideMenuResource(1000, 1)]
    // This attribute registers a tool window exposed by this package.
    [ProvideToolWindow(typeof(MainToolWindow), Style = VsDockStyle.Tabbed, Window = "3ae79031-e1bc-11d0-8f78-00a0c9110057")]	
    [ProvideToolWindow(typeof(CustomizedUI.CMFindToolWindow), MultiInstances = false, Orientation = ToolWindowOrientation.Bottom, 
        Style = VsDockStyle.Tabbed, Transient = true, Window = "{f2e84780-2af1-11d1-a7fa-00a0c9110051}")]
    [ProvideToolWindowVisibility(typeof(CustomizedUI.CMFindToolWindow), "{f1536ef8-92ec-443c-9ed7-fdadf150da82}")]
    [Guid(GuidList.guidCodeSummarizerPkgString)]
    [DefaultRegistryRoot("Software\\Microsoft\\VisualStudio\\8.0")]

    [SuppressMessage("StyleCopPlus.StyleCopPlusRules", "SP2101:MethodMustNotContainMoreLinesThan", Justification = "Not a big deal; it's VS generated code")]

    public sealed class CodeSummarizer : Package
    {
        
        /// <summary>
        /// Initializes a new instance of the <see cref="CodeSummarizer"/> class.
        /// </summary>
        public CodeSummarizer()
        {
            Trace.WriteLine(String.Format(System.Globalization.CultureInfo.CurrentCulture, "Entering constructor for: {0}", this.ToString()));
        }

        public MainControl mainControl;


        /// <summary>
        /// This function is the callback used to execute a command when the a menu item is clicked.
        /// See the Initialize method to see how the menu item is associated to this function using
        /// the OleMenuCommandService service and the MenuCommand class.
        /// </summary>
        private void ShowToolWindow(object sender, EventArgs e)
        {

            // FindToolWindow with create set to true returns the single pane for id 0, building it
            // on first use, so repeated clicks reuse one window.
            ToolWindowPane window = this.FindToolWindow(typeof(MainToolWindow), 0, true);
            // A pane without a Frame cannot be shown, so both cases fail as a COM error that the
            // shell can report.
            if ((null == window) || (null == window.Frame))
            {
                throw new COMException(Resources.CanNotCreateWindow);
            }
            // Frame is typed as object on the pane and has to be cast to IVsWindowFrame before it
            // can be shown.
            IVsWindowFrame windowFrame = (IVsWindowFrame)window.Frame;
            // Show returns an HRESULT rather than throwing, so a failure is turned into an
            // exception here.
            ErrorHandler.ThrowOnFailure(windowFrame.Show());
        }


        public CustomizedUI.CMFindControl findControl;

        /// <summary>
        /// Has the shape of a menu command handler but is not registered as one in Initialize.
        /// </summary>
        private void CreateCMFindToolWindow(object sender, EventArgs e)
        {
            // Only the pane and its frame are built here; the window stays hidden, and its
            // visibility is left to the shell through the visibility registration on the class.
            ToolWindowPane window = this.FindToolWindow(typeof(CustomizedUI.CMFindToolWindow), 0, true);
            if ((null == window) || (null == window.Frame))
            {
                throw new COMException("Can not create window.");
            }
            // Don't show it on creation because there doesn't seem to be enough info to populate it
        }

        public void ShowCMFindToolWindow()
        {
            ToolWindowPane window = this.FindToolWindow(typeof(CustomizedUI.CMFindToolWindow), 0, true);
            if ((null == window) || (null == window.Frame))
            {
                throw new COMException(Resources.CanNotCreateWindow);
            }
            IVsWindowFrame windowFrame = (IVsWindowFrame)window.Frame;
            ErrorHandler.ThrowOnFailure(windowFrame.Show());
        }

        /// <summary>
        /// Returns a string representing a resource, previously trafnsfrered from resx to .h
        /// via the resource compiler tool rc.exe (unmanaged).
        /// </summary>
        /// <param name="resourceName">
        /// The value for the property $(ProductDetails) of the resx created project, which is
        /// strored as a resource .h file after the resource compiler (rc.exe) has run.
        /// </param>
        /// <returns>The requested resource; throws if the resource manager is unavailable or the lookup fails.</returns>
        internal string GetResourceString(string resourceName)
        {
            string resourceValue;
            // GetService returns null when the package is not yet sited, so this must not be
            // called before Initialize.
            IVsResourceManager resourceManager = (IVsResourceManager)GetService(typeof(SVsResourceManager));
            if (resourceManager == null)
            {
                throw new InvalidOperationException("Could not get SVsResourceManager service. Make sure the package is Sited before calling this method");
            }
            // The package GUID names the satellite resources to search; -1 asks for the resource
            // in the current UI language.
            Guid packageGuid = this.GetType().GUID;
            // The value comes back through an out parameter and is meaningful only when the
            // HRESULT shows success, hence the check below.
            int hr = resourceManager.LoadResourceString(ref packageGuid, -1, resourceName, out resourceValue);
            ErrorHandler.ThrowOnFailure(hr);
            return resourceValue;
        }

        /////////////////////////////////////////////////////////////////////////////
        // Overriden Package Implementation

        /// <summary>
        /// Initialization of the package; this method is called right after the package is sited, so this is the place
        /// where you can put all the initialization code that rely on services provided by VisualStudio.
        /// </summary>
        protected override void Initialize()
        {
            Trace.WriteLine(String.Format(System.Globalization.CultureInfo.CurrentCulture, "Entering Initialize() of: {0}", this.ToString()));
            // base.Initialize must run first because it sets up the service container that the
            // GetService call below depends on.
            base.Initialize();

			// Hook up menu handler
            OleMenuCommandService mcs = GetService(typeof(IMenuCommandService)) as OleMenuCommandService;
            // The command service may be missing, for example in a host without menus; in that
            // case the package loads without a command instead of failing.
            if (null != mcs)
            {
                // 257 has to match the command id declared in the command table of the menu
                // resource, or the click never reaches ShowToolWindow.
                CommandID toolwndCommandID = new CommandID(GuidList.guidCodeSummarizerCmdSet, 257);
                MenuCommand menuToolWin = new MenuCommand(ShowToolWindow, toolwndCommandID);
                mcs.AddCommand(menuToolWin);
            }
        }

        protected override void Dispose(bool disposing) 
        {
            base.Dispose(disposing);
        }


        #region Bitmap Resource identifiers
        private const int bitmapResourceID = 300; // This bitmap must be in VSPackage.Resources.resx
        #endregion


    }
}
