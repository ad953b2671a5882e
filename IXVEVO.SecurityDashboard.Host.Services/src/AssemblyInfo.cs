using System.Reflection;
using System.Resources;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

[assembly: ComVisible(false)]
[assembly: AssemblyVersion("11.0.0.0")]
[assembly: AssemblyFileVersion("11.0.0.0")]
[assembly: AssemblyInformationalVersion("11.0.787.0")]
[assembly: AssemblyTitle("IXVEVO.SecurityDashboard.Host.Services")]
[assembly: AssemblyProduct("IXVEVO Security Update Service")]
[assembly: AssemblyDescription("IXVEVO.SecurityDashboard.Host.Services")]

[assembly: InternalsVisibleTo("IXVEVO.SecurityDashboard.Host.Services.Unit.Tests")]
