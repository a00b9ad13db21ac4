using System.Runtime.CompilerServices;

// The xunit project (tests/Tests.csproj) drives the installer's internal classes.
[assembly: InternalsVisibleTo("Tests")]
