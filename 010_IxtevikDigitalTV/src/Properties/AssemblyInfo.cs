using System.Runtime.CompilerServices;

// The tests drive the editor bridge's converters (009) directly.
[assembly: InternalsVisibleTo("Tests")]
