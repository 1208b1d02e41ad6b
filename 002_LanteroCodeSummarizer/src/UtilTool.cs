using System;
using System.IO;

using Microsoft.Win32;
using System.Security.AccessControl;

namespace Lantero.CodeSummarizer
{
	class UtilTool
	{


		/// <summary>
		/// Returns an empty string when the CodeBase value is empty or any step throws. A missing
		/// key or value throws and so also yields an empty string. The key is only read.
		/// </summary>
		public static string GetInstallDir()
		{
			string cmDir = "";

			RegistryKey hkLocalMachine = Registry.LocalMachine;
			RegistryKey keyPackAge = null;
        
			try
			{

				keyPackAge = hkLocalMachine.OpenSubKey(@"SOFTWARE\Microsoft\VisualStudio\8.0\Packages\{224ad1aa-7b93-4a27-a74a-44e45c0576d0}");
				

				string codeBase = "";
				codeBase = (string)keyPackAge.GetValue("CodeBase");
				if (codeBase.Length == 0)
				{
					return cmDir;
				}
				
		      
				FileInfo fi = new FileInfo(codeBase);
				cmDir = fi.DirectoryName;

			}
			catch (System.Exception)
			{
				
			}
			finally
			{
				if (keyPackAge != null)
					keyPackAge.Close();
			}

			return cmDir;

		}
	}
}
