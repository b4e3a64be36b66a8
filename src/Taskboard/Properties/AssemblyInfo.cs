using System.Reflection;
using System.Resources;
using System.Runtime.InteropServices;

[assembly: AssemblyTitle("Taskboard")]
[assembly: AssemblyProduct("Taskboard")]
[assembly: ComVisible(false)]
[assembly: Guid("2b8f4a61-5c3d-4e7a-9f10-7d6e3c2b1a94")]
[assembly: AssemblyVersion("1.0.0.0")]
[assembly: AssemblyFileVersion("1.0.0.0")]
[assembly: NeutralResourcesLanguage("en-US")]
