// Stand-in for the CAD system's .NET API: lets the host program (stubs/Host, the CAD's part) reach the
// internals it drives: the editor's input queue, the queued command text, the double-click event.
[assembly: System.Runtime.CompilerServices.InternalsVisibleTo("Host")]
// The tests read the queued command text as the host would.
[assembly: System.Runtime.CompilerServices.InternalsVisibleTo("SkaiTopas.Tests")]
