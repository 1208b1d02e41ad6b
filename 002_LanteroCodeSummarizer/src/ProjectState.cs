/*
 * Collects, for one project item, the preprocessor macro names, forced include files and include
 * directories implied by the project's active build configuration, reading them through the Visual
 * Studio automation and Visual C++ project engine objects. The constructor works out the project's
 * language from its code model. For a C++ item that is not a header, it also caches the file,
 * project and property-sheet compiler tools plus the project's linker tool. FillProjectState must
 * be called afterwards. It fills the public fields either from the C# DefineConstants property or,
 * for C++, by merging file, project and property-sheet settings, adding predefined macros,
 * applying undefines and finally parsing the extra command-line options. Callers read the results
 * back from the public Hashtables and ArrayLists.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using EnvDTE;
using System.Windows.Forms;
using Microsoft.VisualStudio.VCProjectEngine;
using Lantero.CodeSummarizer.CodeParsers;
using System.Linq;
using System.IO;

namespace Lantero.CodeSummarizer
{
    /////////////////////////////////////////////////////////////////////////////////////////////////

    public class ProjectState
    {
        /// <summary>
        /// Set from the file compiler tool's IgnoreStandardIncludePath in the C++ path only; any
        /// other path leaves it false.
        /// </summary>
        public bool IgnoreStandardIncPath = false;

        /// <summary>
        /// Holds the built-in macro names (__DATE__ through __FUNCTION__, plus __STDC__ and
        /// __cplusplus). The undefine list, UndefineAllPreprocessorDefinitions and /u never touch
        /// this table; only /Ze removes __STDC__ from it. Every value added is 1, so only the keys
        /// carry meaning.
        /// </summary>
        public Hashtable MacroDefsFixed = new Hashtable();
        /// <summary>
        /// Holds the macro names gathered from settings and options, each with value 1. Every add
        /// is guarded by a ContainsKey check, so each name appears at most once. Later steps remove
        /// or clear entries, so the final content depends on the order of the fill steps.
        /// </summary>
        public Hashtable MacroDefiniations = new Hashtable();

        /// <summary>
        /// FillCPPProjectState replaces this list with the merged file/project/sheet values, then
        /// /FI options append to it, so /FI entries end up after the configured ones.
        /// </summary>
        public ArrayList ForcedIncludeFiles = new ArrayList();
        /// <summary>
        /// Merged AdditionalIncludeDirectories values, in the order produced by the inheritance
        /// rules in GetConfigProperties.
        /// </summary>
        public ArrayList AdditionalIncDirs = new ArrayList();
        /// <summary>
        /// Filled only from /I switches in the additional options and kept separate from
        /// AdditionalIncDirs; duplicates are not filtered.
        /// </summary>
        public ArrayList SlashI_IncDirs = new ArrayList();
        /// <summary>
        /// Trimmed tokens of the file-level FullIncludePath, taken without any inheritance merging.
        /// </summary>
        public ArrayList FullIncludeDirs = new ArrayList();

        protected ProjectItem prjItem = null;
        /// <summary>
        /// Language passed in by the caller; it decides between C and C++ when Compile As is left
        /// at its default.
        /// </summary>
        protected CMLanguageType fileLang = CMLanguageType.CMLanguageTypeUnKnown;
        /// <summary>
        /// Derived in the constructor from the project's code-model language; it selects which fill
        /// path FillProjectState runs.
        /// </summary>
        protected CMLanguageType prjLang = CMLanguageType.CMLanguageTypeUnKnown;
        protected Project genProject;
        protected Configuration prjConfig = null;
        /// <summary>
        /// Name of the active configuration, used as the key to find the file and project
        /// configurations with the same name.
        /// </summary>
        protected string configName = "";

        /// <summary>
        /// These VC objects stay null unless the project is C++ and the item is not a header. The
        /// C++ fill methods dereference them, so they must only run after that constructor branch
        /// has executed.
        /// </summary>
        protected VCProject vcProject = null;
        protected VCConfiguration vcPrjConfig = null;
        protected VCFile vcFile = null;
        protected VCFileConfiguration vcFileConfig = null;
        protected VCCLCompilerTool vcFileCompilerTool = null;
        protected VCCLCompilerTool vcPrjCompilerTool = null;
        protected VCLinkerTool vcPrjLinkerTool = null;
        /// <summary>
        /// Compiler tools of the configuration's property sheets, in collection order.
        /// GetConfigProperties treats them as the last level and joins their values in this order.
        /// </summary>
        protected ArrayList vcPropCompilerTools = new ArrayList();
        /// <summary>
        /// Read from the linker at the start of FillCPPProjectState, before the predefined macros
        /// are built. machineNotSet is treated like x86 there.
        /// </summary>
        protected machineTypeOption machineTarget = machineTypeOption.machineNotSet;
        protected bool bIsHeader = false;


        /// <summary>
        /// Dereferences pItem.ContainingProject and its active configuration immediately, so the
        /// item must belong to a project that has a configuration manager.
        /// </summary>
        public ProjectState(CMLanguageType eLanguage, bool bHeader, ProjectItem pItem)
        {
            fileLang = eLanguage;
            genProject = pItem.ContainingProject;
            prjItem = pItem;
            bIsHeader = bHeader;

            prjLang = CMLanguageType.CMLanguageTypeUnKnown;
            // The code-model language string is compared against fixed GUID strings. One value
            // maps to C#, either of two others maps to C++, and anything else stays Unknown, in
            // which case FillProjectState does nothing.
            if (genProject.CodeModel.Language.CompareTo("{B5E9BD34-6D3E-4B5D-925E-8A43B79820B4}") == 0)
                prjLang = CMLanguageType.CMLanguageTypeCSharp;
            else if (genProject.CodeModel.Language.CompareTo("{B5E9BD36-6D3E-4B5D-925E-8A43B79820B4}") == 0
                  || genProject.CodeModel.Language.CompareTo("{B5E9BD32-6D3E-4B5D-925E-8A43B79820B4}") == 0)
                prjLang = CMLanguageType.CMLanguageTypeCPP;

            // The active configuration's name is used below to pick the file and project
            // configurations with the same name.
            prjConfig = genProject.ConfigurationManager.ActiveConfiguration;
            configName = prjConfig.ConfigurationName;

            vcFile = null;
            vcFileConfig = null;
            vcFileCompilerTool = null;

            vcProject = null;
            vcPrjConfig = null;
            vcPrjCompilerTool = null;
            vcPrjLinkerTool = null;

            // Headers and non-C++ projects skip this block, so every VC field keeps its null
            // value.
            if (prjLang == CMLanguageType.CMLanguageTypeCPP && !bIsHeader)
            {
                // The item's automation object is cast directly, so an item whose object is not a
                // VCFile throws InvalidCastException here.
                vcFile = (VCFile)prjItem.Object;
                {
                    IVCCollection vcConfigs = (IVCCollection)vcFile.FileConfigurations;
                    // Looks up the file's settings for the active configuration by name and casts
                    // that configuration's tool to the C/C++ compiler tool.
                    vcFileConfig = (VCFileConfiguration)vcConfigs.Item(configName);
                    vcFileCompilerTool = (VCCLCompilerTool)vcFileConfig.Tool;
                }

                vcProject = (VCProject)genProject.Object;
                {
                    IVCCollection vcConfigs = (IVCCollection)vcProject.Configurations;
                    vcPrjConfig = (VCConfiguration)vcConfigs.Item(configName);

                    IVCCollection vcPrjTools = (IVCCollection)vcPrjConfig.Tools;
                    // The project-level compiler and linker tools are fetched from the
                    // configuration's tool collection by name.
                    vcPrjCompilerTool = (VCCLCompilerTool)vcPrjTools.Item("VCCLCompilerTool");
                    vcPrjLinkerTool = (VCLinkerTool)vcPrjTools.Item("VCLinkerTool");

                    // prefetch the compiler tools of the property sheets in the proper priority order
                    IVCCollection vcConfigPropertySheets = (IVCCollection)vcPrjConfig.PropertySheets;
                    // The sheet collection is indexed from 1 through Count. Each sheet's compiler
                    // tool is stored in that order, and GetConfigProperties later reads them in
                    // the same order.
                    for (int i = 1; i <= vcConfigPropertySheets.Count; ++i)
                    {
                        VCPropertySheet vcConfigPropSheet = (VCPropertySheet)vcConfigPropertySheets.Item(i);
                        IVCCollection vcConfigPropSheetTools = (IVCCollection)vcConfigPropSheet.Tools;
                        VCCLCompilerTool config_compiler = (VCCLCompilerTool)vcConfigPropSheetTools.Item("VCCLCompilerTool");
                        vcPropCompilerTools.Add(config_compiler);
                    }
                }
            }
        }


        /// <summary>
        /// Dispatches on prjLang and bIsHeader with the same test the constructor used, so the C++
        /// path runs only when the VC objects were loaded. C# items are filled whether or not they
        /// are headers; C++ headers and unknown languages leave every result field at its initial
        /// value.
        /// </summary>
        public void FillProjectState()
        {
            if (prjLang == CMLanguageType.CMLanguageTypeCSharp)
                FillCSharpProjectState();
            else if (prjLang == CMLanguageType.CMLanguageTypeCPP && !bIsHeader)
                FillCPPProjectState();
        }


        protected void FillCSharpProjectState()
        {
            // Reads the configuration's DefineConstants string. For example, "DEBUG;TRACE, X"
            // splits into "DEBUG", "TRACE", "" and "X"; the empty token produced by ", " is
            // skipped, leaving the keys DEBUG, TRACE and X.
            Property prop = prjConfig.Properties.Item("DefineConstants");
            string value = (string)prop.Value;
            char[] sep = { ';', ' ', ',', '\t' };
            string[] macroTokens = value.Split(sep);
            foreach (string macro in macroTokens)
            {
                if (macro.Length == 0 || MacroDefiniations.ContainsKey(macro)) continue;
                MacroDefiniations.Add(macro, 1);
            }
        }


        /// <summary>
        /// Maps null to the empty string so that compiler-tool property values can be trimmed,
        /// split and searched without separate null checks.
        /// </summary>
        private string nullStr(string str)
        {
            if (str == null) return "";
            return str;
        }


        /// <summary>
        /// Returns the merged values of one compiler property, starting at the given level and
        /// recursing to level + 1 until the property-sheet level. Each level's own tokens are
        /// combined with the already merged list from the levels after it, according to the
        /// $(INHERIT), $(NOINHERIT) and $(STOPEVALUATING) tags found in that level's value.
        /// </summary>
        protected ArrayList GetConfigProperties(cmPropertyType type, cmPropertyLevel level)
        {
            string separators = ";,";
            string PropertyVal = "";
            string trimmedPropVal = "";
            ArrayList cc_list = new ArrayList();
            ArrayList propList = null;

            ArrayList allPropValues = new ArrayList();

            // Full include directories are read only at file level, split on ';' and ',' and
            // trimmed. Any other level returns an empty list, and no inheritance tags are
            // processed.
            if (type == cmPropertyType.cmPTYPE_FullIncludeDirectories)
            {
                if (level == cmPropertyLevel.cmPLVL_File)
                {
                    PropertyVal = nullStr(vcFileCompilerTool.FullIncludePath);
                    string[] token = PropertyVal.Split(separators.ToCharArray());
                    foreach (string tk in token)
                    {
                        trimmedPropVal = tk.Trim();
                        if (trimmedPropVal.Length == 0) continue;
                        allPropValues.Add(trimmedPropVal);
                    }
                }
                return allPropValues;
            }

            // Collects the compiler tools that make up this level: one tool for file or project,
            // and every sheet tool for the property-sheet level. Any other level returns an empty
            // list at once.
            switch (level)
            {
                case cmPropertyLevel.cmPLVL_File:
                    cc_list.Add(vcFileCompilerTool);
                    break;
                case cmPropertyLevel.cmPLVL_Project:
                    cc_list.Add(vcPrjCompilerTool);
                    break;
                case cmPropertyLevel.cmPLVL_PropertySheet:
                    // cc_list now refers to the shared sheet list itself rather than a copy; it is
                    // only read below.
                    cc_list = vcPropCompilerTools;
                    break;
                default:
                    return allPropValues;
            }

            PropertyVal = "";
            // Joins this level's non-empty values with ';'. For example, sheets holding "A", ""
            // and "B" produce "A;B".
            for (int i = 0; i < cc_list.Count; ++i)
            {
                trimmedPropVal = "";
                switch (type)
                {
                    case cmPropertyType.cmPTYPE_ForcedIncludeFiles:
                        trimmedPropVal = nullStr(((VCCLCompilerTool)cc_list[i]).ForcedIncludeFiles).Trim();
                        break;
                    case cmPropertyType.cmPTYPE_AdditionalIncludeDirectories:
                        trimmedPropVal = nullStr(((VCCLCompilerTool)cc_list[i]).AdditionalIncludeDirectories).Trim();
                        break;
                    case cmPropertyType.cmPTYPE_PreprocessorDefinitions:
                        trimmedPropVal = nullStr(((VCCLCompilerTool)cc_list[i]).PreprocessorDefinitions).Trim();
                        break;
                    case cmPropertyType.cmPTYPE_UndefinePreprocessorDefinitions:
                        trimmedPropVal = nullStr(((VCCLCompilerTool)cc_list[i]).UndefinePreprocessorDefinitions).Trim();
                        break;
                    default:
                        break;
                }

                //Specifies that this value should replace the inherited value.
                if (trimmedPropVal.Length > 0 && PropertyVal.Length == 0)
                {
                    PropertyVal = trimmedPropVal;
                }
                else if (trimmedPropVal.Length > 0 && PropertyVal.Length > 0)
                {
                    PropertyVal = PropertyVal + ";" + trimmedPropVal;
                }
            }

            // Fetches the fully merged list of the next level first. At file level, propList
            // therefore already holds the project values merged with the sheet values; at the
            // sheet level it stays null, so nothing is inherited.
            if (level < cmPropertyLevel.cmPLVL_PropertySheet)
            {
                propList = this.GetConfigProperties(type, level + 1);
            }

            // Tags are matched after trimming and upper-casing, so "$(NoInherit)" and
            // "$(noinherit)" both count. Plain values are still stored in their original case.
            string[] valTokens = PropertyVal.Split(separators.ToCharArray());
            bool bNoInherit = false;
            // The first pass searches the whole value for $(NOINHERIT), so it suppresses
            // inheritance even when it appears after $(INHERIT).
            for (int i = 0; i < valTokens.Length; ++i)
            {
                trimmedPropVal = valTokens[i].Trim().ToUpper();
                if (trimmedPropVal.Length == 0) continue;
                //Specifies that this property sheet's value for a property does not
                //get inherited by other property sheets.
                if (trimmedPropVal.CompareTo("$(NOINHERIT)") == 0)
                {
                    bNoInherit = true;
                    break;
                }
            }

            bool bStopEvaluation = false;
            bool bInherit = false;
            // The second pass keeps this level's own values in order and splices the inherited
            // list in at the first $(INHERIT). Later $(INHERIT) tokens are ignored, and
            // $(STOPEVALUATING) only blocks an $(INHERIT) that comes after it. For example, file
            // value "A;$(Inherit);B" with propList [P, S] yields [A, P, S, B].
            for (int i = 0; i < valTokens.Length; ++i)
            {
                trimmedPropVal = valTokens[i].Trim().ToUpper();
                if (trimmedPropVal.Length == 0) continue;

                //the token is already used above
                if (trimmedPropVal.CompareTo("$(NOINHERIT)") == 0)
                {
                    continue;
                }

                //Specifies that this property sheet's value for a property
                //should not be inherited by other property sheets.
                if (trimmedPropVal.CompareTo("$(STOPEVALUATING)") == 0)
                {
                    bStopEvaluation = true;
                }
                //Specifies that this property sheet's value for a property should build on
                //(that is, inherit from) values specified in other property sheets.
                else if (trimmedPropVal.CompareTo("$(INHERIT)") == 0)
                {
                    if (!bInherit)
                    {
                        bInherit = true;

                        // bInherit is set even when a suppressing tag blocks the splice, which
                        // also prevents the default append after the loop.
                        if (!bNoInherit && !bStopEvaluation && propList != null)
                        {
                            for (int j = 0; j < propList.Count; ++j)
                            {
                                allPropValues.Add(propList[j]);
                            }
                        }
                    }
                }
                else
                {
                    // Own values are added trimmed but not upper-cased.
                    allPropValues.Add(valTokens[i].Trim());
                }
            }

            //no other inherit tag is found
            if (!bNoInherit && !bStopEvaluation && !bInherit)
            {
                // With no tag at all, inherited values are appended after this level's own values.
                // For example, file "A", project "P" and sheet "S" give [A, P, S], and an empty
                // file value gives [P, S].
                if (propList != null)
                {
                    for (int j = 0; j < propList.Count; ++j)
                    {
                        allPropValues.Add(propList[j]);
                    }
                }
            }

            return allPropValues;
        }

        /// <summary>
        /// Builds one option string from the file's, the project's and each property sheet's
        /// AdditionalOptions, dropping a piece that already occurs as a substring. For example,
        /// file "/DA", project "/DB" and one sheet "/DC" give "/DA /DB /DC"; if the file string
        /// already contained "/DB", the project part would not be added again.
        /// </summary>
        protected string GetAdditionalOptions()
        {
            string fileOptions = nullStr(vcFileCompilerTool.AdditionalOptions).Trim();
            string prjOptions = nullStr(vcPrjCompilerTool.AdditionalOptions).Trim();
            // IndexOf returns 0 for an empty search string, so an empty project string adds
            // nothing here.
            if (fileOptions.IndexOf(prjOptions) == -1)
            {
                fileOptions = fileOptions + " " + prjOptions;
            }
            fileOptions = fileOptions.Trim();

            for (int i = 0; i < vcPropCompilerTools.Count; ++i)
            {
                string config_options = nullStr(((VCCLCompilerTool)vcPropCompilerTools[i]).AdditionalOptions).Trim();

                // Each sheet's options are checked against the project string, not against the
                // accumulated result. An empty sheet string is found at index 0 and therefore
                // skipped.
                if (prjOptions.IndexOf(config_options) == -1)
                {
                    if (config_options.Length > 0 && fileOptions.Length == 0)
                    {
                        fileOptions = config_options;
                    }
                    else if (config_options.Length > 0 && fileOptions.Length > 0)
                    {
                        fileOptions = fileOptions + " " + config_options;
                    }
                }
            }

            return fileOptions;
        }


        /// <summary>
        /// Requires the VC objects from the constructor's C++ branch, and the step order matters.
        /// The target machine must be known before ProcessPredefinedMacros runs. Configured defines
        /// come before undefines so the undefines can remove them. Command-line options are applied
        /// last, so their /D, /U and /u act on everything collected before.
        /// </summary>
        protected void FillCPPProjectState()
        {
            // machineTarget is read before ProcessPredefinedMacros, which chooses the _M_
            // architecture macro from it.
            this.machineTarget = vcPrjLinkerTool.TargetMachine;

            {   //Forced Included Files:
                // Each property list is a fresh ArrayList returned by GetConfigProperties starting
                // at file level, so it replaces whatever the field held before.
                ForcedIncludeFiles = GetConfigProperties(cmPropertyType.cmPTYPE_ForcedIncludeFiles,
                                                         cmPropertyLevel.cmPLVL_File);
            }
            {   //Additional Include Directory:

                AdditionalIncDirs = GetConfigProperties(cmPropertyType.cmPTYPE_AdditionalIncludeDirectories,
                                                        cmPropertyLevel.cmPLVL_File);
            }
            {   //Full Include Directory:

                FullIncludeDirs = GetConfigProperties(cmPropertyType.cmPTYPE_FullIncludeDirectories,
                                                      cmPropertyLevel.cmPLVL_File);
            }
            {//Ignore Standard Include:

                IgnoreStandardIncPath = vcFileCompilerTool.IgnoreStandardIncludePath;
            }
            {//Define Macro ( as much as I can):

                //preprocessor definitions
                ArrayList MacroDefiniations_list = GetConfigProperties(cmPropertyType.cmPTYPE_PreprocessorDefinitions,
                                                                       cmPropertyLevel.cmPLVL_File);
                // Each key is trimmed before lookup. A token such as "X=1" is kept whole as the
                // key, because values are split only on ';' and ','.
                for (int i = 0; i < MacroDefiniations_list.Count; ++i)
                {
                    string macro = (string)MacroDefiniations_list[i];
                    if (!MacroDefiniations.ContainsKey(macro.Trim()))
                    {
                        MacroDefiniations.Add(macro.Trim(), 1);
                    }
                }

                //predefined macros
                ProcessPredefinedMacros();

                //Undefined Macro
                {
                    ArrayList UnMacroDefiniations_list = GetConfigProperties(cmPropertyType.cmPTYPE_UndefinePreprocessorDefinitions,
                                                                             cmPropertyLevel.cmPLVL_File);
                    // Undefines remove only exact key matches from MacroDefiniations;
                    // MacroDefsFixed is left as it is.
                    for (int i = 0; i < UnMacroDefiniations_list.Count; ++i)
                    {
                        string macro = ((string)UnMacroDefiniations_list[i]).Trim();
                        if (MacroDefiniations.ContainsKey(macro))
                        {
                            MacroDefiniations.Remove(macro);
                        }
                    }

                    // Undefine-all empties MacroDefiniations, including the predefined entries
                    // added just above, but keeps MacroDefsFixed.
                    if (vcFileCompilerTool.UndefineAllPreprocessorDefinitions == true)
                    {
                        MacroDefiniations.Clear();
                    }
                }
            }

            //process additional options:
            {
                // The merged options are parsed last; their /FI and /I results are appended to the
                // lists filled above.
                string fileOptions = GetAdditionalOptions();
                ProcessAdditionalOptions(fileOptions);
            }
        }


        /// <summary>
        /// Adds compiler-predefined macro names based on the file compiler tool settings and
        /// machineTarget. Built-in names such as __FILE__, together with __STDC__ and __cplusplus,
        /// go to MacroDefsFixed, and the rest go to MacroDefiniations. Every add is guarded by
        /// ContainsKey, so an existing entry is never duplicated.
        /// </summary>
        protected void ProcessPredefinedMacros()
        {
            /*
             * https://msdn.microsoft.com/en-us/library/b0084kay.aspx
             */
            if (!MacroDefsFixed.ContainsKey("__DATE__")) MacroDefsFixed.Add("__DATE__", 1);
            if (!MacroDefsFixed.ContainsKey("__FILE__")) MacroDefsFixed.Add("__FILE__", 1);
            if (!MacroDefsFixed.ContainsKey("__LINE__")) MacroDefsFixed.Add("__LINE__", 1);
            if (!MacroDefsFixed.ContainsKey("__TIME__")) MacroDefsFixed.Add("__TIME__", 1);
            if (!MacroDefsFixed.ContainsKey("__TIMESTAMP__")) MacroDefsFixed.Add("__TIMESTAMP__", 1);

            //if "Disable Language Extensions" of this file is false, then 
            if (!MacroDefiniations.ContainsKey("_MSC_EXTENSIONS")) MacroDefiniations.Add("_MSC_EXTENSIONS", 1);

            //if "Disable Language Extensions" of this file is true, then
            if (vcFileCompilerTool.DisableLanguageExtensions == true)
            {
                //if ( "Compile As" is C Code ) or
                //   ( "Compile As" is default && file language is c )
                if ((vcFileCompilerTool.CompileAs == CompileAsOptions.compileAsC) ||
                    (vcFileCompilerTool.CompileAs == CompileAsOptions.compileAsDefault &&
                     fileLang == CMLanguageType.CMLanguageTypeC))
                {
                    // __STDC__ is added only for C compilation: either Compile As is set to C, or
                    // it is left at default and the constructor was given a C file language.
                    if (!MacroDefsFixed.ContainsKey("__STDC__")) MacroDefsFixed.Add("__STDC__", 1);
                }

                // _MSC_EXTENSIONS was added without condition just above, so disabling language
                // extensions removes it again.
                if (MacroDefiniations.ContainsKey("_MSC_EXTENSIONS"))
                {
                    MacroDefiniations.Remove("_MSC_EXTENSIONS");
                }
            }

            // Added without condition, unlike the setting-driven names that follow.
            if (!MacroDefiniations.ContainsKey("_ATL_VER"))        MacroDefiniations.Add("_ATL_VER", 1);

            if (vcFileCompilerTool.DefaultCharIsUnsigned == true)  //Make Char Type Unsigned
            {
                if (!MacroDefiniations.ContainsKey("_CHAR_UNSIGNED"))
                    MacroDefiniations.Add("_CHAR_UNSIGNED", 1);
            }

                // __CLR_VER is added for any managed setting other than not set. Only the three
                // assembly modes below also add __cplusplus_cli and _MANAGED.
                if (vcFileCompilerTool.CompileAsManaged != compileAsManagedOptions.managedNotSet)
                {
                    if (!MacroDefiniations.ContainsKey("__CLR_VER")) MacroDefiniations.Add("__CLR_VER", 1);
                }

                if (vcFileCompilerTool.CompileAsManaged == compileAsManagedOptions.managedAssembly ||
                    vcFileCompilerTool.CompileAsManaged == compileAsManagedOptions.managedAssemblyPure ||
                    vcFileCompilerTool.CompileAsManaged == compileAsManagedOptions.managedAssemblySafe)
                {
                    if (!MacroDefiniations.ContainsKey("__cplusplus_cli")) MacroDefiniations.Add("__cplusplus_cli", 1);
                    if (!MacroDefiniations.ContainsKey("_MANAGED")) MacroDefiniations.Add("_MANAGED", 1);
                }

            //__COUNTER__:
            //defined to the expansion time __COUNTER__ only if "Wn", where n >= 10, is specified on the command line.
            {
                if (!MacroDefsFixed.ContainsKey("__COUNTER__")) MacroDefsFixed.Add("__COUNTER__", 1);
            }
            //__cplusplus
            //used to identify object (.obj) files for which the legacy __cplusplus syntax is supported.
            //defined for C++ files (when /Tp or /TP is specified).
            {
                // Uses the same C/C++ choice as the __STDC__ check: explicit C++ compilation, or
                // default compilation with a C++ file language.
                if (vcFileCompilerTool.CompileAs == CompileAsOptions.compileAsCPlusPlus             //(C++ Code)
                    ||
                    (vcFileCompilerTool.CompileAs == CompileAsOptions.compileAsDefault &&           //(Default)
                     fileLang == CMLanguageType.CMLanguageTypeCPP))
                {
                    if (!MacroDefsFixed.ContainsKey("__cplusplus"))
                    {
                        MacroDefsFixed.Add("__cplusplus", 1);
                    }
                }
            }
            //if /GR (Enable Run-Time Type Information) is true
            if (vcFileCompilerTool.RuntimeTypeInfo == true)
            {
                if (!MacroDefiniations.ContainsKey("_CPPRTTI")) MacroDefiniations.Add("_CPPRTTI", 1);
            }

            {// NOT INTENDED TO USED BY USERS:_CPPUNWIND
                if (!MacroDefiniations.ContainsKey("_CPPUNWIND")) MacroDefiniations.Add("_CPPUNWIND", 1);
            }

            // Only the two multithreaded DLL runtime options add _DLL.
            if (vcFileCompilerTool.RuntimeLibrary == runtimeLibraryOption.rtMultiThreadedDebugDLL ||
                vcFileCompilerTool.RuntimeLibrary == runtimeLibraryOption.rtMultiThreadedDLL)
            {
                if (!MacroDefiniations.ContainsKey("_DLL")) MacroDefiniations.Add("_DLL", 1);
            }

            {
                if (!MacroDefsFixed.ContainsKey("__FUNCDNAME__")) MacroDefsFixed.Add("__FUNCDNAME__", 1);
                if (!MacroDefsFixed.ContainsKey("__FUNCSIG__")) MacroDefsFixed.Add("__FUNCSIG__", 1);
                if (!MacroDefsFixed.ContainsKey("__FUNCTION__")) MacroDefsFixed.Add("__FUNCTION__", 1);
            }

            {
                if (!MacroDefiniations.ContainsKey("_INTEGRAL_MAX_BITS")) MacroDefiniations.Add("_INTEGRAL_MAX_BITS", 1);
            }
            {
                if (vcFileCompilerTool.CompileAsManaged == compileAsManagedOptions.managedAssembly ||
                    vcFileCompilerTool.CompileAsManaged == compileAsManagedOptions.managedAssemblyPure ||
                    vcFileCompilerTool.CompileAsManaged == compileAsManagedOptions.managedAssemblySafe)
                {
                    if (!MacroDefiniations.ContainsKey("_M_CEE")) MacroDefiniations.Add("_M_CEE", 1);
                }

                if (vcFileCompilerTool.CompileAsManaged == compileAsManagedOptions.managedAssemblyPure)
                {
                    if (!MacroDefiniations.ContainsKey("_M_CEE_PURE")) MacroDefiniations.Add("_M_CEE_PURE", 1);
                }

                if (vcFileCompilerTool.CompileAsManaged == compileAsManagedOptions.managedAssemblySafe)
                {
                    if (!MacroDefiniations.ContainsKey("_M_CEE_SAFE")) MacroDefiniations.Add("_M_CEE_SAFE", 1);
                }
            }
            {
                // A linker target left unset is treated as x86, which adds both _M_IX86 and
                // _M_IX86_FP.
                if (machineTarget == machineTypeOption.machineX86 ||
                    machineTarget == machineTypeOption.machineNotSet)
                {
                    if (!MacroDefiniations.ContainsKey("_M_IX86")) MacroDefiniations.Add("_M_IX86", 1);

                    if ( ! MacroDefiniations.ContainsKey( "_M_IX86_FP" ) )
                        MacroDefiniations.Add( "_M_IX86_FP", 1 );
                }

                if (machineTarget == machineTypeOption.machineIA64)
                {
                    if (!MacroDefiniations.ContainsKey("_M_IA64")) MacroDefiniations.Add("_M_IA64", 1);
                }

                if (machineTarget == machineTypeOption.machineAMD64)
                {
                    if (!MacroDefiniations.ContainsKey("_M_X64")) MacroDefiniations.Add("_M_X64", 1);
                }
            }

            //if Basic Runtime Checks Option is specified
            {
                // Any basic runtime check setting other than none adds __MSVC_RUNTIME_CHECKS.
                if (vcFileCompilerTool.BasicRuntimeChecks != basicRuntimeCheckOption.runtimeBasicCheckNone)
                {
                    if (!MacroDefiniations.ContainsKey("__MSVC_RUNTIME_CHECKS")) MacroDefiniations.Add("__MSVC_RUNTIME_CHECKS", 1);
                }

                if (vcFileCompilerTool.OpenMP)
                {
                    if (!MacroDefiniations.ContainsKey("_OPENMP")) MacroDefiniations.Add("_OPENMP", 1);
                }

                if (vcFileCompilerTool.OmitDefaultLibName == true)
                {
                    if (!MacroDefiniations.ContainsKey("_VC_NODEFAULTLIB")) MacroDefiniations.Add("_VC_NODEFAULTLIB", 1);
                }

                if(vcFileCompilerTool.Detect64BitPortabilityProblems == true)
                {
                    if (!MacroDefiniations.ContainsKey("_Wp64")) MacroDefiniations.Add("_Wp64", 1);
                }
            }
        }

        /// <summary>
        /// Parses a command-line option string by splitting it at '/', so each token begins with
        /// its switch letter and the rest of the token is the argument. For example, "/DFOO /Iinc
        /// /GR-" gives the tokens "", "DFOO ", "Iinc " and "GR-", which add FOO, append inc to
        /// SlashI_IncDirs and remove _CPPRTTI.
        /// </summary>
        protected void ProcessAdditionalOptions(string options)
        {
            options.Trim();
            // A string shorter than two characters is ignored.
            if (options.Length < 2)
            {
                return;
            }

            string separators = "/";
            string[] tokens = options.Split(separators.ToCharArray());
            foreach (string token in tokens)
            {
                string trimedToken = token.Trim();
                if (trimedToken.Length == 0)
                {
                    continue;
                }

                // Switch letters are matched case-sensitively, so 'D' and 'U' edit single macros
                // while lowercase 'u' clears them all. A continue inside this switch moves on to
                // the next token.
                char firstChar = trimedToken[0];
                string rv = "";
                switch (firstChar)
                {
                    case 'D':
                        // The text after 'D' is used as the macro name; a bare "D" is skipped.
                        rv = trimedToken.Substring(1).Trim();
                        if (rv.Length == 0)
                        {
                            continue;
                        }

                        if (!MacroDefiniations.ContainsKey(rv))
                        {
                            MacroDefiniations.Add(rv, 1);
                        }
                        break;
                    case 'U':
                        // Removes only an exact key match; a bare "U" is skipped.
                        rv = trimedToken.Substring(1).Trim();
                        if (rv.Length == 0)
                        {
                            continue;
                        }

                        if (MacroDefiniations.ContainsKey(rv))
                        {
                            MacroDefiniations.Remove(rv);
                        }
                        break;
                    // These switch letters take no action.
                    case 'E':
                    case 'H':
                    case 'K':
                    case 'L':
                    case 'V':
                        break;
                    case 'F':
                        // Only /FI with a file name attached is used; for example, "FIpch.h" adds
                        // pch.h. Other F switches are ignored.
                        if (trimedToken.Length > 2 && trimedToken[1] == 'I')
                        {
                            rv = trimedToken.Substring(2).Trim();
                            if (rv.Length == 0)
                            {
                                continue;
                            }
                            ForcedIncludeFiles.Add(rv);
                        }
                        break;
                     case 'I':
                        // The directory after 'I' is appended in token order.
                        rv = trimedToken.Substring(1).Trim();
                        if (rv.Length == 0)
                        {
                            continue;
                        }
                        SlashI_IncDirs.Add(rv);
                        break;
                    case 'J':
                        // /J has the same effect as the Make Char Type Unsigned setting checked in
                        // ProcessPredefinedMacros.
                        if (MacroDefiniations.ContainsKey("_CHAR_UNSIGNED")) continue;
                        MacroDefiniations.Add("_CHAR_UNSIGNED", 1);
                        break;
                    case 'G':
                        // Exactly "GR" adds _CPPRTTI, "GR-" removes it, and exactly "GX" adds
                        // _CPPUNWIND; other G switches do nothing.
                        if (trimedToken.Length == 2 && trimedToken[1] == 'R')
                        {
                            if (MacroDefiniations.ContainsKey("_CPPRTTI")) continue;
                            MacroDefiniations.Add("_CPPRTTI", 1);
                        }
                        else if (trimedToken.Length > 2 && trimedToken[1] == 'R' && trimedToken[2] == '-')
                        {
                            if (!MacroDefiniations.ContainsKey("_CPPRTTI")) continue;
                            MacroDefiniations.Remove("_CPPRTTI");
                        }
                        else if (trimedToken.Length == 2 && trimedToken[1] == 'X')
                        {
                            if (MacroDefiniations.ContainsKey("_CPPUNWIND")) continue;
                            MacroDefiniations.Add("_CPPUNWIND", 1);
                        }
                        break;
                    case 'M':
                        // Only "MD" and "MDd" add _DLL; other M switches are ignored.
                        if ((trimedToken.Length == 2 && trimedToken[1] == 'D') ||
                            (trimedToken.Length == 3 && trimedToken[1] == 'D' && trimedToken[2] == 'd'))
                        {
                            if (MacroDefiniations.ContainsKey("_DLL")) continue;
                            MacroDefiniations.Add("_DLL", 1);
                        }
                        break;
                    case 'R':
                        // Any token starting with "RTC" adds __MSVC_RUNTIME_CHECKS, whatever
                        // follows.
                        if (trimedToken.Length > 2 && trimedToken[1] == 'T' && trimedToken[2] == 'C')
                        {
                            if (MacroDefiniations.ContainsKey("__MSVC_RUNTIME_CHECKS")) continue;
                            MacroDefiniations.Add("__MSVC_RUNTIME_CHECKS", 1);
                        }
                        break;
                    case 'W':
                        // "Wp64" is matched as a prefix of the token.
                        if (trimedToken.Length >= 4 && trimedToken[1] == 'p' && trimedToken[2] == '6' && trimedToken[3] == '4')
                        {
                            if (MacroDefiniations.ContainsKey("_Wp64")) continue;
                            MacroDefiniations.Add("_Wp64", 1);
                        }
                        break;
                    case 'u':  //clear all macros ( must be specified after the /D$ and /U$ arguments.
                        // Tokens are handled left to right, so /u removes what was collected
                        // before it, including earlier /D tokens, while later /D tokens still add
                        // names.
                        MacroDefiniations.Clear();
                        break;
                    case 'Z':
                        // /Za follows the disabled-extensions rule in ProcessPredefinedMacros:
                        // only for C compilation does it add __STDC__ and drop _MSC_EXTENSIONS.
                        if (trimedToken.Length >= 2 && trimedToken[1] == 'a')
                        {
                            if (vcFileCompilerTool.CompileAs == CompileAsOptions.compileAsC ||
                               (vcFileCompilerTool.CompileAs == CompileAsOptions.compileAsDefault &&
                                fileLang == CMLanguageType.CMLanguageTypeC))
                            {
                                if (!MacroDefsFixed.ContainsKey("__STDC__")) MacroDefsFixed.Add("__STDC__", 1);
                                if (MacroDefiniations.ContainsKey("_MSC_EXTENSIONS")) MacroDefiniations.Remove("_MSC_EXTENSIONS");
                            }
                        }
                        else if (trimedToken.Length >= 2 && trimedToken[1] == 'e')
                        {
                            // /Ze removes __STDC__ for any language and restores _MSC_EXTENSIONS
                            // if it is missing.
                            if (MacroDefsFixed.ContainsKey("__STDC__")) MacroDefsFixed.Remove("__STDC__");

                            if (MacroDefiniations.ContainsKey("_MSC_EXTENSIONS"))
                            {
                                continue;
                            }
                            else
                            {
                                MacroDefiniations.Add("_MSC_EXTENSIONS", 1);
                            }
                        }
                        else if (trimedToken.Length > 3 && trimedToken[1] == 'c')
                        {
                            // Any Zc token longer than three characters that contains "wchar_t",
                            // such as "Zc:wchar_t", adds _NATIVE_WCHAR_T_DEFINED.
                            if (trimedToken.IndexOf("wchar_t") != -1)
                            {
                                if (MacroDefiniations.ContainsKey("_NATIVE_WCHAR_T_DEFINED")) continue;
                                MacroDefiniations.Add("_NATIVE_WCHAR_T_DEFINED", 1);
                            }
                        }
                        else
                        {
                            // Only exactly "Zl" adds _VC_NODEFAULTLIB.
                            if (trimedToken.Length == 2 && trimedToken[1] == 'l')
                            {
                                if (MacroDefiniations.ContainsKey("_VC_NODEFAULTLIB")) continue;
                                MacroDefiniations.Add("_VC_NODEFAULTLIB", 1);
                            }
                        }
                        break;
                    case 'c':
                        // Tokens starting with "clr" add the three managed macros. The suffix is
                        // checked by substring: for example, "clr:pure" (8 characters) also adds
                        // _M_CEE_PURE, and "clr:safe" adds _M_CEE_SAFE.
                        if (trimedToken.Length > 2 && trimedToken[1] == 'l' && trimedToken[2] == 'r')
                        {
                            if (!MacroDefiniations.ContainsKey("__cplusplus_cli")) MacroDefiniations.Add("__cplusplus_cli", 1);

                            if (!MacroDefiniations.ContainsKey("_M_CEE")) MacroDefiniations.Add("_M_CEE", 1);

                            if (!MacroDefiniations.ContainsKey("_MANAGED")) MacroDefiniations.Add("_MANAGED", 1);

                            if (trimedToken.Length > 7 && trimedToken.IndexOf("pure") != -1)
                            {
                                if (!MacroDefiniations.ContainsKey("_M_CEE_PURE")) MacroDefiniations.Add("_M_CEE_PURE", 1);
                            }
                            else if (trimedToken.Length > 7 && trimedToken.IndexOf("safe") != -1)
                            {
                                if (!MacroDefiniations.ContainsKey("_M_CEE_SAFE")) MacroDefiniations.Add("_M_CEE_SAFE", 1);
                            }
                        }
                        break;
                    default:
                        break;
                }
            }
        }
    }
}
