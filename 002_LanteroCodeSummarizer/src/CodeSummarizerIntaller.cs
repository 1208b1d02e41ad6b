/*
 * Blocks installation while Visual Studio is running: Install checks every running process before
 * handing off to the base installer, and RunInstaller(true) lets installer tools find and run this
 * class.
 */
using System;
using System.Diagnostics;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Configuration.Install;

namespace Lantero.CodeSummarizer
{
    [RunInstaller(true)]
    public partial class CodeSummarizerIntaller : System.Configuration.Install.Installer
    {
        public CodeSummarizerIntaller()
        {
            InitializeComponent();
        }

        public override void Install(IDictionary stateSaver)
        {
            Process[] processStack = System.Diagnostics.Process.GetProcesses();
            string tempProccessName;

            foreach (Process p in processStack) 
            {
                tempProccessName = p.ProcessName.ToUpper();
                // Upper-casing first makes the match case-insensitive, so a process named devenv
                // or DevEnv also stops the install.
                if (tempProccessName.CompareTo("DEVENV") == 0) {

                    throw new InstallException("Please close all Visual Studio instances before install this package.");
                }
            }
            // Reached only when no process matched, because the throw above skips the base install
            // entirely.
            base.Install(stateSaver);
        }
    }
}
