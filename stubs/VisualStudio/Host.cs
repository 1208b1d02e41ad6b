// The stand-in for Visual Studio: its main window and its entry, both for `mono VisualStudio.exe FILE...`
// and for tests in the same process (Host.Start). It opens each file in an editor tab, builds the
// solution, sites the real package (Lantero.CodeSummarizer.CodeSummarizer) with IVsPackage.SetSite on
// its STA UI thread, builds the View menu from the package's command table (CodeSummarizer.vsct, read
// as XML) and runs a command through IOleCommandTarget.Exec as Visual Studio routes it: first to the
// tool windows (MPF keeps a pane's toolbar commands in the pane's own command service), then to the
// package. A command that throws shows its message in the status bar; the stand-in stays up. Ctrl+F2
// toggles a bookmark and F9 a breakpoint on the caret line. The services it serves are in Services.cs.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using Lantero.CodeSummarizer;
using Microsoft.VisualStudio;
using Microsoft.VisualStudio.OLE.Interop;
using Microsoft.VisualStudio.Shell;
using Microsoft.VisualStudio.Shell.Interop;

namespace StandIn
{
	/// <summary>
	/// For tests: Start(files) gives the running stand-in; Exec(id) runs a command; Ui(code) runs code
	/// on the UI thread. Everything else (Open, Active, Docs and each Doc's SetCaret, ScrollTo, Type,
	/// ToggleBookmark; ToggleBreakpoint; Package and its mainControl) is for the UI thread, inside Ui.
	/// </summary>
	public class Host : Form
	{
		/// <summary>The stand-in running in this process, if any (MPF keeps the first site for good).</summary>
		public static Host Current;

		public readonly CodeSummarizer Package;
		public readonly List<Doc> Docs = new List<Doc>();
		public readonly Dte Dte;
		public readonly CommandTable Commands;
		/// <summary>The tool window panes made so far, newest first.</summary>
		public readonly List<WindowPane> Panes = new List<WindowPane>();

		private const int NotSupported = unchecked((int)0x80040100);
		private const int UnknownGroup = unchecked((int)0x80040104);

		private readonly TabControl editors = new TabControl { Dock = DockStyle.Fill };
		private readonly TabControl tools = new TabControl { Dock = DockStyle.Fill };
		private readonly SplitContainer split = new SplitContainer { Dock = DockStyle.Fill, Panel2Collapsed = true };
		private readonly ToolStripStatusLabel status = new ToolStripStatusLabel();
		private uint lastCookie;

		[STAThread]
		public static void Main(string[] files)
		{
			Application.Run(new Host(files));
		}

		/// <summary>
		/// Starts the stand-in on its own STA UI thread the first time, then opens the files as a new
		/// solution (closing the tabs of the last one); the package and its tool windows stay.
		/// </summary>
		public static Host Start(params string[] files)
		{
			if (Current == null)
			{
				ManualResetEvent ready = new ManualResetEvent(false);
				Thread ui = new Thread(() =>
				{
					Host host = new Host(new string[0]);
					ready.Set();
					Application.Run(host);
				});
				ui.IsBackground = true;
				ui.SetApartmentState(ApartmentState.STA);
				ui.Start();
				ready.WaitOne();
				// Closed before the test domain goes, so that no control is left to Mono's finalizers.
				AppDomain.CurrentDomain.DomainUnload += (s, e) => Current.Ui(Current.Close);
			}
			Current.Ui(() => Current.OpenSolution(files));
			return Current;
		}

		public Host(string[] files)
		{
			Text = "Visual Studio (stand-in)";
			Width = 1200;
			Height = 800;
			KeyPreview = true;
			split.Panel1.Controls.Add(editors);
			split.Panel2.Controls.Add(tools);
			Controls.Add(split);
			StatusStrip bar = new StatusStrip();
			bar.Items.Add(status);
			Controls.Add(bar);
			Commands = new CommandTable(Path.Combine(Path.GetDirectoryName(new Uri(typeof(CodeSummarizer).Assembly.CodeBase).LocalPath), "CodeSummarizer.vsct"));
			MenuStrip menu = new MenuStrip();
			ToolStripMenuItem other = new ToolStripMenuItem("Other Windows");
			foreach (CommandTable.Command command in Commands.Children("guidSHLMainMenu", "IDG_VS_WNDO_OTRWNDWS1"))
			{
				other.DropDownItems.Add(command.Text, null, (s, e) => Exec(command.Id));
			}
			menu.Items.Add(new ToolStripMenuItem("View", null, other));
			Controls.Add(menu);
			MainMenuStrip = menu;
			System.Windows.Forms.Timer poll = new System.Windows.Forms.Timer { Interval = 200 };
			poll.Tick += (s, e) => { if (Active != null) Active.Poll(); };
			poll.Start();
			Application.ThreadException += (s, e) => Status(e.Exception.Message);
			CreateHandle();

			Current = this;
			Dte = new Dte(this);
			OpenSolution(files);
			Package = new CodeSummarizer();
			ErrorHandler.ThrowOnFailure(((IVsPackage)Package).SetSite(new Services(this)));
		}

		/// <summary>
		/// The document of the selected tab.
		/// </summary>
		public Doc Active
		{
			get { return Docs.Find(d => d.Tab == editors.SelectedTab); }
		}

		/// <summary>
		/// Runs code on the UI thread and returns its result; an exception it throws comes back to the caller.
		/// </summary>
		public T Ui<T>(Func<T> code)
		{
			return InvokeRequired ? (T)Invoke(code) : code();
		}

		public void Ui(Action code)
		{
			Ui<object>(() => { code(); return null; });
		}

		/// <summary>
		/// Runs a command of the package's command table by id, as a click on its menu item or button
		/// does: the first of the tool window panes and the package that knows it runs it. Returns the
		/// exception it threw (its message is then in the status bar), or null.
		/// </summary>
		public Exception Exec(int id)
		{
			return Ui(() =>
			{
				CommandTable.Command command = Commands.Find(id);
				Guid set = command.Set;
				try
				{
					int hr = 0;
					foreach (IOleCommandTarget target in Panes.Cast<IOleCommandTarget>().Concat(new[] { (IOleCommandTarget)Package }))
					{
						hr = target.Exec(ref set, (uint)id, 0, IntPtr.Zero, IntPtr.Zero);
						if (hr != NotSupported && hr != UnknownGroup)
						{
							break;
						}
					}
					ErrorHandler.ThrowOnFailure(hr);
					Status("");
					return null;
				}
				catch (Exception e)
				{
					Status(command.Text + ": " + e.Message);
					return e;
				}
			});
		}

		/// <summary>
		/// The tab of a file, opened if it is not; it becomes the selected tab.
		/// </summary>
		public Doc Open(string file)
		{
			string fullName = Path.GetFullPath(file);
			Doc doc = Docs.Find(d => d.FullName == fullName);
			if (doc == null)
			{
				doc = new Doc(fullName, ++lastCookie);
				Docs.Add(doc);
				doc.Document = Dte.Document(doc);
				editors.TabPages.Add(doc.Tab);
			}
			Select(doc);
			return doc;
		}

		public void Select(Doc doc)
		{
			editors.SelectedTab = doc.Tab;
		}

		/// <summary>
		/// F9: a breakpoint on the caret line of the selected tab, or none if it had one.
		/// </summary>
		public void ToggleBreakpoint()
		{
			Dte.ToggleBreakpoint(Active.FullName, Active.CaretLine + 1);
		}

		public void Status(string text)
		{
			status.Text = text;
		}

		private void OpenSolution(string[] files)
		{
			foreach (Doc doc in Docs)
			{
				doc.Tab.Dispose();
			}
			Docs.Clear();
			string[] fullNames = files.Select(Path.GetFullPath).ToArray();
			Dte.Solution(fullNames);
			foreach (string file in fullNames)
			{
				Open(file);
			}
			if (Docs.Count > 0)
			{
				Select(Docs[0]);
			}
		}

		protected override void OnKeyDown(KeyEventArgs e)
		{
			base.OnKeyDown(e);
			if (Active == null)
			{
				return;
			}
			if (e.KeyCode == Keys.F2 && e.Control)
			{
				Active.ToggleBookmark();
				Status("Bookmark toggled on line " + (Active.CaretLine + 1));
				e.Handled = true;
			}
			else if (e.KeyCode == Keys.F9 && e.Modifiers == Keys.None)
			{
				ToggleBreakpoint();
				Status("Breakpoint toggled on line " + (Active.CaretLine + 1));
				e.Handled = true;
			}
		}

		/// <summary>
		/// Docks a tool window's frame beside the editors, with its toolbar on top, and selects it.
		/// </summary>
		public void ShowTool(TabPage page)
		{
			if (!tools.TabPages.Contains(page))
			{
				tools.TabPages.Add(page);
			}
			tools.SelectedTab = page;
			if (split.Panel2Collapsed)
			{
				split.Panel2Collapsed = false;
				split.SplitterDistance = split.Width / 2;
			}
		}
	}
}
