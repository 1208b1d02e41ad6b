using System;
using System.Collections;
using System.Configuration.Install;
using System.Diagnostics;
using System.IO;
using System.Threading;
using Xunit;

namespace Lantero.CodeSummarizer.Tests
{
	public class InstallerTests
	{
		static string PackageDir()
		{
			return Path.GetDirectoryName(new Uri(typeof(CodeSummarizerIntaller).Assembly.CodeBase).LocalPath);
		}

		[Fact]
		public void InstallutilInstallsThePackageAssembly()
		{
			// Mono's installutil takes an argument that starts with '/' for a switch, so the
			// assembly is named relative to the working directory, as the README says.
			ProcessStartInfo info = new ProcessStartInfo("mono");
			info.Arguments = "\"" + Path.Combine(Path.GetDirectoryName(typeof(object).Assembly.Location), "installutil.exe") + "\" Lantero.CodeSummarizer.dll";
			info.WorkingDirectory = PackageDir();
			info.UseShellExecute = false;
			info.RedirectStandardOutput = true;
			info.RedirectStandardError = true;
			using (Process installutil = Process.Start(info))
			{
				string output = installutil.StandardOutput.ReadToEnd();
				string errors = installutil.StandardError.ReadToEnd();
				installutil.WaitForExit();
				Assert.Equal("", errors);
				Assert.Contains("OnAfterInstall", output);
			}
		}

		[Fact]
		public void InstallRefusesWhileDevenvRuns()
		{
			// A copy of a harmless program, named devenv, stands for a running Visual Studio.
			string dir = Path.Combine(Path.GetTempPath(), "lantero-devenv-" + Guid.NewGuid().ToString("N"));
			Directory.CreateDirectory(dir);
			string devenvPath = Path.Combine(dir, "devenv");
			File.Copy("/bin/sleep", devenvPath);
			ProcessStartInfo info = new ProcessStartInfo(devenvPath, "60");
			info.UseShellExecute = false;
			Process devenv = Process.Start(info);
			try
			{
				// The child carries the name devenv once it has been exec'd.
				for (int i = 0; i < 100 && Process.GetProcessById(devenv.Id).ProcessName != "devenv"; ++i)
					Thread.Sleep(50);

				InstallException e = Assert.Throws<InstallException>(() => new CodeSummarizerIntaller().Install(new Hashtable()));
				Assert.Equal("Please close all Visual Studio instances before install this package.", e.Message);
			}
			finally
			{
				devenv.Kill();
				devenv.WaitForExit();
				Directory.Delete(dir, true);
			}
		}
	}
}
