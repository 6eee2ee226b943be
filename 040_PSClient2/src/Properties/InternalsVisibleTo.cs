using System.Runtime.CompilerServices;

// The tests reach the client's internal live feed, object processors and search filters.
[assembly: InternalsVisibleTo("PSClient2.Tests")]
