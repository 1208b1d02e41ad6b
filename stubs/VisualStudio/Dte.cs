// The stand-in for Visual Studio: its automation model (EnvDTE), served as SDTE over the stand-in's live
// state: the open tabs (Documents, ActiveDocument), the solution made of the files given at start (one
// project per folder, C# or Visual C++ after its files; a file opened later joins a Miscellaneous Files
// project) and the debugger's breakpoints (FileLine 1-based, as in Visual Studio), toggled by F9.
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace StandIn
{
	public class Dte
	{
		private const string PhysicalFile = "{6BB5F8EE-4483-11D3-8BCF-00C04F8EC28C}";
		private const string CSharpProject = "{FAE04EC0-301F-11D3-BF4B-00C04F79EFBC}";
		private const string CppProject = "{8BC9CEB8-8B4A-11D0-8D11-00A0C91BC942}";
		private const string MiscProject = "{66A2671D-8FB5-11D2-AA7E-00C04F688DDE}";
		private const string CSharpLanguage = "{B5E9BD34-6D3E-4B5D-925E-8A43B79820B4}";
		private const string CppLanguage = "{B5E9BD32-6D3E-4B5D-925E-8A43B79820B4}";

		public readonly EnvDTE.DTE Object;
		private readonly Host host;
		private readonly List<EnvDTE.Project> projects = new List<EnvDTE.Project>();
		private readonly List<EnvDTE.ProjectItem> miscItems = new List<EnvDTE.ProjectItem>();
		private readonly Dictionary<string, EnvDTE.ProjectItem> items = new Dictionary<string, EnvDTE.ProjectItem>();
		private readonly List<EnvDTE.Breakpoint> breakpoints = new List<EnvDTE.Breakpoint>();
		private readonly EnvDTE.Project misc;

		public Dte(Host host)
		{
			this.host = host;
			misc = Project("Miscellaneous Files", "", MiscProject, "", miscItems);
			EnvDTE.Solution solution = Fake.Make<EnvDTE.Solution>(new Members
			{
				{ "get_IsOpen", a => projects.Count > 0 },
				{ "get_Projects", a => Fake.Collection<EnvDTE.Projects>(() => projects) }
			});
			EnvDTE.Debugger debugger = Fake.Make<EnvDTE.Debugger>(new Members
			{
				{ "get_Breakpoints", a => Fake.Collection<EnvDTE.Breakpoints>(() => breakpoints) }
			});
			EnvDTE.Documents documents = Fake.Make<EnvDTE.Documents>(new Members
			{
				{ "GetEnumerator", a => host.Docs.Select(d => d.Document).ToList().GetEnumerator() },
				{ "Open", a => host.Open((string)a[0]).Document }
			});
			Object = Fake.Make<EnvDTE.DTE>(new Members
			{
				{ "get_ActiveDocument", a => host.Active == null ? null : host.Active.Document },
				{ "get_Documents", a => documents },
				{ "get_Solution", a => solution },
				{ "get_Debugger", a => debugger }
			});
		}

		/// <summary>
		/// A new solution: one project per folder of the files, named after the folder; the project is
		/// C# when one of its files is, Visual C++ otherwise. Breakpoints go with the old solution.
		/// </summary>
		public void Solution(IEnumerable<string> files)
		{
			projects.Clear();
			items.Clear();
			miscItems.Clear();
			breakpoints.Clear();
			foreach (IGrouping<string, string> folder in files.GroupBy(f => Path.GetDirectoryName(f)))
			{
				bool cs = folder.Any(f => Path.GetExtension(f).ToLower() == ".cs");
				string name = Path.GetFileName(folder.Key);
				List<EnvDTE.ProjectItem> list = new List<EnvDTE.ProjectItem>();
				EnvDTE.Project project = Project(name, Path.Combine(folder.Key, name + (cs ? ".csproj" : ".vcxproj")), cs ? CSharpProject : CppProject, cs ? CSharpLanguage : CppLanguage, list);
				foreach (string file in folder.Distinct())
				{
					list.Add(items[file] = Item(file, project));
				}
				projects.Add(project);
			}
		}

		/// <summary>
		/// The DTE Document of an open file; its ProjectItem is its solution item, or one of the
		/// Miscellaneous Files project.
		/// </summary>
		public EnvDTE.Document Document(Doc doc)
		{
			if (!items.ContainsKey(doc.FullName))
			{
				miscItems.Add(items[doc.FullName] = Item(doc.FullName, misc));
			}
			EnvDTE.ProjectItem item = items[doc.FullName];
			EnvDTE.TextDocument text = Fake.Make<EnvDTE.TextDocument>(new Members());
			EnvDTE.TextSelection selection = Fake.Make<EnvDTE.TextSelection>(new Members
			{
				{ "GotoLine", a => { host.Select(doc); doc.SetCaret((int)a[0] - 1, 0); return null; } }
			});
			return Fake.Make<EnvDTE.Document>(new Members
			{
				{ "get_FullName", a => doc.FullName },
				{ "get_ProjectItem", a => item },
				{ "Object", a => text },
				{ "get_Selection", a => selection }
			});
		}

		/// <summary>
		/// F9: a breakpoint on a line (1-based), or none if it had one.
		/// </summary>
		public void ToggleBreakpoint(string file, int line)
		{
			EnvDTE.Breakpoint old = breakpoints.Find(b => b.File == file && b.FileLine == line);
			if (old != null)
			{
				breakpoints.Remove(old);
				return;
			}
			breakpoints.Add(Fake.Make<EnvDTE.Breakpoint>(new Members
			{
				{ "get_File", a => file },
				{ "get_FileLine", a => line },
				{ "get_Enabled", a => true }
			}));
		}

		private static EnvDTE.Project Project(string name, string fullName, string kind, string language, List<EnvDTE.ProjectItem> list)
		{
			EnvDTE.CodeModel codeModel = Fake.Make<EnvDTE.CodeModel>(new Members
			{
				{ "get_Language", a => language }
			});
			return Fake.Make<EnvDTE.Project>(new Members
			{
				{ "get_Name", a => name },
				{ "get_FullName", a => fullName },
				{ "get_Kind", a => kind },
				{ "get_ProjectItems", a => Fake.Collection<EnvDTE.ProjectItems>(() => list) },
				{ "get_CodeModel", a => codeModel }
			});
		}

		private static EnvDTE.ProjectItem Item(string file, EnvDTE.Project project)
		{
			EnvDTE.Property[] properties =
			{
				Property("Name", Path.GetFileName(file)),
				Property("FullPath", file),
				Property("Extension", Path.GetExtension(file))
			};
			return Fake.Make<EnvDTE.ProjectItem>(new Members
			{
				{ "get_Kind", a => PhysicalFile },
				{ "get_Properties", a => Fake.Collection<EnvDTE.Properties>(() => properties) },
				{ "get_SubProject", a => null },
				{ "get_ProjectItems", a => Fake.Collection<EnvDTE.ProjectItems>(() => new EnvDTE.ProjectItem[0]) },
				{ "get_FileCodeModel", a => null },
				{ "get_ContainingProject", a => project }
			});
		}

		private static EnvDTE.Property Property(string name, object value)
		{
			return Fake.Make<EnvDTE.Property>(new Members
			{
				{ "get_Name", a => name },
				{ "get_Value", a => value }
			});
		}
	}
}
