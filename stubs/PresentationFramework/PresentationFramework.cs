// The PresentationFramework stub: stands in for WPF's PresentationFramework 4.0.0.0 (public key token
// 31bf3856ad364e35), which Mono does not ship. It declares only what the Visual Studio SDK libraries
// touch when the stand-in for Visual Studio sites the package: Application.Current (always null) and
// the ThemeInfo attribute that Microsoft.VisualStudio.Shell.15.0 carries.
using System.Windows.Threading;

namespace System.Windows
{
	public class Application : DispatcherObject
	{
		public static Application Current
		{
			get { return null; }
		}
	}

	public enum ResourceDictionaryLocation
	{
		None,
		SourceAssembly,
		ExternalAssembly
	}

	[AttributeUsage(AttributeTargets.Assembly)]
	public sealed class ThemeInfoAttribute : Attribute
	{
		public ThemeInfoAttribute(ResourceDictionaryLocation themeDictionaryLocation, ResourceDictionaryLocation genericDictionaryLocation)
		{
			ThemeDictionaryLocation = themeDictionaryLocation;
			GenericDictionaryLocation = genericDictionaryLocation;
		}

		public ResourceDictionaryLocation ThemeDictionaryLocation { get; private set; }

		public ResourceDictionaryLocation GenericDictionaryLocation { get; private set; }
	}
}
