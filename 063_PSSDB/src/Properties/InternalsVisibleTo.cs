using System.Runtime.CompilerServices;

// The tests reach the trigger host (SELRABEXDatabase.UseTriggers, GetTriggers).
[assembly: InternalsVisibleTo("PSSDB.Tests")]
