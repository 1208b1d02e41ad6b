/*
 * Checks how ProjectState gathers preprocessor macros and include paths from a project item, with
 * Castle DynamicProxy objects in place of the Visual Studio project interfaces. Fake answers each
 * member with a value given under its name, so a test builds only the chain of project,
 * configuration and tool members that ProjectState reads. CppState wires one compiler tool each
 * for the file, the project and any property sheets under configuration Debug, then runs
 * FillProjectState. The tests compare the resulting macro tables and path lists for inheritance
 * markers, command-line options and predefined macros.
 */
using System;
using System.Collections;
using System.Linq;
using Castle.DynamicProxy;
using EnvDTE;
using Lantero.CodeSummarizer.CodeParsers;
using Microsoft.VisualStudio.VCProjectEngine;
using Xunit;

namespace Lantero.CodeSummarizer.Tests
{
	/// <summary>
	/// An interop object made by Castle DynamicProxy from name, value pairs: a member answers the
	/// value given under its name (a getter under its property's name; a dictionary value is
	/// indexed by the call's argument, as Item is); any other member answers its type's default.
	/// </summary>
	sealed class Fake : IInterceptor
	{
		/// <summary>
		/// One generator serves every fake. A proxy has no target, so every call, getters included,
		/// reaches Intercept.
		/// </summary>
		static readonly ProxyGenerator generator = new ProxyGenerator();
		readonly Hashtable members = new Hashtable();

		public static T Of<T>(params object[] nameValues)
		{
			// nameValues is read as alternating name and value. An odd count throws
			// IndexOutOfRangeException at the last name, and a repeated name keeps its last value.
			Fake fake = new Fake();
			for (int i = 0; i < nameValues.Length; i += 2)
				fake.members[nameValues[i]] = nameValues[i + 1];
			return (T)generator.CreateInterfaceProxyWithoutTarget(typeof(T), fake);
		}

		public void Intercept(IInvocation invocation)
		{
			string name = invocation.Method.Name;
			// A getter such as get_Count is looked up as Count, so a property's value is given
			// under its plain name; a method such as Item is looked up under its own name.
			object value = members[name.StartsWith("get_") ? name.Substring(4) : name];
			// A one-argument call whose value is a dictionary, as Item("Debug") or Item(1),
			// answers the entry under that argument, or null when there is none.
			if (value is IDictionary && invocation.Arguments.Length == 1)
				value = ((IDictionary)value)[invocation.Arguments[0]];
			Type type = invocation.Method.ReturnType;
			// A member given no value answers its type's default, such as false for a bool or 0
			// for Count, so value-typed members can be left unset.
			if (value == null && type.IsValueType && type != typeof(void))
				value = Activator.CreateInstance(type);
			invocation.ReturnValue = value;
		}
	}

	public class ProjectStateTests
	{
		const string CSharpGuid = "{B5E9BD34-6D3E-4B5D-925E-8A43B79820B4}";
		const string VCGuid = "{B5E9BD32-6D3E-4B5D-925E-8A43B79820B4}";

		/// <summary>
		/// Builds the chain ProjectState walks from the item: ContainingProject, its
		/// CodeModel.Language, ConfigurationManager.ActiveConfiguration named Debug with its
		/// Properties, and the Object of both project and item. C++ tests set those two Objects to
		/// the VCProject and VCFile.
		/// </summary>
		static ProjectItem Item(string language, Properties configProperties, object projectObject, object itemObject)
		{
			Configuration active = Fake.Of<Configuration>("ConfigurationName", "Debug", "Properties", configProperties);
			Project project = Fake.Of<Project>("CodeModel", Fake.Of<CodeModel>("Language", language),
				"ConfigurationManager", Fake.Of<ConfigurationManager>("ActiveConfiguration", active), "Object", projectObject);
			return Fake.Of<ProjectItem>("ContainingProject", project, "Object", itemObject);
		}

		static ProjectItem CSharpItem(string language, string defineConstants)
		{
			Property defines = Fake.Of<Property>("Value", defineConstants);
			// Properties.Item("DefineConstants") answers a Property whose Value is the raw string.
			return Item(language, Fake.Of<Properties>("Item", new Hashtable { { "DefineConstants", defines } }), null, null);
		}

		static IVCCollection Collection(params object[] keyItems)
		{
			Hashtable items = new Hashtable();
			for (int i = 0; i < keyItems.Length; i += 2)
				items[keyItems[i]] = keyItems[i + 1];
			// Item(key) looks the key up among the given key, value pairs and answers null for a
			// key not given.
			return Fake.Of<IVCCollection>("Item", items);
		}

		/// <summary>
		/// A C++ source item of a project in configuration Debug, with compiler tools for the file,
		/// the project and each property sheet (first sheet first).
		/// </summary>
		static ProjectState CppState(VCCLCompilerTool file, VCCLCompilerTool project, machineTypeOption machine, params VCCLCompilerTool[] sheets)
		{
			Hashtable sheetItems = new Hashtable();
			// Sheets are keyed from 1 up to Count, the first sheet at 1. Each sheet's Tools
			// answers its compiler tool under VCCLCompilerTool.
			for (int i = 0; i < sheets.Length; ++i)
				sheetItems[i + 1] = Fake.Of<VCPropertySheet>("Tools", Collection("VCCLCompilerTool", sheets[i]));
			VCConfiguration config = Fake.Of<VCConfiguration>(
				"Tools", Collection("VCCLCompilerTool", project, "VCLinkerTool", Fake.Of<VCLinkerTool>("TargetMachine", machine)),
				"PropertySheets", Fake.Of<IVCCollection>("Count", sheets.Length, "Item", sheetItems));
			VCProject vcProject = Fake.Of<VCProject>("Configurations", Collection("Debug", config));
			VCFile vcFile = Fake.Of<VCFile>("FileConfigurations", Collection("Debug", Fake.Of<VCFileConfiguration>("Tool", file)));
			// The language is C++ and the header flag is false, so FillProjectState reads the
			// compiler tools.
			ProjectState state = new ProjectState(CMLanguageType.CMLanguageTypeCPP, false, Item(VCGuid, null, vcProject, vcFile));
			state.FillProjectState();
			return state;
		}

		static string[] Sorted(ICollection keys)
		{
			// Ordinal order puts upper case before '_' and '_' before lower case. For example,
			// __TIMESTAMP__ comes before __TIME__ because 'S' sorts below '_'.
			return keys.Cast<string>().OrderBy(k => k, StringComparer.Ordinal).ToArray();
		}

		[Fact]
		public void CSharpProjectGivesItsDefineConstants()
		{
			// ';', ',', spaces and tabs all separate names. DEBUG given twice appears once, and
			// the empty entry after the last ';' adds nothing.
			ProjectState state = new ProjectState(CMLanguageType.CMLanguageTypeCSharp, false, CSharpItem(CSharpGuid, "DEBUG;TRACE, DEBUG\tCODE_ANALYSIS;"));
			state.FillProjectState();
			Assert.Equal(new[] { "CODE_ANALYSIS", "DEBUG", "TRACE" }, Sorted(state.MacroDefiniations.Keys));
			Assert.Empty(state.MacroDefsFixed);
		}

		[Fact]
		public void HeadersAndOtherLanguagesLeaveTheStateEmpty()
		{
			// A header of a C++ project has no compiler tools, so nothing may read them.
			ProjectState header = new ProjectState(CMLanguageType.CMLanguageTypeCPP, true, Item(VCGuid, null, null, null));
			header.FillProjectState();
			// Another language with a DefineConstants property still yields an empty state.
			ProjectState basic = new ProjectState(CMLanguageType.CMLanguageTypeVB, false, CSharpItem("{B5E9BD33-6D3E-4B5D-925E-8A43B79820B4}", "DEBUG"));
			basic.FillProjectState();
			foreach (ProjectState state in new[] { header, basic })
			{
				Assert.Empty(state.MacroDefiniations);
				Assert.Empty(state.MacroDefsFixed);
				Assert.Empty(state.AdditionalIncDirs);
			}
		}

		[Fact]
		public void CppSourceGivesMacrosIncludesAndPredefinedMacros()
		{
			// None of the tools holds an inheritance marker. The project's and the sheet's
			// definitions join the file's, and WIN32, given by both file and project, is kept
			// once.
			VCCLCompilerTool file = Fake.Of<VCCLCompilerTool>("PreprocessorDefinitions", "FILEDEF;WIN32",
				"AdditionalIncludeDirectories", "src\\inc", "ForcedIncludeFiles", "pch.h",
				"FullIncludePath", "C:\\p\\src\\inc;C:\\p\\common", "IgnoreStandardIncludePath", true);
			VCCLCompilerTool project = Fake.Of<VCCLCompilerTool>("PreprocessorDefinitions", "PRJDEF, WIN32", "AdditionalIncludeDirectories", "common");
			VCCLCompilerTool sheet = Fake.Of<VCCLCompilerTool>("PreprocessorDefinitions", "SHEETDEF", "ForcedIncludeFiles", "sheet.h");
			ProjectState state = CppState(file, project, machineTypeOption.machineNotSet, sheet);

			// Besides the three levels' definitions, machineNotSet still gives _M_IX86 and
			// _M_IX86_FP with the other defaults, and a C++ compile puts __cplusplus among the
			// fixed macros.
			Assert.Equal(new[] { "FILEDEF", "PRJDEF", "SHEETDEF", "WIN32", "_ATL_VER", "_CPPUNWIND", "_INTEGRAL_MAX_BITS", "_MSC_EXTENSIONS", "_M_IX86", "_M_IX86_FP" },
				Sorted(state.MacroDefiniations.Keys));
			Assert.Equal(new[] { "__COUNTER__", "__DATE__", "__FILE__", "__FUNCDNAME__", "__FUNCSIG__", "__FUNCTION__", "__LINE__", "__TIMESTAMP__", "__TIME__", "__cplusplus" },
				Sorted(state.MacroDefsFixed.Keys));
			// The file's forced include comes before the sheet's. AdditionalIncDirs keeps the
			// written relative form, while FullIncludeDirs comes from FullIncludePath split on
			// ';'.
			Assert.Equal(new object[] { "pch.h", "sheet.h" }, state.ForcedIncludeFiles.ToArray());
			Assert.Equal(new object[] { "src\\inc", "common" }, state.AdditionalIncDirs.ToArray());
			Assert.Equal(new object[] { "C:\\p\\src\\inc", "C:\\p\\common" }, state.FullIncludeDirs.ToArray());
			Assert.True(state.IgnoreStandardIncPath);
		}

		[Fact]
		public void InheritMarkersDecideWhatOuterLevelsGive()
		{
			// Definitions: the file splices the project's at $(INHERIT), the project's $(NOINHERIT)
			// keeps the sheet's out, the project's undefinition reaches the file (no marker).
			// Include directories: $(STOPEVALUATING) before $(INHERIT) cancels the splice.
			// Forced includes: markers in any case, spliced once where the first stands.
			VCCLCompilerTool file = Fake.Of<VCCLCompilerTool>("PreprocessorDefinitions", "A;$(INHERIT);B",
				"AdditionalIncludeDirectories", "$(STOPEVALUATING);$(INHERIT);fileinc",
				"ForcedIncludeFiles", "first.h;$(Inherit);last.h;$(INHERIT)");
			VCCLCompilerTool project = Fake.Of<VCCLCompilerTool>("PreprocessorDefinitions", "P;$(NOINHERIT)",
				"AdditionalIncludeDirectories", "prjinc", "ForcedIncludeFiles", "prj.h", "UndefinePreprocessorDefinitions", "B");
			VCCLCompilerTool sheet = Fake.Of<VCCLCompilerTool>("PreprocessorDefinitions", "S", "ForcedIncludeFiles", "sheet.h");
			ProjectState state = CppState(file, project, machineTypeOption.machineX86, sheet);

			// Keeping one-letter keys leaves out the macros predefined for the x86 machine.
			Assert.Equal(new[] { "A", "P" }, Sorted(state.MacroDefiniations.Keys).Where(k => k.Length == 1));
			Assert.Equal(new object[] { "fileinc" }, state.AdditionalIncDirs.ToArray());
			// Trace: first.h, then prj.h and sheet.h at $(Inherit), then last.h; the trailing
			// $(INHERIT) adds nothing.
			Assert.Equal(new object[] { "first.h", "prj.h", "sheet.h", "last.h" }, state.ForcedIncludeFiles.ToArray());
		}

		[Fact]
		public void AdditionalOptionsDefineUndefineAndInclude()
		{
			// /u clears what came before it, settings and predefined macros alike; the project's
			// options follow the file's, then the sheets', but a sheet's options that the
			// project's already hold are not applied again.
			VCCLCompilerTool file = Fake.Of<VCCLCompilerTool>("PreprocessorDefinitions", "SETTING", "ForcedIncludeFiles", "pch.h",
				"AdditionalOptions", "/D GONE /u /DKEPT /D DROPPED /U DROPPED /FI force.h /I optinc");
			VCCLCompilerTool project = Fake.Of<VCCLCompilerTool>("AdditionalOptions", "/D PRJ /U KEPT /D TWICE /U TWICE");
			ProjectState state = CppState(file, project, machineTypeOption.machineX86,
				Fake.Of<VCCLCompilerTool>("AdditionalOptions", "/D TWICE"), Fake.Of<VCCLCompilerTool>("AdditionalOptions", "/D SHEET"));

			// Trace: /u wipes SETTING and GONE. DROPPED is defined and then undefined, and the
			// project's /U KEPT removes the file's KEPT. The project defines and undefines TWICE,
			// so the first sheet's /D TWICE is not applied again. PRJ and SHEET remain.
			Assert.Equal(new[] { "PRJ", "SHEET" }, Sorted(state.MacroDefiniations.Keys));
			// __cplusplus is still present after /u, so the fixed macros are not cleared by it.
			Assert.Contains("__cplusplus", state.MacroDefsFixed.Keys.Cast<string>());
			// pch.h from the settings stays although /u came earlier; force.h comes from /FI.
			Assert.Equal(new object[] { "pch.h", "force.h" }, state.ForcedIncludeFiles.ToArray());
			// /I directories go to SlashI_IncDirs, apart from AdditionalIncDirs.
			Assert.Equal(new object[] { "optinc" }, state.SlashI_IncDirs.ToArray());
		}

		[Fact]
		public void PredefinedMacrosFollowTheFileCompileSettings()
		{
			VCCLCompilerTool file = Fake.Of<VCCLCompilerTool>("CompileAs", CompileAsOptions.compileAsC, "DisableLanguageExtensions", true,
				"RuntimeTypeInfo", true, "RuntimeLibrary", runtimeLibraryOption.rtMultiThreadedDebugDLL,
				"CompileAsManaged", compileAsManagedOptions.managedAssemblyPure, "BasicRuntimeChecks", basicRuntimeCheckOption.runtimeBasicCheckAll,
				"OpenMP", true, "DefaultCharIsUnsigned", true, "OmitDefaultLibName", true);
			ProjectState state = CppState(file, Fake.Of<VCCLCompilerTool>(), machineTypeOption.machineAMD64);

			// Each setting adds its macro. AMD64 gives _M_X64 and no _M_IX86, and the disabled
			// language extensions leave _MSC_EXTENSIONS out.
			Assert.Equal(new[] { "_ATL_VER", "_CHAR_UNSIGNED", "_CPPRTTI", "_CPPUNWIND", "_DLL", "_INTEGRAL_MAX_BITS", "_MANAGED", "_M_CEE", "_M_CEE_PURE",
				"_M_X64", "_OPENMP", "_VC_NODEFAULTLIB", "__CLR_VER", "__MSVC_RUNTIME_CHECKS", "__cplusplus_cli" }, Sorted(state.MacroDefiniations.Keys));
			Assert.Contains("__STDC__", state.MacroDefsFixed.Keys.Cast<string>());
			// Compiling as C puts __STDC__ among the fixed macros and leaves __cplusplus out.
			Assert.DoesNotContain("__cplusplus", state.MacroDefsFixed.Keys.Cast<string>());
		}

		[Fact]
		public void MacrosGivenAgainAndClrOptions()
		{
			// _MSC_EXTENSIONS set by hand and predefined too; __STDC__ by the settings and by /Za;
			// plain /clr and /c ask for no pure compilation.
			VCCLCompilerTool file = Fake.Of<VCCLCompilerTool>("PreprocessorDefinitions", "_MSC_EXTENSIONS", "CompileAs", CompileAsOptions.compileAsC,
				"DisableLanguageExtensions", true, "AdditionalOptions", "/Za /clr /c");
			ProjectState state = CppState(file, Fake.Of<VCCLCompilerTool>(), machineTypeOption.machineX86);

			Assert.Contains("__STDC__", state.MacroDefsFixed.Keys.Cast<string>());
			// With language extensions off, _MSC_EXTENSIONS is absent even though the settings
			// define it by hand.
			Assert.DoesNotContain("_MSC_EXTENSIONS", state.MacroDefiniations.Keys.Cast<string>());
			// Plain /clr gives _M_CEE but not _M_CEE_PURE.
			Assert.Contains("_M_CEE", state.MacroDefiniations.Keys.Cast<string>());
			Assert.DoesNotContain("_M_CEE_PURE", state.MacroDefiniations.Keys.Cast<string>());
		}

		[Fact]
		public void UndefineAllClearsTheSettingsButNotTheOptions()
		{
			VCCLCompilerTool file = Fake.Of<VCCLCompilerTool>("PreprocessorDefinitions", "SETTING",
				"UndefineAllPreprocessorDefinitions", true, "AdditionalOptions", "/D OPTION");
			ProjectState state = CppState(file, Fake.Of<VCCLCompilerTool>(), machineTypeOption.machineX86);

			// UndefineAllPreprocessorDefinitions removes SETTING and the predefined macros from
			// this table, yet /D OPTION from AdditionalOptions still defines OPTION.
			Assert.Equal(new[] { "OPTION" }, Sorted(state.MacroDefiniations.Keys));
		}
	}
}
