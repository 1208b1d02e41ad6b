/*
 * Hosts the tool window pane: it creates a MainControl, exposes it as the pane's window, and once
 * the package is attached, wires the control to the package and registers menu commands. Each
 * command handler forwards straight to a method on the control, so the control does the work and
 * this class only routes command IDs to it. The control must exist before OnToolWindowCreated
 * runs, because that method hands it the package and stores it in the package's mainControl field.
 */
using System;
using System.ComponentModel.Design;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using Microsoft.VisualStudio.Shell;
using Microsoft.VisualStudio.Shell.Interop;

namespace Lantero.CodeSummarizer
{
    [Guid("290ff42a-19e6-4cc6-bace-2d707c7722b0")]
    public class MainToolWindow : ToolWindowPane
    {
        private MainControl control;

        /// <summary>
        /// Passing null to the base means there is no service provider at construction time; the
        /// package is only reached later, in OnToolWindowCreated.
        /// </summary>
        public MainToolWindow()
            : base(null)
        {
            // This caption is replaced in OnToolWindowCreated by a string looked up through the
            // package.
            this.Caption = Resources.ToolWindowTitle;
            this.BitmapResourceID = 301;
            this.BitmapIndex = 0;
            this.ToolBar = new CommandID(GuidList.guidCodeSummarizerCmdSet, 258);
            this.ToolBarLocation = (int)VSTWT_LOCATION.VSTWT_TOP;
            control = new MainControl();
        }

        /// <summary>
        /// The host shows this window as the pane's content, so the control created in the
        /// constructor is what appears in the pane.
        /// </summary>
        public override IWin32Window Window
        {
            get { return control; }
        }

        public override void OnToolWindowCreated()
        {
            base.OnToolWindowCreated();

            // The direct cast throws if the owning package is of any type other than
            // CodeSummarizer.
            CodeSummarizer package = (CodeSummarizer)this.Package;
            control.SetPackage(package);
            package.mainControl = control;
            this.Caption = package.GetResourceString("ToolWindowTitle");

            // If the menu command service is unavailable, none of the commands below is registered
            // and this pane handles none of them.
            OleMenuCommandService mcs = GetService(typeof(IMenuCommandService)) as OleMenuCommandService;
            if (mcs != null)
            {
                // Each CommandID pairs the shared command set GUID with a distinct number, and a
                // command with that pair reaches the handler registered here.
                CommandID mapCurFileId = new CommandID(GuidList.guidCodeSummarizerCmdSet, 288);
                MenuCommand mapCurFileCmd = new MenuCommand(new EventHandler(DoMapCurFile), mapCurFileId);
                mcs.AddCommand(mapCurFileCmd);

                CommandID mapFileId = new CommandID(GuidList.guidCodeSummarizerCmdSet, 304);
                MenuCommand mapFileCmd = new MenuCommand(new EventHandler(DoMapFile), mapFileId);
                mcs.AddCommand(mapFileCmd);

                CommandID refreshId = new CommandID(GuidList.guidCodeSummarizerCmdSet, 309);
                MenuCommand refreshCmd = new MenuCommand(new EventHandler(DoRefresh), refreshId);
                mcs.AddCommand(refreshCmd);

                CommandID refreshCurSelId = new CommandID(GuidList.guidCodeSummarizerCmdSet, 311);
                MenuCommand refreshCurSelCmd = new MenuCommand(new EventHandler(DoRefreshCurSel), refreshCurSelId);
                mcs.AddCommand(refreshCurSelCmd);

                CommandID favoritesId = new CommandID(GuidList.guidCodeSummarizerCmdSet, 320);
                MenuCommand favoritesCmd = new MenuCommand(new EventHandler(DoFavorites), favoritesId);
                mcs.AddCommand(favoritesCmd);

                CommandID functionsId = new CommandID(GuidList.guidCodeSummarizerCmdSet, 336);
                MenuCommand functionsCmd = new MenuCommand(new EventHandler(DoFunctions), functionsId);
                mcs.AddCommand(functionsCmd);

                CommandID markersId = new CommandID(GuidList.guidCodeSummarizerCmdSet, 352);
                MenuCommand markersCmd = new MenuCommand(new EventHandler(DoMarkers), markersId);
                mcs.AddCommand(markersCmd);

                CommandID collectionId = new CommandID(GuidList.guidCodeSummarizerCmdSet, 368);
                MenuCommand collectionCmd = new MenuCommand(new EventHandler(ShowCollection), collectionId);
                mcs.AddCommand(collectionCmd);
            }
        }

        private void DoMapCurFile(object sender, EventArgs arguments)
        {
            // Differs from DoRefresh only in the first argument passed to MapFile; both pass an
            // empty string as the second.
            control.MapFile(0, "");
        }

        private void DoMapFile(object sender, EventArgs arguments)
        {
            control.ShowOpenDocuments();
        }

        private void DoRefresh(object sender, EventArgs arguments)
        {
            control.MapFile(1, "");
        }

        private void DoRefreshCurSel(object sender, EventArgs arguments)
        {
            control.MapCurSelection();
        }

        private void DoFavorites(object sender, EventArgs arguments)
        {
            control.ShowFavoriteList();
        }

        private void DoFunctions(object sender, EventArgs arguments)
        {
            control.ShowFunctionList();
        }

        private void DoMarkers(object sender, EventArgs arguments)
        {
            control.ShowCodeMarkerList();
        }

        private void ShowCollection(object sender, EventArgs arguments)
        {
            control.ShowCollection();
        }
    }
}
