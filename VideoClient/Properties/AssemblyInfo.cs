using System.Reflection;

// Information about this assembly is defined by the following attributes. 
// Change them to the values specific to your project.
[assembly: AssemblyTitle("Video client")]
[assembly: AssemblyDescription("Orwell video client")]
[assembly: AssemblyConfiguration("")]
[assembly: AssemblyCompany("fennetro")]
[assembly: AssemblyProduct("video client")]
[assembly: AssemblyCopyright("fennetro")]
[assembly: AssemblyTrademark("fennetro")]
[assembly: AssemblyCulture("")]		

// The assembly version has the format "{Major}.{Minor}.{Build}.{Revision}".
// You can specify all the values or you can use the default the Revision and 
// Build Numbers by using the '*' as shown below:

[assembly: AssemblyVersion("1.0.*")]
