using System.Runtime.CompilerServices;

// The xunit project (tests/Tests.csproj) drives the view models' internal classes (EventDispatcher).
[assembly: InternalsVisibleTo("Tests")]
