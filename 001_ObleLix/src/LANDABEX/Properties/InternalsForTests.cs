using System.Runtime.CompilerServices;

// The tests reach the app's controllers (ObleLix.MVC) as the app's own code does.
[assembly: InternalsVisibleTo("LANDABEX.Tests")]
