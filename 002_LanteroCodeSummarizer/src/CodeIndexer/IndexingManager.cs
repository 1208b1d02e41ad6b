/*
 * Indexes the text files of the projects held in the main control's project table on a background
 * thread and then answers word lookups against them. Start runs IndexingThreadFunc, which gives
 * each FileEntry a new TstDictionary in tagTree and has the Indexer fill it. The three Search
 * methods read those trees at file, project or solution scope. They append matches to three
 * caller-supplied lists: exact, near and part. A file whose tagTree is still null is treated as
 * not yet indexed.
 */
using System;
using System.Collections;
using EnvDTE;
using Lantero.CodeSummarizer.CommonUtils;
using Lantero.CodeSummarizer.Tst;
using Microsoft.VisualStudio.Shell.Interop;

namespace Lantero.CodeSummarizer.CodeIndexer
{
    /// <summary>
    /// One search hit: a token key taken from a file's tag tree, paired with the path of the file
    /// it came from.
    /// </summary>
    class SearchResultItem
    {
        public String Token;
        public String FilePath;

        public SearchResultItem()
        {
        }
    }

    class IndexingManager
    {
        MainControl mainControl;

        /// <summary>
        /// Set in the constructor from UtilTool.GetInstallDir().
        /// </summary>
        public String installDir = ""; // directory of the add-in
        /// <summary>
        /// Always the install directory with "\Data" appended.
        /// </summary>
        public String dataDir = ""; // directory in which data files are saved

        Indexer theIndexer;
        System.Threading.Thread indexingThread;

        public IndexingManager(MainControl ctrl)
        {
            if (ctrl == null)
                mainControl = null;
            else
                mainControl = ctrl;
            installDir = UtilTool.GetInstallDir();
            dataDir = installDir + "\\Data";
            theIndexer = new Indexer();
            // The thread is only created here; indexing does not begin until Start is called.
            indexingThread = new System.Threading.Thread(new System.Threading.ThreadStart(IndexingThreadFunc));
        }

        public void Start()
        {
            // With no projects loaded there is nothing to index, so no thread is started.
            if (mainControl.theProjectTable != null && mainControl.theProjectTable.Count > 0)
            {
                // A thread runs only once, so a later Start (e.g. for a new solution) needs a new one.
                if (indexingThread.ThreadState != System.Threading.ThreadState.Unstarted)
                    indexingThread = new System.Threading.Thread(new System.Threading.ThreadStart(IndexingThreadFunc));
                indexingThread.Start();
            }
        }

        void IndexingThreadFunc()
        {
            if (this.mainControl.theProjectTable == null)
                return;
            IDictionaryEnumerator projectEnumerator = this.mainControl.theProjectTable.GetEnumerator();

            while (projectEnumerator.MoveNext())
            {
                ProjectEntry e = (ProjectEntry)projectEnumerator.Value;
                IDictionaryEnumerator fileEnumerator = e.TextFiles.GetEnumerator();
                while (fileEnumerator.MoveNext())
                {
                    FileEntry fe = (FileEntry)fileEnumerator.Value;
                    // The tree is attached to the entry before IndexFile is called. From then on,
                    // searches no longer skip this file.
                    fe.tagTree = new TstDictionary();
                    this.theIndexer.IndexFile(fe.FilePath, fe.tagTree);
                }
            }
        }

        /// <summary>
        /// Looks in the projects for the first one whose TextFiles has filepath as a key, and
        /// searches only that file. Returns false if there is no project table or that file has no
        /// tree yet. It still returns true when no project lists the file, leaving the lists
        /// untouched.
        /// </summary>
        public bool SearchFile(String filepath, String word, ArrayList exact, ArrayList near, ArrayList part)
        {
            if (this.mainControl.theProjectTable == null)
                return false;
            IDictionaryEnumerator projectEnum = this.mainControl.theProjectTable.GetEnumerator();
            while (projectEnum.MoveNext())
            {
                ProjectEntry e = (ProjectEntry)projectEnum.Value;
                if (e.TextFiles.ContainsKey(filepath))
                {
                    FileEntry fe = (FileEntry)(e.TextFiles[filepath]);
                    if (fe.tagTree == null)
                        return false;
                    // Results are added to the caller's lists without clearing them, so repeated
                    // calls accumulate hits.
                    foreach (DictionaryEntry token in fe.tagTree.PartialMatchNoCase(word))
                        exact.Add(new SearchResultItem() { Token = (String)token.Key, FilePath = filepath });
                    foreach (DictionaryEntry token in fe.tagTree.NearNeighborsNoCase(word, 1))
                        near.Add(new SearchResultItem() { Token = (String)token.Key, FilePath = filepath });
                    foreach (DictionaryEntry token in fe.tagTree.RealPartialMatchNoCase(word))
                        part.Add(new SearchResultItem() { Token = (String)token.Key, FilePath = filepath });
                    // Stops after the first project that holds the path, so a file listed under
                    // two projects is searched only once.
                    break;
                }
            }
            return true;
        }

        /// <summary>
        /// Returns false if there is no project table or prjname is not one of its keys. Otherwise
        /// it searches every indexed file of that project. Files whose tree is still null are
        /// skipped silently.
        /// </summary>
        public bool SearchProject(String prjname, String word, ArrayList exact, ArrayList near, ArrayList part)
        {
            if (this.mainControl.theProjectTable == null)
                return false;
            if (!this.mainControl.theProjectTable.ContainsKey(prjname))
                return false;
            ProjectEntry prj = (ProjectEntry)(this.mainControl.theProjectTable[prjname]);
            IDictionaryEnumerator fileEnum = prj.TextFiles.GetEnumerator();
            while (fileEnum.MoveNext())
            {
                FileEntry fe = (FileEntry)fileEnum.Value;
                if (fe.tagTree != null)
                {
                    foreach (DictionaryEntry token in fe.tagTree.PartialMatchNoCase(word))
                        exact.Add(new SearchResultItem() { Token = (String)token.Key, FilePath = fe.FilePath });
                    foreach (DictionaryEntry token in fe.tagTree.NearNeighborsNoCase(word, 1))
                        near.Add(new SearchResultItem() { Token = (String)token.Key, FilePath = fe.FilePath });
                    foreach (DictionaryEntry token in fe.tagTree.RealPartialMatchNoCase(word))
                        part.Add(new SearchResultItem() { Token = (String)token.Key, FilePath = fe.FilePath });
                }
            }
            return true;
        }

        /// <summary>
        /// Searches every indexed file of every project. It returns false only when there is no
        /// project table. An empty table, or one with no indexed files yet, still returns true with
        /// nothing added.
        /// </summary>
        public bool SearchSolution(String word, ArrayList exact, ArrayList near, ArrayList part)
        {
            if (this.mainControl.theProjectTable == null)
                return false;
            IDictionaryEnumerator projectEnum = this.mainControl.theProjectTable.GetEnumerator();
            while (projectEnum.MoveNext())
            {
                ProjectEntry prj = (ProjectEntry)projectEnum.Value;
                IDictionaryEnumerator fileEnum = prj.TextFiles.GetEnumerator();
                while (fileEnum.MoveNext())
                {
                    FileEntry fe = (FileEntry)fileEnum.Value;
                    if (fe.tagTree != null)
                    {
                        foreach (DictionaryEntry token in fe.tagTree.PartialMatchNoCase(word))
                            exact.Add(new SearchResultItem() { Token = (String)token.Key, FilePath = fe.FilePath });
                        foreach (DictionaryEntry token in fe.tagTree.NearNeighborsNoCase(word, 1))
                            near.Add(new SearchResultItem() { Token = (String)token.Key, FilePath = fe.FilePath });
                        foreach (DictionaryEntry token in fe.tagTree.RealPartialMatchNoCase(word))
                            part.Add(new SearchResultItem() { Token = (String)token.Key, FilePath = fe.FilePath });
                    }
                }
            }
            return true;
        }
    }
}
