// The stand-in for Visual Studio: reads the package's command table (CodeSummarizer.vsct) as XML, for
// the View menu's commands and for the buttons of a tool window's toolbar.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Xml.Linq;

namespace StandIn
{
	public class CommandTable
	{
		private static readonly XNamespace ns = "http://schemas.microsoft.com/VisualStudio/2005-10-18/CommandTable";
		private readonly XDocument vsct;

		public class Command
		{
			public Guid Set;
			public int Id;
			public string Text;
		}

		public CommandTable(string path)
		{
			vsct = XDocument.Load(path);
		}

		/// <summary>
		/// The buttons placed in a group, by priority; the group is named as in the table, e.g.
		/// guidSHLMainMenu / IDG_VS_WNDO_OTRWNDWS1 for View > Other Windows.
		/// </summary>
		public IEnumerable<Command> Children(string guid, string id)
		{
			return Commands(Placed("Button", guid, id));
		}

		public Command Find(int id)
		{
			return Commands(vsct.Descendants(ns + "Button")).First(c => c.Id == id);
		}

		private IEnumerable<Command> Commands(IEnumerable<XElement> buttons)
		{
			return buttons.Select(b => new Command
			{
				Set = Guid((string)b.Attribute("guid")),
				Id = Id((string)b.Attribute("guid"), (string)b.Attribute("id")),
				Text = (string)b.Element(ns + "Strings").Element(ns + "ButtonText")
			});
		}

		/// <summary>
		/// The buttons of a toolbar, group after group, each by priority.
		/// </summary>
		public IEnumerable<Command> Toolbar(Guid set, int id)
		{
			XElement menu = vsct.Descendants(ns + "Menu").First(m => Guid((string)m.Attribute("guid")) == set && Id((string)m.Attribute("guid"), (string)m.Attribute("id")) == id);
			return Placed("Group", (string)menu.Attribute("guid"), (string)menu.Attribute("id")).SelectMany(g => Children((string)g.Attribute("guid"), (string)g.Attribute("id")));
		}

		private IEnumerable<XElement> Placed(string kind, string guid, string id)
		{
			return vsct.Descendants(ns + kind).Where(e => (string)e.Element(ns + "Parent").Attribute("guid") == guid && (string)e.Element(ns + "Parent").Attribute("id") == id)
				.OrderBy(e => Number((string)e.Attribute("priority")));
		}

		private XElement Symbol(string guid)
		{
			return vsct.Descendants(ns + "GuidSymbol").First(s => (string)s.Attribute("name") == guid);
		}

		private Guid Guid(string guid)
		{
			return new Guid((string)Symbol(guid).Attribute("value"));
		}

		private int Id(string guid, string id)
		{
			return Number((string)Symbol(guid).Elements(ns + "IDSymbol").First(s => (string)s.Attribute("name") == id).Attribute("value"));
		}

		private static int Number(string text)
		{
			return text.StartsWith("0x") ? int.Parse(text.Substring(2), NumberStyles.HexNumber) : int.Parse(text);
		}
	}
}
