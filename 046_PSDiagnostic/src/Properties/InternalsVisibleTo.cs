using System.Runtime.CompilerServices;

// TestChannel is internal; its test reaches it from the test assembly.
[assembly: InternalsVisibleTo("PSDiagnostic.Tests")]
