// The stand-in for Visual Studio: its service provider, given to the package by IVsPackage.SetSite, and
// the services the package and MPF ask of it: SVsActivityLog, SVsTaskSchedulerService, SVsUIShell
// (CreateToolWindow, with frames that dock a tool window in the main window under the toolbar that MPF
// asks the frame's toolbar host for), SVsResourceManager (the package's VSPackage resources), SDTE,
// SVsRunningDocumentTable and the text manager. QueryService answers with the object's IUnknown, which
// is what MPF asks for.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Resources;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using Lantero.CodeSummarizer;
using Microsoft.VisualStudio;
using Microsoft.VisualStudio.Shell;
using Microsoft.VisualStudio.Shell.Interop;
using Microsoft.VisualStudio.TextManager.Interop;
using Microsoft.VisualStudio.Threading;
using IOleServiceProvider = Microsoft.VisualStudio.OLE.Interop.IServiceProvider;

namespace StandIn
{
	public class Services : IOleServiceProvider
	{
		private readonly Dictionary<Guid, object> services = new Dictionary<Guid, object>();
		private readonly Host host;
		private JoinableTaskContext taskContext;

		public Services(Host host)
		{
			this.host = host;
			services[typeof(SVsActivityLog).GUID] = Fake.Make<IVsActivityLog>(new Members
			{
				{ "LogEntry", a => null }
			});
			services[typeof(SVsTaskSchedulerService).GUID] = Fake.Make<IVsTaskSchedulerService>(new Members
			{
				{ "GetAsyncTaskContext", a => taskContext ?? (taskContext = new JoinableTaskContext()) }
			}, typeof(IVsTaskSchedulerService2));
			services[typeof(SVsUIShell).GUID] = Fake.Make<IVsUIShell>(new Members
			{
				{ "CreateToolWindow", a => { a[9] = Frame((WindowPane)a[2], (string)a[7]); return null; } }
			});
			// LoadResourceString here ignores the package guid and the culture and always reads
			// the VSPackage resources of the CodeSummarizer assembly, giving E_FAIL for a missing
			// name; Visual Studio picks the package by the guid.
			services[typeof(SVsResourceManager).GUID] = Fake.Make<IVsResourceManager>(new Members
			{
				{ "LoadResourceString", a => { a[3] = new ResourceManager("VSPackage", typeof(CodeSummarizer).Assembly).GetString((string)a[2]); return a[3] == null ? VSConstants.E_FAIL : VSConstants.S_OK; } }
			});
			services[typeof(EnvDTE.DTE).GUID] = host.Dte.Object;
			services[typeof(SVsRunningDocumentTable).GUID] = Fake.Make<IVsRunningDocumentTable>(new Members
			{
				{ "GetRunningDocumentsEnum", a => { a[0] = Cookies(); return null; } },
				{ "GetDocumentInfo", a => DocumentInfo((uint)a[0], a) }
			});
			// GetActiveView here ignores the focus flag and the buffer and gives the selected
			// tab's view, while Visual Studio's gives the active view of the buffer when one is
			// passed.
			services[typeof(VsTextManagerClass).GUID] = Fake.Make<IVsTextManager>(new Members
			{
				{ "GetActiveView", a => { a[2] = host.Active == null ? null : host.Active.View; return a[2] == null ? VSConstants.E_FAIL : VSConstants.S_OK; } },
				{ "EnumViews", a => { a[1] = Views(host.Docs.Find(d => d.Buffer == a[0])); return null; } }
			});
		}

		public int QueryService(ref Guid guidService, ref Guid riid, out IntPtr ppvObject)
		{
			object service;
			ppvObject = IntPtr.Zero;
			if (!services.TryGetValue(guidService, out service))
			{
				return VSConstants.E_NOINTERFACE;
			}
			ppvObject = Marshal.GetIUnknownForObject(service);
			return VSConstants.S_OK;
		}

		/// <summary>
		/// The frame of a tool window: a tab beside the editors holding the pane's window, under the
		/// toolbar that the pane asks for through the frame's toolbar host.
		/// </summary>
		private IVsWindowFrame Frame(WindowPane pane, string caption)
		{
			host.Panes.Insert(0, pane);
			TabPage page = new TabPage(caption);
			ToolStrip toolbar = new ToolStrip { Dock = DockStyle.Top, Visible = false, LayoutStyle = ToolStripLayoutStyle.Flow };
			Control window = (Control)pane.Window;
			window.Dock = DockStyle.Fill;
			page.Controls.Add(window);
			page.Controls.Add(toolbar);
			IVsToolWindowToolbarHost toolbarHost = Fake.Make<IVsToolWindowToolbarHost>(new Members
			{
				{ "AddToolbar3", a => { Toolbar(toolbar, (Guid)a[1], (uint)a[2]); return null; } }
			}, typeof(IVsToolWindowToolbarHost3));
			return Fake.Make<IVsWindowFrame>(new Members
			{
				{ "Show", a => { host.ShowTool(page); return null; } },
				{ "SetProperty", a => { if ((int)a[0] == (int)__VSFPROPID.VSFPROPID_Caption) page.Text = (string)a[1]; return null; } },
				{ "GetProperty", a => { a[1] = (int)a[0] == (int)__VSFPROPID.VSFPROPID_ToolbarHost ? toolbarHost : null; return a[1] == null ? VSConstants.E_NOTIMPL : VSConstants.S_OK; } },
				{ "Advise", a => { a[1] = 1u; return null; } }
			}, typeof(IVsWindowFrame2));
		}

		private void Toolbar(ToolStrip toolbar, Guid set, uint id)
		{
			foreach (CommandTable.Command command in host.Commands.Toolbar(set, (int)id))
			{
				toolbar.Items.Add(command.Text, null, (s, e) => host.Exec(command.Id));
			}
			toolbar.Visible = true;
		}

		private IEnumRunningDocuments Cookies()
		{
			uint[] cookies = host.Docs.Select(d => d.Cookie).ToArray();
			int next = 0;
			return Fake.Make<IEnumRunningDocuments>(new Members
			{
				{ "Next", a => Next(cookies, ref next, (uint[])a[1], a) }
			});
		}

		private static object Next(uint[] cookies, ref int next, uint[] result, object[] a)
		{
			uint fetched = 0;
			while (fetched < (uint)a[0] && next < cookies.Length)
			{
				result[fetched++] = cookies[next++];
			}
			a[2] = fetched;
			return fetched == (uint)a[0] ? VSConstants.S_OK : VSConstants.S_FALSE;
		}

		private object DocumentInfo(uint cookie, object[] a)
		{
			Doc doc = host.Docs.Find(d => d.Cookie == cookie);
			a[1] = 0u;
			a[2] = 0u;
			a[3] = 0u;
			a[4] = doc == null ? null : doc.FullName;
			a[5] = null;
			a[6] = 0u;
			a[7] = doc == null ? IntPtr.Zero : Marshal.GetIUnknownForObject(doc.Buffer);
			return doc == null ? VSConstants.E_INVALIDARG : VSConstants.S_OK;
		}

		private IVsEnumTextViews Views(Doc doc)
		{
			bool done = doc == null;
			return Fake.Make<IVsEnumTextViews>(new Members
			{
				{ "Next", a => { a[2] = done ? 0u : 1u; if (!done) ((IVsTextView[])a[1])[0] = doc.View; done = true; return (uint)a[2] == 1u ? VSConstants.S_OK : VSConstants.S_FALSE; } }
			});
		}
	}
}
