using System.Runtime.CompilerServices;

// The tests drive SQLSetup's own database jobs (Requester, ImprotCarImages).
[assembly: InternalsVisibleTo("Tests")]
