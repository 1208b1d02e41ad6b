/*
 * Builds a table of the open solution's projects and, for each one, the source and text files
 * worth indexing, using the Visual Studio automation model. The constructor loads the set of
 * accepted file extensions first, so the filter is ready before GetProjectTable walks anything.
 * GetProjectTable starts a fresh table and calls NavigateProject for each top-level project.
 * NavigateProject and NavigateProjectItems call each other recursively: sub-projects get their own
 * entry, and files under folders are added to the nearest enclosing project. Errors on a single
 * project or item are swallowed, so one bad node only drops that part of the result.
 */
using System;
using System.Collections;


using EnvDTE; //EnvDTE.Project, EnvDTE.Property


using Microsoft.VisualStudio.Shell;
using Microsoft.VisualStudio.Shell.Interop;



namespace Lantero.CodeSummarizer.CommonUtils
{
    internal class ProjectsInfo
	{
		/// <summary>
		/// Keyed by project name, with ProjectEntry values. It is replaced on every GetProjectTable
		/// call and filled only during that call.
		/// </summary>
		private Hashtable projectTable; 
		
		public ProjectsInfo(){
			// Field initializers run before the constructor body, so Indexables already exists
			// when it is filled here.
			FillIndexables();
		}
		public Hashtable GetProjectTable()
		{
			// A new table is created on each call, so repeated calls never mix results from an
			// earlier solution.
			projectTable= new Hashtable();

			EnvDTE.DTE dte = (EnvDTE.DTE)Microsoft.VisualStudio.Shell.Package.GetGlobalService(typeof(EnvDTE.DTE));

			// With no IDE service, no solution or a closed solution, the caller gets an empty
			// table instead of null.
			if(dte==null || dte.Solution==null || (! dte.Solution.IsOpen) ){
				return projectTable;
			}

			EnvDTE.Project prj;
			foreach (EnvDTE.Project item in dte.Solution.Projects)
			{
				prj = item;
				NavigateProject(prj);
			}			
	
			
			return projectTable;
		}

		private void NavigateProject(EnvDTE.Project prj)
		{
			if(prj==null){
				return ;
			}
		
			try
			{
				bool bskip=true;
				// Only the solution-items kind sets bskip to true, so such entries are ignored
				// along with everything beneath them.
				GetProjectKind(prj.Kind, out bskip);
				if(bskip){
					return ;
				}
			
				
				ProjectEntry newprjentry = new ProjectEntry();
				newprjentry.Name = prj.Name;
				newprjentry.FilePath = prj.FullName;
				
				// Hashtable.Add throws on a name already present. The catch below then ends this
				// call, so the second project's files are not walked.
				projectTable.Add(newprjentry.Name,newprjentry);

				//fill project files table
				NavigateProjectItems(prj.ProjectItems, newprjentry);
			}
			catch(Exception ){}
		}

		private void NavigateProjectItems(EnvDTE.ProjectItems prjItems,ProjectEntry prjentry)
		{
			if(prjItems==null){
				return ;
			}
			EnvDTE.ProjectItem prjItem;
			bool bInterestFile;
						
			
			
			// Items that are not physical files are still walked for children below, so files
			// inside folders are reached.
			foreach (EnvDTE.ProjectItem item in prjItems)
			{
				prjItem = item;
				
				//get the file path
				bInterestFile = true;
				// The kind check is an exact string match, so only the physical-file GUID in its
				// listed form marks an item as a candidate.
				GetProjectItemKind(prjItem.Kind, out bInterestFile);
				try
				{
					if( bInterestFile)
					{
						string sName = ""; 
						string sFilePath = "";
						string sFileExt = "";
						// Only three properties are read. Any that are absent stay as empty
						// strings, which the length checks below reject.
						foreach (Property property in prjItem.Properties)
						{
							if( property.Name == "Name")
								sName = (string)property.Value;
							else if( property.Name == "FullPath")
								sFilePath = (string)property.Value;
							else if( property.Name == "Extension")
								sFileExt = (string)property.Value;
						}
										

						// Example: an item with extension ".CS" and a non-empty full path passes,
						// because IsFileIndexable lowercases the extension to ".cs".
						if( sFileExt.Length>0 && sFilePath.Length>0 && IsFileIndexable(sFileExt))
						{
							FileEntry entry = new FileEntry();

							entry.Name = sName;
							entry.FilePath = sFilePath;

							prjentry.TextFiles.Add(sFilePath,entry);
						}
						
					}
				}
				catch(Exception ){}
				

				// A sub-project becomes a separate ProjectEntry. Any other item's children are
				// added to the current project.
				if( prjItem.SubProject!=null)
				{
					NavigateProject(prjItem.SubProject);
				}
				else
				{
					NavigateProjectItems(prjItem.ProjectItems,prjentry);
				}
			}
		}

		/// <summary>
		/// Get the type of project
		/// </summary>
		/// <param name="kind">The kind guid of the project</param>
		/// <param name="bskip">out, whether the project is to be skipped</param>
		private string GetProjectKind( string kind , out bool bskip)
		{
			bskip = false;
			string ans = "";
			// Both sides are upper-cased, so GUID case in the project's Kind does not matter. A
			// null kind throws, and NavigateProject's catch absorbs it.
			if(kind.ToUpper() == "{F184B08F-C81C-45F6-A57F-5ABD9991F28F}".ToUpper())
				ans = "VSLangProj.PrjKind.prjKindVBProject";
			if(kind.ToUpper() == "{FAE04EC0-301F-11D3-BF4B-00C04F79EFBC}".ToUpper())
				ans = "VSLangProj.PrjKind.prjKindCSharpProject";
			if(kind.ToUpper() == "{E6FDF86B-F3D1-11D4-8576-0002A516ECE8}")
				ans = "VSLangProj2.PrjKind2.prjKindVJSharpProject";
			if(kind.ToUpper() =="{CB4CE8C6-1BDB-4dc7-A4D3-65A1999772F8}".ToUpper())
				ans ="VSLangProj2.PrjKind2.prjKindSDEVBProject";
			if(kind.ToUpper() =="{20D4826A-C6FA-45db-90F4-C717570B9F32}".ToUpper())
				ans ="VSLangProj2.PrjKind2.prjKindSDECSharpProject";
			if(kind.ToUpper() == "{66A2671D-8FB5-11D2-AA7E-00C04F688DDE}".ToUpper()) //vsProjectKindMisc
				ans= "EnvDTE.Constants.vsProjectKindMisc";
			if(kind.ToUpper() == "{66A26720-8FB5-11D2-AA7E-00C04F688DDE}".ToUpper()) //vsProjectKindSolutionItems
			{
				ans= "EnvDTE.Constants.vsProjectKindSolutionItems";
				bskip = true; //solution items
			}
			if(kind.ToUpper() == "{67294A52-A4F0-11D2-AA88-00C04F688DDE}".ToUpper()) //vsProjectKindUnmodeled
				ans= "EnvDTE.Constants.vsProjectKindUnmodeled";
			if(kind.ToUpper() == "{13B7A3EE-4614-11D3-9BC7-00C04F79DE25}".ToUpper())

				ans="VSLangProj.PrjKind.prjKindVSAProject";	
			if(kind.ToUpper() =="{7D353B21-6E36-11D2-B35A-0000F81F0C06}")
				ans = "Enterprise project";
			if(kind.ToUpper() =="{8BC9CEB8-8B4A-11D0-8D11-00A0C91BC942}")
				ans = "C++ project";
			if(kind.ToUpper() =="{54435603-DBB4-11D2-8724-00A0C9A8B90C}")
				ans = "Setup project";
			

			return ans;

		}

		/// <summary>
		/// get the type of projectitem
		/// </summary>
		/// <param name="sProjectItemKind">project item guid</param>
		/// <param name="isfile"> out ,yes if it is a interested project file</param>
		private string GetProjectItemKind( string sProjectItemKind , out bool isfile)
		{
			string ans = "";
			// False unless the physical-file GUID matches. Folders and other kinds are not treated
			// as files.
			isfile = false;
			if( sProjectItemKind == "{66A2671F-8FB5-11D2-AA7E-00C04F688DDE}")  //vsProjectItemKindMisc
				ans = "EnvDTE.Constants.vsProjectItemKindMisc";
			if( sProjectItemKind == "{6BB5F8EE-4483-11D3-8BCF-00C04F8EC28C}")  //vsProjectItemKindPhysicalFile
			{
				ans = "EnvDTE.Constants.vsProjectItemKindPhysicalFile";
				isfile = true; 
			}
			if( sProjectItemKind == "{6BB5F8EF-4483-11D3-8BCF-00C04F8EC28C}") //vsProjectItemKindPhysicalFolder
				ans = "EnvDTE.Constants.vsProjectItemKindPhysicalFolder";
			if( sProjectItemKind == "{66A26722-8FB5-11D2-AA7E-00C04F688DDE}") //vsProjectItemKindSolutionItems
				ans = "EnvDTE.Constants.vsProjectItemKindSolutionItems";	
			if( sProjectItemKind == "{EA6618E8-6E24-4528-94BE-6889FE16485C}") //vsProjectItemKindSubProject
					ans = "EnvDTE.Constants.vsProjectItemKindSubProject";
			if( sProjectItemKind == "{6BB5F8F0-4483-11D3-8BCF-00C04F8EC28C}") //vsProjectItemKindVirtualFolder
				ans = "EnvDTE.Constants.vsProjectItemKindVirtualFolder";	

			return ans;
		}

		/// <summary>
		/// Holds the accepted extensions in lowercase with a leading dot. Only the keys are used,
		/// and the stored values carry no meaning.
		/// </summary>
		Hashtable Indexables = new Hashtable();

		/// <summary>
		/// Determines whether the file can be indexed
		/// </summary>
		/// <param name="ext">extension of the file</param>
		/// <returns>true if the file is indexable</returns>
		private bool IsFileIndexable( string ext)
		{
			bool ans = false;
			// Membership is tested on the lowercased extension, so the lookup ignores case as long
			// as every key stays lowercase.
			if( Indexables.ContainsKey(ext.ToLower()))
			{
				ans = true;
			}
			return ans;
		}
		/// <summary>
		/// Fills Indexables with indexable file extensions
		/// </summary>
		private void FillIndexables()
		{
			// Each key must be unique, because Hashtable.Add throws on a duplicate and that would
			// make the constructor fail.
			Indexables.Add(".rc",0);
			Indexables.Add(".rct",0);
			Indexables.Add(".resources",0);
			Indexables.Add(".resx",0);
			Indexables.Add(".c",0);
			Indexables.Add(".cpp",0);
			Indexables.Add(".cxx",0);
			Indexables.Add(".cc",0);
			Indexables.Add(".tli",0);
			Indexables.Add(".tlh",0);
			Indexables.Add(".h",0);
			Indexables.Add(".hpp",0);
			Indexables.Add(".hxx",0);
			Indexables.Add(".hh",0);
			Indexables.Add(".inl",0);
			Indexables.Add(".idl",0);
			Indexables.Add(".asm",0);
			Indexables.Add(".inc",0);
			Indexables.Add(".cs",0);
			Indexables.Add(".vb",0);
			Indexables.Add(".jsl",0);
			Indexables.Add(".java",0);
			Indexables.Add(".xsd",0);
			Indexables.Add(".wsdl",0);
			Indexables.Add(".xml",0);
			Indexables.Add(".htm",0);
			Indexables.Add(".html",0);
			Indexables.Add(".css",0);
			Indexables.Add(".vbs",0);
			Indexables.Add(".js",0);
			Indexables.Add(".wsf",0);
			Indexables.Add(".sql",0);
			Indexables.Add(".prc",0);
			Indexables.Add(".viw",0);
			Indexables.Add(".trg",0);
			Indexables.Add(".rul",0);
			Indexables.Add(".def",0);
			Indexables.Add(".usr",0);
			Indexables.Add(".dbs",0);
			Indexables.Add(".udf",0);
			Indexables.Add(".tab",0);
			Indexables.Add(".txt",0);
			Indexables.Add(".asp",0);
			Indexables.Add(".aspx",0);
			Indexables.Add(".ascx",0);
			Indexables.Add(".config",0);
		}

	}
}
